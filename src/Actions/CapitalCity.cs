/*
 * City upgrade that, once gained, raises the number of cards drawn by one and lowers the maximum
 * money by one.
 */
using Managers;
using ScriptableObjects;

namespace Actions
{
    public class CapitalCity : CityUpgrade
    {
        public CapitalCity(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            RunManager.Instance.ChangeDrawCountBy(1);
            ResourceManager.Instance.ChangeMaxMoneyBy(-1);
        }
    }
}
