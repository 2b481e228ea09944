using System;

namespace TMPro
{
    // Validates a numeric integer value made of the digits 0 to 9.
    [Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // A digit is appended at the end and the caret moves past it; any other character
            // returns char 0, which rejects it.
            if (ch >= '0' && ch <= '9')
            {
                text += ch;
                pos += 1;
                return ch;
            }

            return (char)0;
        }
    }
}
