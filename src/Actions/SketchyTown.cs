/*
 * At every turn end, checks the city's safety value. When it is below -3, for example -4, it adds
 * two population and notifies. The turn-end listener is attached on gain and after load.
 */
using Interfaces;
using Managers;
using ScriptableObjects;
using SaveSystem.DataTypes;

namespace Actions
{
    public class SketchyTown : CityUpgrade
    {
        public SketchyTown(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            RunManager.OnTurnEndPermanentEvents.AddListener(Control);
        }

        private void Control()
        {
            if (ResourceManager.Instance.Resources.safety >= -3) return;
            ResourceManager.Instance.AddPopulation(2);
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
