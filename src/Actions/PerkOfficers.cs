/*
 * On gain, switches the mayor's perk to the perk manager's BureaucraticPerk. It adds no listeners
 * and keeps no state of its own.
 */
using PerkSystem;
using ScriptableObjects;

namespace Actions
{
    public class PerkOfficers : CityUpgrade
    {
        public PerkOfficers(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            var perkManager = MayorPerkManager.Instance;
            perkManager.SetPerk(perkManager.BureaucraticPerk);
        }
    }
}
