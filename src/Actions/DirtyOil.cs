/*
 * City upgrade that reacts to city events. When the event is a disaster that is in the active
 * events list, it adds a newly created card with id 2043 to the hand and grants one money. The
 * listener is registered on gain and again on load.
 */
using System;
using CardSystem;
using CityEventSystem;
using CityEventSystem.BadConditions.Disasters;
using Interfaces;
using Managers;
using ScriptableObjects;

namespace Actions
{
    public class DirtyOil : CityUpgrade, ICityEventHandler
    {
        public DirtyOil(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            CityEventsManager.Instance.AddCityEventListener(this);
        }

        public void OnCityEventAction(CityEvent cityEvent)
        {
            // The pattern match filters out events that are not disasters and binds the disaster
            // for the active-list check.
            if (cityEvent is not Disaster disaster || !CityEventsManager.Instance.ActiveEvents.Contains(disaster)) return;
            HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(2043));
            ResourceManager.Instance.AddMoney(1);
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
