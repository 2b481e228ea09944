/*
 * City upgrade that listens for resource changes and adds two population, notifying listeners,
 * whenever the reported resources show positive environment. The listener is added on gain and
 * again on load.
 */
using Classes;
using Interfaces;
using ScriptableObjects;

namespace Actions
{
    public class CleanTown : CityUpgrade, IResourcesChangedEvent
    {
        public CleanTown(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            Managers.ResourceManager.Instance.AddResourceChangedListener(this);
        }

        public void OnResourcesChanged(CityResources resources)
        {
            // Zero or negative environment returns with no effect.
            if (resources.environment <= 0) return;
            Managers.ResourceManager.Instance.AddPopulation(2);
            Notify();
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
