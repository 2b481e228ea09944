/*
 * Accepts only digit characters for a text input and shapes the text as (ddd) ddd-dddd, inserting
 * the parenthesis, space and dash as digits arrive. The loop walks i from 0 to the current text
 * length. Only the case equal to that length edits the text, but every case it passes sets pos, so
 * pos ends at the value from the last case reached.
 */
using System;

using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// Phone number string validator that masks the input with the US phone number format.
    /// </summary>
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        /// <summary>
        /// Method to validate and format a US phone number string.
        /// </summary>
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            //Check input char boundary
            if (ch < '0' || ch > '9')
                return (char)0;

            // For text longer than 13 characters no case matches the final index, so the text is
            // left unchanged, the digit is still returned and pos ends at 14.
            int length = text.Length;
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    case 0:
                        // An empty text becomes "(" plus the digit, and pos moves to 2, past both
                        // characters.
                        if (i == length) text = "(" + ch;
                        pos = 2;
                        break;
                    case 1:
                        if (i == length) text = text += ch;
                        pos = 2;
                        break;
                    case 2:
                        if (i == length) text = text += ch;
                        pos = 3;
                        break;
                    case 3:
                        // At length 3 the closing ") " is appended with the digit, so "(12" plus 3
                        // becomes "(123) " and pos becomes 6.
                        if (i == length) text = text += ch + ") ";
                        pos = 6;
                        break;
                    case 4:
                        // At length 4 the closing part is absent, so ") " is placed before the
                        // digit.
                        if (i == length) text = text += ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        if (i == length) text = text += " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        if (i == length) text = text += ch;
                        pos = 7;
                        break;
                    case 7:
                        if (i == length) text = text += ch;
                        pos = 8;
                        break;
                    case 8:
                        // At length 8 the digit is followed by "-", so "(123) 45" plus 6 becomes
                        // "(123) 456-" with pos 10.
                        if (i == length) text = text += ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == length) text = text += "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        if (i == length) text = text += ch;
                        pos = 11;
                        break;
                    case 11:
                        if (i == length) text = text += ch;
                        pos = 12;
                        break;
                    case 12:
                        if (i == length) text = text += ch;
                        pos = 13;
                        break;
                    case 13:
                        if (i == length) text = text += ch;
                        pos = 14;
                        break;
                }
            }

            return ch;
        }
    }
}
