/*
 * Adds the bundle CityResources.One and notifies each time the city level manager reports a
 * level-up. The level-up listener is registered on gain and again after load.
 */
using Classes;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;
using UnityEngine;

namespace Actions
{
    public class LandOfProgress : CityUpgrade, ILevelUpEvent
    {
        public LandOfProgress(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            CityLevelManager.Instance.AddLevelUpEventListener(this);
        }

        public void OnLevelUp()
        {
            ResourceManager.Instance.AddResource(CityResources.One);
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
