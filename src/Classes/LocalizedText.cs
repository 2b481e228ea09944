/*
 * Keeps one text per supported language and, when converted to a string, returns the one matching
 * the current language setting. The constructor cleans each raw string it is given: a doubled
 * quote becomes a single quote, lone quotes are dropped, and "--" becomes a line break. Languages
 * left out get a placeholder marker. ToString reads SettingsManager.Instance.Language, wraps
 * Chinese, Traditional Chinese, Korean and Japanese text in a font tag, turns "/z" and "/Z" into
 * commas, and passes the result through HandleIcons. An unlisted language, or an exception while
 * reading the setting, falls back to English.
 */
using System;
using Managers;
using NaughtyAttributes;
using UnityEngine;

namespace Classes
{
    [Serializable]
    public class LocalizedText
    {
        /// <summary>
        /// Values typed in the Unity inspector are written straight into these fields by
        /// serialization, so they never go through the constructor's quote and "--" cleanup.
        /// </summary>
        [SerializeField, ResizableTextArea] private string english;
        [SerializeField, ResizableTextArea] private string turkish;
        [SerializeField, ResizableTextArea] private string german;
        [SerializeField, ResizableTextArea] private string french;
        [SerializeField, ResizableTextArea] private string chinese;
        [SerializeField, ResizableTextArea] private string tchinese;
        [SerializeField, ResizableTextArea] private string korean;
        [SerializeField, ResizableTextArea] private string spanish;
        [SerializeField, ResizableTextArea] private string russian;
        [SerializeField, ResizableTextArea] private string ukrainian;
        [SerializeField, ResizableTextArea] private string japanese;
        [SerializeField, ResizableTextArea] private string portuguese;

        /// <summary>
        /// Each default is a marker string, so an untranslated language shows its marker instead of
        /// empty text. Every argument has Contains or Replace called on it, so passing null throws
        /// NullReferenceException.
        /// </summary>
        public LocalizedText(string english, string turkish = "UI_MISSING_TR", string german = "UI_MISSING_DE", string french = "UI_MISSING_FR", string chinese = "UI_MISSING_ZH", string tchinese = "UI_MISSING_ZHT", string korean = "UI_MISSING_KO", string spanish = "UI_MISSING_ES" ,string russian = "UI_MISSING_RU" ,string ukrainian = "UI_MISSING_UK" ,string japanese = "UI_MISSING_JA" ,string portuguese = "UI_MISSING_PT")
        {
            // Doubled quotes are first parked as "-+-" so the next step can strip lone quotes
            // without losing them; only then are they restored as single quotes. Example: "Say
            // ""hi""--now" becomes "Say -+-hi-+---now", then Say -+-hi-+---now, then Say
            // "hi"--now, and finally Say "hi", a line break, now.
            if (english.Contains("\"\"")) this.english = english.Replace("\"\"", "-+-").Replace("\"", "").Replace("-+-", "\"").Replace("--", "\n");
            else this.english = english.Replace("--", "\n");
            if (turkish.Contains("\"\"")) this.turkish = turkish.Replace("\"\"", "-+-").Replace("\"", "").Replace("-+-", "\"").Replace("--", "\n");
            else this.turkish = turkish.Replace("--", "\n");
            if (german.Contains("\"\"")) this.german = german.Replace("\"\"", "-+-").Replace("\"", "").Replace("-+-", "\"").Replace("--", "\n");
            else this.german = german.Replace("--", "\n");
            if (french.Contains("\"\"")) this.french = french.Replace("\"\"", "-+-").Replace("\"", "").Replace("-+-", "\"").Replace("--", "\n");
            else this.french = french.Replace("--", "\n");
            if (chinese.Contains("\"\"")) this.chinese = chinese.Replace("\"\"", "-+-").Replace("\"", "").Replace("-+-", "\"").Replace("--", "\n");
            else this.chinese = chinese.Replace("--", "\n");
            if (korean.Contains("\"\"")) this.korean = korean.Replace("\"\"", "-+-").Replace("\"", "").Replace("-+-", "\"").Replace("--", "\n");
            else this.korean = korean.Replace("--", "\n");
            if (spanish.Contains("\"\"")) this.spanish = spanish.Replace("\"\"", "-+-").Replace("\"", "").Replace("-+-", "\"").Replace("--", "\n");
            else this.spanish = spanish.Replace("--", "\n");
            if (russian.Contains("\"\"")) this.russian = russian.Replace("\"\"", "-+-").Replace("\"", "").Replace("-+-", "\"").Replace("--", "\n");
            else this.russian = russian.Replace("--", "\n");
            if (ukrainian.Contains("\"\"")) this.ukrainian = ukrainian.Replace("\"\"", "-+-").Replace("\"", "").Replace("-+-", "\"").Replace("--", "\n");
            else this.ukrainian = ukrainian.Replace("--", "\n");
            if (japanese.Contains("\"\"")) this.japanese = japanese.Replace("\"\"", "-+-").Replace("\"", "").Replace("-+-", "\"").Replace("--", "\n");
            else this.japanese = japanese.Replace("--", "\n");
            if (portuguese.Contains("\"\"")) this.portuguese = portuguese.Replace("\"\"", "-+-").Replace("\"", "").Replace("-+-", "\"").Replace("--", "\n");
            else this.portuguese = portuguese.Replace("--", "\n");
            // Traditional Chinese is processed last, but each field is handled on its own, so the
            // order of these pairs has no effect.
            if (tchinese.Contains("\"\"")) this.tchinese = tchinese.Replace("\"\"", "-+-").Replace("\"", "").Replace("-+-", "\"").Replace("--", "\n");
            else this.tchinese = tchinese.Replace("--", "\n");
        }
        /// <summary>
        /// These return the stored text as is, without the font tag, the "/z" replacement or
        /// HandleIcons that ToString applies.
        /// </summary>
        public string Chinese => chinese;
        public string TChinese => tchinese;
        public string Korean => korean;
        public string Japanese => japanese;
        public string English => english;
        /// <summary>
        /// The font tag is added first, then "/z" and "/Z" become commas, then HandleIcons runs.
        /// Example: with English active, "Gold/z wood" comes out as "Gold, wood" before icon
        /// handling.
        /// </summary>
        public override string ToString() => GetActiveLangText().Replace("/z", ",").Replace("/Z", ",").HandleIcons();

        private string GetActiveLangText()
        {
            // If SettingsManager.Instance is null or reading Language throws, the catch below
            // returns English instead of letting the exception reach ToString.
            try
            {
                switch (SettingsManager.Instance.Language)
                {
                    case Enums.Language.English: return english;
                    case Enums.Language.Turkish: return turkish;
                    case Enums.Language.German: return german;
                    case Enums.Language.French: return french;
                    // These scripts get a rich-text font tag naming a dedicated font asset;
                    // Chinese and Traditional Chinese share the same one.
                    case Enums.Language.Chinese: return $"<font=\"Zh_Font2\">{chinese}</font>";
                    case Enums.Language.TChinese: return $"<font=\"Zh_Font2\">{tchinese}</font>";
                    case Enums.Language.Korean: return $"<font=\"Ko_Font\">{korean}</font>";
                    case Enums.Language.Spanish: return spanish;
                    case Enums.Language.Russian: return russian;
                    case Enums.Language.Ukrainian: return ukrainian;
                    case Enums.Language.Japanese: return $"<font=\"Jp_Font\">{japanese}</font>";
                    case Enums.Language.Portuguese: return portuguese;
                    // Other and any enum value not listed both use English.
                    case Enums.Language.Other: return english;
                    default: return english;
                }
            }
            catch
            {
                return english;
            }
        }
    }
}
