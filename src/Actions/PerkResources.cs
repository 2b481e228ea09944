/*
 * On gain, replaces the mayor's perk with the perk manager's SupportPerk. It keeps no state and
 * registers no listeners.
 */
using PerkSystem;
using ScriptableObjects;

namespace Actions
{
    public class PerkResources: CityUpgrade
    {
        public PerkResources(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            var perkManager = MayorPerkManager.Instance;
            perkManager.SetPerk(perkManager.SupportPerk);
        }
    }
}
