/*
 * Builds a colored bonus summary into a TMP text: a population figure, then an optional safety
 * penalty. Icon markup is handled over the whole assembled string at the end.
 */
using Classes;
using TMPro;
using UnityEngine;
using static Classes.StringMethods;

namespace UI
{
    public class BonusUIPanel : MonoBehaviour
    {
        [SerializeField] private TMP_Text text;
        [SerializeField] private Color positive = Color.green;
        [SerializeField] private Color negative = Color.red;
        [SerializeField] private Color safety = Color.cyan;
        [SerializeField] private Color basic = Color.white;

        public const float BaseHeight = 15f;
        public void UpdateText(int pop, int popBonus, int safeBonus, bool includePop = false)
        {
            // The bonus is a quarter of pop rounded up, times popBonus: pop 8 with popBonus 2
            // gives 2*2=4, or 12 when includePop adds the base 8.
            var pops = includePop ? pop +  Mathf.CeilToInt(pop * 0.25f) * popBonus : Mathf.CeilToInt(pop * 0.25f) * popBonus;
            // A negative result already carries its own minus, so only zero and above get a plus.
            // The color follows the sign of popBonus, not of pops.
            var sign = pops > -1 ? "+" : "";

            text.text = "";
            text.text += popBonus switch
            {
                > 0 => SetColorToText($"{sign}{pops}#Population\n", positive),
                < 0 => SetColorToText($"{sign}{pops}#Population\n", negative),
                _ => SetColorToText($"{sign}{pops}#Population\n", Color.white)
            };

            if (safeBonus > 0)
            {
                text.text += $"{SetColorToText($"-{safeBonus}#Tm", safety)}";
            }
            text.text = StringMethods.HandleIcons(text.text);
        }

        public TMP_Text GetText()
        {
            return text;
        }
    }
}
