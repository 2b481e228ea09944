/*
 * City upgrade whose one-time effect raises the maximum money by one, adds one money and increases
 * the trouble meter twice.
 */
using CityEventSystem;
using Interfaces;
using Managers;
using ScriptableObjects;

namespace Actions
{
    public class FinanceCenter : CityUpgrade
    {
        public override void OnGainUpgrade()
        {
            ResourceManager.Instance.ChangeMaxMoneyBy(1);
            ResourceManager.Instance.AddMoney(1);
            for (int i = 0; i < 2; i++)
            {
                CityEventsManager.Instance.IncreaseTroubleMeter();
            }
        }

        public FinanceCenter(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }
    }
}
