/*
 * Each upgrade event from the upgrade manager pays one money plus one resource from
 * CityResources.RandomOne, then notifies. The listener is registered on gain and after load.
 */
using Interfaces;
using Managers;
using ScriptableObjects;
using SaveSystem.DataTypes;

namespace Actions
{
    public class PatentThat : CityUpgrade, IUpgradeEvent
    {
        public override void OnGainUpgrade()
        {
            UpgradeManager.Instance.AddUpgradeEventListener(this);
        }

        public void OnUpgrade()
        {
            ResourceManager.Instance.AddMoney(1);
            // RandomOne is called again on every event rather than once when the upgrade is
            // gained.
            ResourceManager.Instance.AddResource(Classes.CityResources.RandomOne());
            Notify();
        }

        public PatentThat(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
