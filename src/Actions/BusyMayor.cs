/*
 * City upgrade whose only effect, applied once when it is gained, lowers the mayor perk cost by
 * one.
 */
using Managers;
using PerkSystem;
using ScriptableObjects;

namespace Actions
{
    public class BusyMayor : CityUpgrade
    {
        public BusyMayor(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            MayorPerkManager.Instance.ChangeCostBy(-1);
        }
    }
}
