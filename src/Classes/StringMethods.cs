/*
 * Builds rich-text strings for card and perk tooltips. HandleIcons turns hashtag tokens such as
 * "#Water" into sprite tags using the Rules table. HandleNames replaces "!p<id>" and "!c<id>"
 * markers with quoted, colored names looked up through the perk and deck managers. The
 * GetResource...TextOfCard overloads collect one signed "#Tag value" entry per nonzero stat, gated
 * on ResourceManager's ResourceActive flag, and pass the entries to HandleLine for two-per-line
 * layout. Their output still holds hashtag tokens, which HandleIcons can turn into sprites.
 * FindCardsInText and FindInfosInText scan the same markers to list the cards and perk
 * descriptions that a text refers to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CardSystem;
using CardSystem.Cards;
using PerkSystem;
using ScriptableObjects.CardInfos;
using UnityEngine;
using XColor = Unity.VisualScripting.XColor;

namespace Classes
{
    public static class StringMethods
    {

        /// <summary>
        /// Matches "!c" followed by a run of digits, and group 1 is the card id. HandleCardNames,
        /// FindCardsInText and HaveCardInfo all scan with this pattern, so changing the marker
        /// syntax changes all three.
        /// </summary>
        private const string CardRegexPattern = @"!c(\d+)";
        /// <summary>
        /// Perk counterpart of the card marker, "!p" plus digits, used by HandlePerkNames,
        /// FindInfosInText and HavePerkInfo.
        /// </summary>
        private const string PerkRegexPattern = @"!p(\d+)";

        /// <summary>
        /// Color for names when the one-argument HandleNames is used.
        /// </summary>
        private static readonly Color CardNameColors = Color.yellow;

        /// <summary>
        /// Each pair maps a tag as written in text to the sprite tag that replaces it; spelling
        /// variants share one sprite index.
        /// </summary>
        private static readonly (string, string) Water = ("#Water", "<sprite=0>");
        private static readonly (string, string) Ele = ("#Electricity", "<sprite=1>");
        private static readonly (string, string) Safety = ("#Safety", "<sprite=2>");
        private static readonly (string, string) Envi = ("#Environment", "<sprite=3>");
        private static readonly (string, string) Money = ("#Money", "<sprite=4>");

        private static readonly (string, string) Pop = ("#Population", "<sprite=5>");

        private static readonly (string, string) Alert = ("#Red Alert", "<sprite=6>");
        private static readonly (string, string) AlertAlt = ("#Red alert", "<sprite=6>");

        private static readonly (string, string) Officer = ("#Officer", "<sprite=7>");

        private static readonly (string, string) Education = ("#Education", "<sprite=8>");
        private static readonly (string, string) Industry = ("#Industry", "<sprite=9>");
        private static readonly (string, string) IndustryAlt = ("#industry", "<sprite=9>");

        private static readonly (string, string) Cup = ("#Cup", "<sprite=10>");
        private static readonly (string, string) Target = ("#Target", "<sprite=11>");
        private static readonly (string, string) Star = ("#Star", "<sprite=12>");

        private static readonly (string, string) TroubleMeter = ("#Tm", "<sprite=13>");
        private static readonly (string, string) TroubleMeterAlt = ("#Troublemeter", "<sprite=13>");

        private static readonly (string, string) Tourism = ("#tourism", "<sprite=14>");
        private static readonly (string, string) TourismAlt = ("#Tourism", "<sprite=14>");

        /// <summary>
        /// HandleIcons applies these pairs in this order, each on the text the earlier ones
        /// produced, so a tag that begins with another tag would have to come before it to stay
        /// whole.
        /// </summary>
        private static readonly (string, string)[] Rules =
        {
            Water, Ele, Safety, Envi, Money, Pop, Alert, AlertAlt, Officer, Education, Industry, IndustryAlt, Tourism, TourismAlt, Cup, Target, Star,
            TroubleMeter,
            TroubleMeterAlt
        };

        /// <summary>
        /// Runs three case-sensitive Replace passes per pair: the all-caps form, the all-lowercase
        /// form, then the spelling as listed. "#WATER", "#water" and "#Water" all become
        /// "&lt;sprite=0&gt;", while other mixes such as "#wAter" stay unchanged. Pairs whose
        /// variants fold to the same case, like Industry and IndustryAlt, just repeat a pass that
        /// finds nothing left.
        /// </summary>
        public static string HandleIcons(this string text)
        {
            var retText = text;
            foreach (var pair in Rules)
            {
                retText = retText.Replace(pair.Item1.ToUpper(), pair.Item2);
                retText = retText.Replace(pair.Item1.ToLower(), pair.Item2);
                retText = retText.Replace(pair.Item1, pair.Item2);
            }

            return retText;
        }

        /// <summary>
        /// Perk markers are resolved before card markers, and both use CardNameColors. Unlike the
        /// overload below, this one is not an extension method.
        /// </summary>
        public static string HandleNames(string text)
        {
            return HandleCardNames(HandlePerkNames(text, CardNameColors), CardNameColors);
        }

        /// <summary>
        /// Same as above with a caller-chosen color. For example, "Needs !c12" becomes "Needs "
        /// followed by the card's name in quotes, wrapped in a color tag.
        /// </summary>
        public static string HandleNames(this string text, Color color)
        {
            return HandleCardNames(HandlePerkNames(text, color), color);
        }

        private static string HandleCardNames(string text, Color color)
        {
            // Returns early when no "!c" marker exists, which skips the match loop.
            if (!HaveCardInfo(text))
                return text;
            // The matches are taken from text as it was when Regex.Matches ran. Reassigning text
            // inside the loop does not change them, so m.Value is always the marker as first
            // written.
            foreach (Match m in Regex.Matches(text, CardRegexPattern))
            {
                // Group 1 holds only digits, so parsing cannot fail on format, but a digit run
                // past the int range throws OverflowException.
                var id = Convert.ToInt32(m.Groups[1].ToString());
                var name = DeckManager.Instance.FindCardInfo(id).cardName.ToString();
                // Every occurrence of the match text is swapped, not just this one, so a repeated
                // id is already handled on its first match. The digit lookahead keeps "!c1" from
                // taking the front of "!c12".
                text = Regex.Replace(text, m.Value + @"(?!\d)", _ => SetColorToText($"\"{name}\"", color));

            }

            return text;
        }

        /// <summary>
        /// Mirrors HandleCardNames for "!p" markers and takes the titles from
        /// MayorPerkManager.Instance.Perks.
        /// </summary>
        private static string HandlePerkNames(string text, Color color)
        {
            if (!HavePerkInfo(text))
                return text;
            foreach (Match m in Regex.Matches(text, PerkRegexPattern))
            {
                var id = Convert.ToInt32(m.Groups[1].ToString());
                // First throws InvalidOperationException when no perk has this id.
                var name = MayorPerkManager.Instance.Perks.First(p => p.Info.id == id).Info.title;
                text = Regex.Replace(text, m.Value + @"(?!\d)", _ => SetColorToText($"\"{name}\"", color));

            }

            return text;
        }

        /// <summary>
        /// Colors each nonzero resource by comparing it with defaultResources: below the default
        /// uses the card's disadvantage color, above uses its advantage color, and equal stays
        /// white. For example, default water 2 and card water 1 give "#Water" plus "+1" in the
        /// disadvantage color. Population and officer follow without color.
        /// </summary>
        public static string GetResourceTextOfCard(BuildingCard card, CityResources defaultResources)
        {
            List<string> list = new();
            var res = card.GetResource();
            var disadvantageColor = card.disadvantage;
            var advantageColor = card.advantage;
            var officer = card.GetOfficer();
            var pop = card.GetPopulation();
            var color = Color.white;

            // With ResourceActive false the four resource entries are left out, and only
            // population and officer can appear.
            if (Managers.ResourceManager.Instance.ResourceActive)
            {
                if (res.water != 0)
                {
                    if (defaultResources.water != res.water)
                    {
                        if (defaultResources.water > res.water)
                        {
                            color = disadvantageColor;
                        }
                        else
                            color = advantageColor;
                    }

                    // Positive values get an explicit "+", negatives already print their "-", and
                    // zero never reaches this point.
                    var sign = res.water > 0 ? "+" : "";
                    list.Add("#Water" + SetColorToText(sign + res.water, color));
                }

                if (res.electricity != 0)
                {
                    // color still holds the previous resource's result, so it must be reset before
                    // each comparison.
                    color = Color.white;
                    if (defaultResources.electricity != res.electricity)
                    {
                        if (defaultResources.electricity > res.electricity)
                        {
                            color = disadvantageColor;
                        }
                        else
                            color = advantageColor;
                    }

                    var sign = res.electricity > 0 ? "+" : "";
                    list.Add("#Electricity" + SetColorToText(sign + res.electricity, color));
                }

                if (res.safety != 0)
                {
                    color = Color.white;
                    if (defaultResources.safety != res.safety)
                    {
                        if (defaultResources.safety > res.safety)
                        {
                            color = disadvantageColor;
                        }
                        else
                            color = advantageColor;
                    }

                    var sign = res.safety > 0 ? "+" : "";
                    list.Add("#Safety" + SetColorToText(sign + res.safety, color));
                }

                if (res.environment != 0)
                {
                    color = Color.white;    
                    if (defaultResources.environment != res.environment)
                    {
                        if (defaultResources.environment > res.environment)
                        {
                            color = disadvantageColor;
                        }
                        else
                            color = advantageColor;
                    }

                    var sign = res.environment > 0 ? "+" : "";
                    list.Add("#Environment" + SetColorToText(sign + res.environment, color));
                }
            }

            // Population and officer get a literal "+" rather than the sign check used for
            // resources.
            if (pop != 0)
                list.Add("#Population+" + pop);

            if (officer != 0)
                list.Add("#Officer+" + officer);

            return HandleLine(list);
        }

        /// <summary>
        /// Lists resources, officer and quest scores only while ResourceActive is true, and adds
        /// population after that check either way. Resource values are plain text, while score
        /// values are wrapped in a white color tag. Officer comes before the scores here, so
        /// HandleLine pairs the entries differently from the QBuildingCardInfo overload, which puts
        /// officer after them.
        /// </summary>
        public static string GetResourceAndScoreTextOfCard(QBuildingCard card)
        {
            var scores = card.GetQuestScore();
            // Never changed, so every score value is wrapped in a white tag.
            var color = Color.white;
            List<string> list = new();
            var res = card.GetResource();
            var officer = card.GetOfficer();
            var pop = card.GetPopulation();
            if (Managers.ResourceManager.Instance.ResourceActive)
            {
                if (res.water != 0)
                {
                    var sign = res.water > 0 ? "+" : "";
                    list.Add("#Water" + sign + res.water);
                }

                if (res.electricity != 0)
                {
                    var sign = res.electricity > 0 ? "+" : "";
                    list.Add("#Electricity" + sign + res.electricity);
                }

                if (res.safety != 0)
                {
                    var sign = res.safety > 0 ? "+" : "";
                    list.Add("#Safety" + sign + res.safety);
                }

                if (res.environment != 0)
                {
                    var sign = res.environment > 0 ? "+" : "";
                    list.Add("#Environment" + sign + res.environment);
                }

                if (officer != 0)
                    list.Add("#Officer+" + officer);

                if (scores.agriculture != 0)
                {
                    var sign = scores.agriculture > 0 ? "+" : "";
                    list.Add("#agriculture" + SetColorToText(sign + scores.agriculture, color));
                }

                if (scores.education != 0)
                {
                    var sign = scores.education > 0 ? "+" : "";
                    list.Add("#education" + SetColorToText(sign + scores.education, color));
                }

                if (scores.industry != 0)
                {
                    var sign = scores.industry > 0 ? "+" : "";
                    list.Add("#industry" + SetColorToText(sign + scores.industry, color));
                }

                if (scores.tourism != 0)
                {
                    var sign = scores.tourism > 0 ? "+" : "";
                    list.Add("#tourism" + SetColorToText(sign + scores.tourism, color));
                }
            }

            if (pop != 0)
                list.Add("#Population+" + pop);

            return HandleLine(list);
        }

        /// <summary>
        /// English puts the percent sign after the number and any other language puts it before: 25
        /// gives "25%" or "%25".
        /// </summary>
        public static string HandlePercent(int value)
        {
            return Managers.SettingsManager.Instance.Language switch
            {
                Enums.Language.English => value + "%",
                _ => "%" + value
            };
        }

        /// <summary>
        /// Takes raw resource and score values instead of a card, so there are no officer or
        /// population entries, and with ResourceActive false the result is an empty string.
        /// </summary>
        public static string GetResourceAndScoreTextOfCard(CityResources res, QuestScores scores)
        {
            var color = Color.white;
            List<string> list = new();
            if (Managers.ResourceManager.Instance.ResourceActive)
            {
                if (res.water != 0)
                {
                    var sign = res.water > 0 ? "+" : "";
                    list.Add("#Water" + sign + res.water);
                }

                if (res.electricity != 0)
                {
                    var sign = res.electricity > 0 ? "+" : "";
                    list.Add("#Electricity" + sign + res.electricity);
                }

                if (res.safety != 0)
                {
                    var sign = res.safety > 0 ? "+" : "";
                    list.Add("#Safety" + sign + res.safety);
                }

                if (res.environment != 0)
                {
                    var sign = res.environment > 0 ? "+" : "";
                    list.Add("#Environment" + sign + res.environment);
                }

                if (scores.agriculture != 0)
                {
                    var sign = scores.agriculture > 0 ? "+" : "";
                    list.Add("#agriculture" + SetColorToText(sign + scores.agriculture, color));
                }

                if (scores.education != 0)
                {
                    var sign = scores.education > 0 ? "+" : "";
                    list.Add("#education" + SetColorToText(sign + scores.education, color));
                }

                if (scores.industry != 0)
                {
                    var sign = scores.industry > 0 ? "+" : "";
                    list.Add("#industry" + SetColorToText(sign + scores.industry, color));
                }

                if (scores.tourism != 0)
                {
                    var sign = scores.tourism > 0 ? "+" : "";
                    list.Add("#tourism" + SetColorToText(sign + scores.tourism, color));
                }
            }

            return HandleLine(list);
        }

        /// <summary>
        /// Reads the stored info fields rather than the card's getters. Officer is listed after the
        /// four scores and inside the ResourceActive check, while population is outside it.
        /// </summary>
        public static string GetResourceAndScoreTextOfCard(QBuildingCardInfo card)
        {
            var scores = card.scores;
            var color = Color.white;
            List<string> list = new();
            var res = card.resources;
            var officer = card.officer;
            var pop = card.population;

            if (Managers.ResourceManager.Instance.ResourceActive)
            {
                if (res.water != 0)
                {
                    var sign = res.water > 0 ? "+" : "";
                    list.Add("#Water" + sign + res.water);
                }

                if (res.electricity != 0)
                {
                    var sign = res.electricity > 0 ? "+" : "";
                    list.Add("#Electricity" + sign + res.electricity);
                }

                if (res.safety != 0)
                {
                    var sign = res.safety > 0 ? "+" : "";
                    list.Add("#Safety" + sign + res.safety);
                }

                if (res.environment != 0)
                {
                    var sign = res.environment > 0 ? "+" : "";
                    list.Add("#Environment" + sign + res.environment);
                }

                if (scores.agriculture != 0)
                {
                    var sign = scores.agriculture > 0 ? "+" : "";
                    list.Add("#agriculture" + SetColorToText(sign + scores.agriculture, color));
                }

                if (scores.education != 0)
                {
                    var sign = scores.education > 0 ? "+" : "";
                    list.Add("#education" + SetColorToText(sign + scores.education, color));
                }

                if (scores.industry != 0)
                {
                    var sign = scores.industry > 0 ? "+" : "";
                    list.Add("#industry" + SetColorToText(sign + scores.industry, color));
                }

                if (scores.tourism != 0)
                {
                    var sign = scores.tourism > 0 ? "+" : "";
                    list.Add("#tourism" + SetColorToText(sign + scores.tourism, color));
                }

                if (officer != 0)
                    list.Add("#Officer+" + officer);
            }


            if (pop != 0)
                list.Add("#Population+" + pop);

            return HandleLine(list);
        }

        /// <summary>
        /// Values come straight from the BuildingCardInfo fields: officer is gated by
        /// ResourceActive, while population is checked regardless of it.
        /// </summary>
        public static string GetResourceTextOfCard(BuildingCardInfo card)
        {
            List<string> list = new();
            var res = card.resources;
            var officer = card.officer;
            var pop = card.population;
            if (Managers.ResourceManager.Instance.ResourceActive)
            {
                if (res.water != 0)
                {
                    var sign = res.water > 0 ? "+" : "";
                    list.Add("#Water" + sign + res.water);
                }

                if (res.electricity != 0)
                {
                    var sign = res.electricity > 0 ? "+" : "";
                    list.Add("#Electricity" + sign + res.electricity);
                }

                if (res.safety != 0)
                {
                    var sign = res.safety > 0 ? "+" : "";
                    list.Add("#Safety" + sign + res.safety);
                }

                if (res.environment != 0)
                {
                    var sign = res.environment > 0 ? "+" : "";
                    list.Add("#Environment" + sign + res.environment);
                }

                if (officer != 0)
                    list.Add("#Officer+" + officer);
            }


            if (pop != 0)
                list.Add("#Population+" + pop);

            return HandleLine(list);
        }

        /// <summary>
        /// Same layout as the BuildingCardInfo overload, but reads through the card's GetResource,
        /// GetOfficer and GetPopulation, with no comparison against default values and no coloring.
        /// </summary>
        public static string GetResourceTextOfCard(BuildingCard card)
        {
            List<string> list = new();
            var res = card.GetResource();
            var officer = card.GetOfficer();
            var pop = card.GetPopulation();
            if (Managers.ResourceManager.Instance.ResourceActive)
            {
                if (res.water != 0)
                {
                    var sign = res.water > 0 ? "+" : "";
                    list.Add("#Water" + sign + res.water);
                }

                if (res.electricity != 0)
                {
                    var sign = res.electricity > 0 ? "+" : "";
                    list.Add("#Electricity" + sign + res.electricity);
                }

                if (res.safety != 0)
                {
                    var sign = res.safety > 0 ? "+" : "";
                    list.Add("#Safety" + sign + res.safety);
                }

                if (res.environment != 0)
                {
                    var sign = res.environment > 0 ? "+" : "";
                    list.Add("#Environment" + sign + res.environment);
                }

                if (officer != 0)
                    list.Add("#Officer+" + officer);
            }

            if (pop != 0)
                list.Add("#Population+" + pop);

            return HandleLine(list);
        }

        /// <summary>
        /// Joins entries two per line. With more than two entries the first break falls after the
        /// second entry: three entries give "A, B\nC" and five give "A, B\nC, D\nE". With exactly
        /// two entries the break falls after the first, giving "A\nB". One entry is returned alone,
        /// and an empty list gives an empty string.
        /// </summary>
        private static string HandleLine(List<string> list)
        {
            // first chooses which index parity gets a newline after it: odd indices when there are
            // more than two entries, even indices otherwise.
            var first = list.Count > 2 ? 1 : 0;
            var ret = "";
            for (var i = 0; i < list.Count; i++)
            {
                var sep = i % 2 == first ? "\n" : ", ";
                // The last entry gets no separator, so the result never ends in a comma or a
                // newline.
                if (i == list.Count - 1)
                    sep = "";
                ret += list[i] + sep;
            }

            return ret;
        }

        /// <summary>
        /// Returns each card id once, in the order it first appears: "!c3 and !c7, then !c3" gives
        /// [3, 7]. Ids are not checked against the deck.
        /// </summary>
        public static int[] FindCardsInText(string text)
        {
            List<int> ret = new();
            foreach (Match m in Regex.Matches(text, CardRegexPattern))
            {
                var id = Convert.ToInt32(m.Groups[1].ToString());
                if (!ret.Contains(id))
                    ret.Add(id);
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Builds one (description, "title ($cost)") pair per distinct referenced perk, in order of
        /// first appearance. Tuple equality on both strings drops repeats, and First throws
        /// InvalidOperationException for an id that no perk has.
        /// </summary>
        public static (string, string)[] FindInfosInText(this string text)
        {
            List<(string, string)> ret = new();
            foreach (Match m in Regex.Matches(text, PerkRegexPattern))
            {
                var id = Convert.ToInt32(m.Groups[1].ToString());
                var perk = MayorPerkManager.Instance.Perks.First(p => p.Info.id == id);
                var pair = (perk.Info.text.ToString(),
                    $"{perk.Info.title}" + " ($" + perk.Info.cost + ")");
                if (!ret.Contains(pair))
                    ret.Add(pair);
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Wraps text in a rich-text color tag whose value comes from XColor.ToHexString; every
        /// name and colored value in this class goes through here.
        /// </summary>
        public static string SetColorToText(string text, Color color)
        {
            return $"<color=#{XColor.ToHexString(color)}>" + text + "</color>";
        }

        /// <summary>
        /// Wraps text in a size tag, with the size written as a plain integer.
        /// </summary>
        public static string SetSizeToText(string text, int size)
        {
            return $"<size={size}>" + text + "</size>";
        }

        /// <summary>
        /// True when text holds at least one card or perk marker.
        /// </summary>
        public static bool HaveInfo(string text)
        {
            return HaveCardInfo(text) || HavePerkInfo(text);
        }

        /// <summary>
        /// Any match of the card pattern counts, and the id is not checked to exist.
        /// </summary>
        public static bool HaveCardInfo(this string text)
        {
            return Regex.Matches(text, CardRegexPattern).Count > 0;
        }

        /// <summary>
        /// Any match of the perk pattern counts, and the id is not checked against the perk list.
        /// </summary>
        public static bool HavePerkInfo(this string text)
        {
            return Regex.Matches(text, PerkRegexPattern).Count > 0;
        }
    }
}
