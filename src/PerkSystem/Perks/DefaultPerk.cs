/*
 * Mayor perk that starts as the active one. When activated, it calls DeckManager.DrawCard(true,
 * false).
 */
using CardSystem;
using UnityEngine;

namespace PerkSystem.Perks
{
    public class DefaultPerk : MayorPerk
    {
        public DefaultPerk(ScriptableObjects.PerkInfo perkInfo) : base(perkInfo) { }

        public override void OnButtonActivated()
        {
            DeckManager.Instance.DrawCard(true, false);
        }
    }
}
