/*
 * City upgrade that adds three population whenever a resource change reports negative environment.
 * It subscribes to resource changes when gained and again after loading.
 */
using Classes;
using Interfaces;
using ScriptableObjects;

namespace Actions
{
    public class DirtyTown : CityUpgrade, IResourcesChangedEvent
    {
        public DirtyTown(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            Managers.ResourceManager.Instance.AddResourceChangedListener(this);
        }

        public void OnResourcesChanged(CityResources resources)
        {
            // Zero environment gives nothing; only values below zero count.
            if (resources.environment < 0)
            {
                Managers.ResourceManager.Instance.AddPopulation(3);
            }
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
