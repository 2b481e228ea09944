/*
 * On gain, adds Electricity twice: once scaled by 2, then scaled by twice the upgrade manager's
 * active upgrade count. For example, with 3 active upgrades it adds 2 and then 6.
 */
using Classes;
using Managers;
using ScriptableObjects;

namespace Actions
{
    public class NuclearPower : CityUpgrade
    {
        public NuclearPower(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            ResourceManager.Instance.AddResource(CityResources.Electricity * 2);
            ResourceManager.Instance.AddResource(CityResources.Electricity *
                                                 (UpgradeManager.Instance.ActiveUpgradeCount * 2));
        }
    }
}
