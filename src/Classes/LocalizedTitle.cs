/*
 * Holds one title string per supported language and returns the one matching the current language
 * setting when converted to a string. It chooses the language the same way LocalizedText does,
 * including the font tags and the fallback to English. Unlike LocalizedText, the constructor
 * stores each string exactly as given, and ToString only applies HandleIcons, with no "/z" to
 * comma replacement.
 */
using System;
using Managers;
using UnityEngine;

namespace Classes
{
    [Serializable]
    public class LocalizedTitle
    {
        /// <summary>
        /// Plain serialized strings with no resizable text area, set either in the inspector or
        /// through the constructor.
        /// </summary>
        [SerializeField] private string english;
        [SerializeField] private string turkish;
        [SerializeField] private string german;
        [SerializeField] private string french;
        [SerializeField] private string chinese;
        [SerializeField] private string tchinese;
        [SerializeField] private string korean;
        [SerializeField] private string spanish;
        [SerializeField] private string russian;
        [SerializeField] private string ukrainian;
        [SerializeField] private string japanese;
        [SerializeField] private string portuguese;

        /// <summary>
        /// These return the stored string without the font tag or HandleIcons.
        /// </summary>
        public string English => english;
        public string Chinese => chinese;
        public string TChinese => tchinese;
        public string Korean => korean;
        public string Japanese => japanese;
        /// <summary>
        /// Strings are stored untouched: quotes and "--" stay as written, and a null argument is
        /// stored without error because no method is called on it here.
        /// </summary>
        public LocalizedTitle(string english, string turkish = "UI_MISSING_TR", string german = "UI_MISSING_DE", string french = "UI_MISSING_FR", string chinese = "UI_MISSING_ZH", string tchinese = "UI_MISSING_ZHT", string korean = "UI_MISSING_KO", string spanish = "UI_MISSING_ES" , string russian = "UI_MISSING_RU" , string ukrainian = "UI_MISSING_UK" , string japanese = "UI_MISSING_JA" , string portuguese = "UI_MISSING_PT")
        {
            this.english = english;
            this.turkish = turkish;
            this.german = german;
            this.french = french;
            this.chinese = chinese;
            this.tchinese = tchinese;
            this.korean = korean;
            this.spanish = spanish;
            this.russian = russian;
            this.ukrainian = ukrainian;
            this.japanese = japanese;
            this.portuguese = portuguese;
        }

        /// <summary>
        /// Only HandleIcons is applied, so a "/z" in a title stays as literal text.
        /// </summary>
        public override string ToString() => GetActiveLangText().HandleIcons();

        private string GetActiveLangText()
        {
            try
            {
                // An exception here, such as a null SettingsManager.Instance, is caught below and
                // English is returned.
                switch (SettingsManager.Instance.Language)
                {
                    case Enums.Language.English: return english;
                    case Enums.Language.Turkish: return turkish;
                    case Enums.Language.German: return german;
                    case Enums.Language.French: return french;
                    // Chinese and Traditional Chinese share one font asset; Korean and Japanese
                    // each have their own.
                    case Enums.Language.Chinese: return $"<font=\"Zh_Font2\">{chinese}</font>";
                    case Enums.Language.TChinese: return $"<font=\"Zh_Font2\">{tchinese}</font>";
                    case Enums.Language.Korean: return $"<font=\"Ko_Font\">{korean}</font>";
                    case Enums.Language.Spanish: return spanish;
                    case Enums.Language.Russian: return russian;
                    case Enums.Language.Ukrainian: return ukrainian;
                    case Enums.Language.Japanese: return $"<font=\"Jp_Font\">{japanese}</font>";
                    case Enums.Language.Portuguese: return portuguese;
                    // Other and any unlisted value fall back to English.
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
