/*
 * Mayor perk that, when activated, adds the value returned by CityResources.RandomOne() through
 * the resource manager.
 */
using Classes;
using Managers;
using UnityEngine;

namespace PerkSystem.Perks
{
    public class StateSupport : MayorPerk
    {
        public StateSupport(ScriptableObjects.PerkInfo perkInfo) : base(perkInfo) { }

        public override void OnButtonActivated()
        {
            ResourceManager.Instance.AddResource(CityResources.RandomOne());
        }
    }
}
