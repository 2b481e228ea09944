/*
 * Grants one Safety whenever a Festival city event is raised while that festival is still among
 * the events manager's active events. The listener is registered when the upgrade is gained and
 * again after loading.
 */
using CardSystem.Cards;
using CityEventSystem;
using CityEventSystem.Festivals;
using Classes;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;
using UnityEngine;

namespace Actions
{
    public class LandOfPeace : CityUpgrade, ICityEventHandler
    {
        public LandOfPeace(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            CityEventsManager.Instance.AddCityEventListener(this);
        }

        public void OnCityEventAction(CityEvent cityEvent)
        {
            CityEventsManager eventsManager = CityEventsManager.Instance;
            if (cityEvent is Festival festival)
            {
                // A festival that has already left the active list gives nothing.
                if (eventsManager.ActiveEvents.Contains(festival))
                {
                    ResourceManager.Instance.AddResource(CityResources.Safety);
                    Notify();
                }
            }
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            // Load only restores base data, so the listener has to be added again here for the
            // effect to keep working.
            OnGainUpgrade();
        }
    }
}
