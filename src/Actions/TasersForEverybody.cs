/*
 * Whenever the resources passed to the change callback have a positive safety part, adds
 * Electricity scaled by that amount; safety 3 adds three times Electricity.
 */
using Classes;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;

namespace Actions
{
    public class TasersForEverybody : CityUpgrade, IResourcesChangedEvent
    {
        public TasersForEverybody(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            ResourceManager.Instance.AddResourceChangedListener(this);
        }

        public void OnResourcesChanged(CityResources resources)
        {
            // Zero or negative safety adds nothing and skips the notification.
            if (resources.safety <= 0) return;
            ResourceManager.Instance.AddResource(CityResources.Electricity * resources.safety);
            Notify();
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
