/*
 * Mayor perk that, when activated, passes 3005 and 1 to the deck manager's GenerateCardInHand.
 */
using CardSystem;
using UnityEngine;

namespace PerkSystem.Perks
{
    public class CountryRoads : MayorPerk
    {
        public CountryRoads(ScriptableObjects.PerkInfo perkInfo) : base(perkInfo) { }
        public override void OnButtonActivated()
        {
            DeckManager.Instance.GenerateCardInHand(3005, 1);
        }
    }
}
