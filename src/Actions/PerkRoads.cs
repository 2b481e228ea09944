/*
 * On gain, sets the mayor's perk to the perk manager's RoadPerk, with no listeners and no stored
 * state.
 */
using PerkSystem;
using ScriptableObjects;

namespace Actions
{
    public class PerkRoads : CityUpgrade
    {
        public PerkRoads(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            var perkManager = MayorPerkManager.Instance;
            perkManager.SetPerk(perkManager.RoadPerk);
        }
    }
}
