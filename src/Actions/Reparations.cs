/*
 * Listens to every coin flip on the coin-flip panel and adds one Water on each tails result,
 * ignoring heads. The listener is added on gain and on load.
 */
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;

namespace Actions
{
    public class Reparations : CityUpgrade, ICoinFlipEvent
    {
        public Reparations(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            UI.CoinFlipPanel.Instance.AddCoinFlipListener(this);
        }

        public void OnFlip(bool head)
        {
            if (head) return;
            ResourceManager.Instance.AddResource(Classes.CityResources.Water);
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
