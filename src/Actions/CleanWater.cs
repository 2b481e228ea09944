/*
 * City upgrade that answers the first quest score change of each turn, adding one water when that
 * change shows positive industry. _doneToday is cleared at each turn end and saved in the extra
 * field, so the once-per-turn limit survives a reload.
 */
using Classes;
using Interfaces;
using Managers;
using ScriptableObjects;
using SaveSystem.DataTypes;

namespace Actions
{
    public class CleanWater : CityUpgrade, IQuestScoreChangedEvent
    {
        private bool _doneToday;

        public CleanWater(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            ResourceManager.Instance.AddScoreChangedListener(this);
            RunManager.OnTurnEndPermanentEvents.AddListener(() => _doneToday = false);
        }

        public void OnQuestScoreChanged(QuestScores scores)
        {
            // Later score changes in the same turn are ignored.
            if(_doneToday) return;
            if (scores.industry > 0)
            {
                ResourceManager.Instance.AddResource(CityResources.Water);
            }

            // The flag is set even when industry is not positive, so the first score change of the
            // turn uses up the chance either way.
            _doneToday = true;
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            _doneToday = data.extra == 1;
            OnGainUpgrade();
        }

        public override EventData GetData()
        {
            return new EventData { id = Id, extra = _doneToday ? 1 : 0 };
        }
    }
}
