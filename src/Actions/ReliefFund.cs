/*
 * When a Disaster city event arrives while it is still among the active events, spins the
 * coin-flip panel: heads adds one officer, tails adds two money. Listening starts on gain and is
 * renewed after load.
 */
using CardSystem;
using CityEventSystem;
using CityEventSystem.BadConditions.Disasters;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;
using UI;
using UnityEngine.Events;

namespace Actions
{
    public class ReliefFund : CityUpgrade, ICityEventHandler
    {
        public ReliefFund(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            CityEventsManager.Instance.AddCityEventListener(this);
        }

        public void OnCityEventAction(CityEvent cityEvent)
        {
            if (cityEvent is Disaster disaster)
            {
                var eventsManager = CityEventsManager.Instance;
                // Disasters no longer in the active list are ignored, and no coin is spun for
                // them.
                if (!eventsManager.ActiveEvents.Contains(disaster)) return;


                ResourceManager resMan = ResourceManager.Instance;
                // The rewards are wrapped in UnityEvents and handed to the panel, which runs them.
                // Each reward callback calls Notify on its own.
                UnityEvent onHeads = new UnityEvent();
                onHeads.AddListener(delegate
                {
                    resMan.AddOfficer(1);
                    Notify();
                });

                UnityEvent onTail = new UnityEvent();
                onTail.AddListener(delegate
                {
                    resMan.AddMoney(2);
                    Notify();
                });

                UI.CoinFlipPanel.Instance.SpinCoin(onHeads, onTail);
                // This Notify runs as soon as SpinCoin returns, separate from the Notify inside
                // whichever reward callback runs.
                Notify();
            }
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
