/*
 * Mayor perk whose button activation adds one officer through the resource manager.
 */
using Managers;
using UnityEngine;

namespace PerkSystem.Perks
{
    public class BureaucraticState : MayorPerk
    {
        public BureaucraticState(ScriptableObjects.PerkInfo perkInfo) : base(perkInfo) { }

        public override void OnButtonActivated()
        {
            ResourceManager.Instance.AddOfficer(1);
        }
    }
}
