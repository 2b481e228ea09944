/*
 * Holds the city's spendable state: per-turn money, city resources, quest scores, population and
 * officers. Each change goes through an Add or Spend method that updates the value and then calls
 * that category's listeners, and resource and score changes also re-check red alerts with
 * AlertManager. Money refills to MaxMoney at each turn start. MaxMoney is built from the rule's
 * default, the city level and any additions, and timed additions count down at each turn end. The
 * mode's rules can switch whole categories off, which makes their changes and listener
 * registration do nothing and their Have checks pass. State is saved as ResourceData, or built
 * from the rules and progression unlocks when there is no save.
 */
using System.Collections.Generic;
using System.Linq;
using Classes;
using Enums;
using Interfaces;
using ModeSystem.Rules;
using SaveSystem;
using SaveSystem.DataTypes;
using UnityEngine;

namespace Managers
{
    public class ResourceManager : MonoBehaviour, ILevelUpEvent, IHaveData<ResourceData>, IHaveRules<ResourceRules>
    {
        /// <summary>
        /// Set by SetRule together with _startResources and read only by OnDataNull, so SetRule has
        /// to run before a fresh start.
        /// </summary>
        private int _defaultOfficer;
        private CityResources _startResources;
        /// <summary>
        /// Sum of every max money change still in force, timed or permanent; this is saved, while
        /// MaxMoney itself is recomputed.
        /// </summary>
        private int _maxMoneyAddition;

        public static ResourceManager Instance { get; private set; }
        public CityResources Resources { get; private set; } = new(0, 0, 0, 0);
        public QuestScores Scores { get; private set; }
        public int Population { get; private set; }
        public int Money { get; private set; }
        public int Officer { get; private set; }
        private int _defaultMaxMoney = 2;
        public bool ResourceActive { get; private set; } = true;
        public bool PopulationActive { get; private set; } = true;
        public int MaxMoney { get; private set; }
        /// <summary>
        /// Unlike the other two flags, this starts false, so money stays off until a rule turns it
        /// on.
        /// </summary>
        public bool MoneyActive { get; private set; }
        /// <summary>
        /// One entry per point of timed max money, each holding the number of turn ends that point
        /// has left.
        /// </summary>
        public List<int> BonusMoneyCounter { get; private set; } = new();
        private readonly List<IMoneyChangedEvent> _moneyChangedEvents = new();
        private readonly List<IResourcesChangedEvent> _resourcesChangedEvents = new();
        private readonly List<IPopulationChangedEvent> _populationChangedEvents = new();
        private readonly List<IQuestScoreChangedEvent> _scoreChangedEvents = new();
        private readonly List<IOfficerChangedEvent> _officerChangedEvents = new();

        #region UnityMethods

        private void Awake()
        {
            if (Instance == null)
                Instance = this;
            else
                Destroy(this);
            Scores = new QuestScores(0, 0, 0, 0);
            // Money is refilled at every turn start and timed max money bonuses age at every turn
            // end, both through static events on RunManager.
            RunManager.OnTurnStartPermanentEvents.AddListener(ResetMoney);
            RunManager.OnTurnEndPermanentEvents.AddListener(CheckMaxMoneyBonus);
        }

        private void Start()
        {
            CityLevelManager.Instance.AddLevelUpEventListener(this);
            // MaxMoney depends on CityLevelManager's active level, so it is first computed here
            // rather than in Awake.
            UpdateMaxMoney();
        }

        private void OnDisable()
        {
            CityLevelManager.Instance.RemoveLevelUpEventListener(this);
        }

        #endregion

        #region EventFunctions

        public bool HaveMoneyChangedListener(IMoneyChangedEvent moneyChangedEvent)
        {
            return _moneyChangedEvents.Contains(moneyChangedEvent);
        }
        
        /// <summary>
        /// A registration made while the category is off is dropped, and turning the category on
        /// later does not recover it; the same holds for every Add and Remove below.
        /// </summary>
        public void AddMoneyChangedListener(IMoneyChangedEvent moneyChangedEvent)
        {
            if (!MoneyActive) return;
            _moneyChangedEvents.Add(moneyChangedEvent);
        }

        public void RemoveMoneyChangedListener(IMoneyChangedEvent moneyChangedEvent)
        {
            if (!MoneyActive) return;
            _moneyChangedEvents.Remove(moneyChangedEvent);
        }

        private void MoneyChangedEvents()
        {
            if (!MoneyActive) return;
            // This walks the live list, so a money listener must not add or remove money listeners
            // inside OnMoneyChanged, because List enumeration throws when the list changes.
            // Officer listeners are walked the same way.
            foreach (var m in _moneyChangedEvents) m.OnMoneyChanged();
        }

        public void AddResourceChangedListener(IResourcesChangedEvent resourcesChangedEvent)
        {
            if (!ResourceActive) return;
            _resourcesChangedEvents.Add(resourcesChangedEvent);
        }

        public void RemoveResourceChangedListener(IResourcesChangedEvent resourcesChangedEvent)
        {
            if (!ResourceActive) return;
            _resourcesChangedEvents.Remove(resourcesChangedEvent);
        }

        private void ResourceChangedEvents(CityResources resources)
        {
            if (!ResourceActive) return;
            // Listeners receive the change rather than the new totals, and the copy lets them
            // unsubscribe while being called.
            foreach (var r in new List<IResourcesChangedEvent>(_resourcesChangedEvents))
                r.OnResourcesChanged(resources);
            CheckResourcesForRedAlert();
        }

        public void AddScoreChangedListener(IQuestScoreChangedEvent scoreChangedEvent)
        {
            if (!ResourceActive) return;
            _scoreChangedEvents.Add(scoreChangedEvent);
        }

        public void RemoveScoreChangedListener(IQuestScoreChangedEvent scoreChangedEvent)
        {
            if (!ResourceActive) return;
            _scoreChangedEvents.Remove(scoreChangedEvent);
        }

        private void ScoreChangedEvents(QuestScores scores)
        {
            if (!ResourceActive) return;
            foreach (var s in new List<IQuestScoreChangedEvent>(_scoreChangedEvents))
                s.OnQuestScoreChanged(scores);
            CheckResourcesForRedAlert();
        }

        public void AddPopulationChangedListener(IPopulationChangedEvent populationChangedEvent)
        {
            if (!PopulationActive) return;
            _populationChangedEvents.Add(populationChangedEvent);
        }

        public void RemovePopulationChangedListener(IPopulationChangedEvent populationChangedEvent)
        {
            if (!PopulationActive) return;
            _populationChangedEvents.Remove(populationChangedEvent);
        }

        private void PopulationChangedEvents(int pop)
        {
            if (!PopulationActive) return;
            foreach (var p in new List<IPopulationChangedEvent>(_populationChangedEvents))
                p.OnPopulationChanged(pop);
        }

        public void AddOfficerChangedListener(IOfficerChangedEvent officerChangedEvent)
        {
            if (!ResourceActive) return;
            _officerChangedEvents.Add(officerChangedEvent);
        }

        public void RemoveOfficerChangedListener(IOfficerChangedEvent officerChangedEvent)
        {
            if (!ResourceActive) return;
            _officerChangedEvents.Remove(officerChangedEvent);
        }

        private void OfficerChangedEvents(int value)
        {
            if (!ResourceActive) return;
            foreach (var o in _officerChangedEvents)
                o.OnOfficerChanged(value);
        }

        #endregion

        #region CityResources

        private void ResetMoney()
        {
            // The refill replaces any leftover money, including anything added above MaxMoney
            // during the turn.
            Money = MaxMoney;
            MoneyChangedEvents();
        }

        public bool HaveMoney(int value)
        {
            if (!MoneyActive) return true;
            return Money >= value;
        }

        /// <summary>
        /// There is no upper bound here, so money can exceed MaxMoney until the next turn start.
        /// </summary>
        public void AddMoney(int value)
        {
            if (!MoneyActive) return;
            Money += value;
            MoneyChangedEvents();
        }

        public void SpendMoney(int value)
        {
            if (!MoneyActive) return;
            // The result is clamped between 0 and the current amount: with 3 money, spending 5
            // leaves 0 and spending -2 leaves 3.
            Money = Mathf.Clamp(Money - value, 0, Money);
            MoneyChangedEvents();
        }

        /// <summary>
        /// A timed bonus: day is how many turn ends it lasts. Days below 1 are ignored entirely,
        /// and the value is not added. Each point of the value counts down as its own entry.
        /// </summary>
        public void ChangeMaxMoneyBy(int value, int day)
        {
            if (!MoneyActive) return;
            if (day < 1) return;
            // A value of 0 or less adds no entries, so that change stays in _maxMoneyAddition and
            // is never counted back by CheckMaxMoneyBonus.
            for (var i = 0; i < value; i++) BonusMoneyCounter.Add(day);
            _maxMoneyAddition += value;
            UpdateMaxMoney();
        }
        
        /// <summary>
        /// A permanent change with no countdown; CheckMaxMoneyBonus calls it with -1 to take back
        /// an expired point.
        /// </summary>
        public void ChangeMaxMoneyBy(int value)
        {
            if (!MoneyActive) return;
            _maxMoneyAddition += value;
            UpdateMaxMoney();
        }

        private void UpdateMaxMoney()
        {
            // Level 1 adds nothing. With default 2, level 3 and additions of 1, this gives 2 + 3 -
            // 1 + 1 = 5. Money listeners are notified even though Money itself is unchanged.
            MaxMoney = _defaultMaxMoney + CityLevelManager.Instance.activeLevel - 1 + _maxMoneyAddition;
            MoneyChangedEvents();
        }
        
        private bool HaveResource(CityResources r)
        {
            if (!ResourceActive) return true;
            return Resources >= r;
        }

        public void AddResource(CityResources r)
        {
            if (!ResourceActive) return;
            Resources += r;
            ResourceChangedEvents(r);
        }

        public void SpendResource(CityResources r)
        {
            if (!ResourceActive) return;
            // Not clamped: resources may go negative, which is what raises the low-resource red
            // alerts. Listeners receive the amount negated.
            Resources -= r;
            ResourceChangedEvents(r * -1);
        }

        public void AddScore(QuestScores s)
        {
            if (!ResourceActive) return;
            Scores += s;
            ScoreChangedEvents(s);
        }

        public void SpendScore(QuestScores s)
        {
            if (!ResourceActive) return;
            // Scores may likewise drop below zero, which raises the matching quest red alert.
            Scores -= s;
            ScoreChangedEvents(s * -1);
        }

        public bool HavePopulation(int value)
        {
            if (!PopulationActive) return true;
            return Population >= value;
        }

        public void AddPopulation(int value)
        {
            if (!PopulationActive) return;
            Population += value;
            PopulationChangedEvents(value);
        }

        public void LosePopulation(int value)
        {
            if (!PopulationActive) return;
            // Listeners get -value even when the floor at zero absorbs part of it, so losing 5
            // from 3 leaves 0 but reports -5.
            Population -= value;
            if (Population < 0)
                Population = 0;
            PopulationChangedEvents(-value);
        }

        public void AddOfficer(int value)
        {
            if (!ResourceActive) return;
            Officer += value;
            OfficerChangedEvents(value);
        }

        public void SpendOfficer(int value)
        {
            if (!ResourceActive) return;
            // Officers are not floored at zero.
            Officer -= value;
            OfficerChangedEvents(-value);
        }

        #endregion

        #region ResourceRules

        private void CheckMaxMoneyBonus()
        {
            // i holds the entry count and shrinks with each removal. Because RemoveAt shifts later
            // entries down, j also steps back so the entry that moved into slot j is checked next.
            // With [1, 3], the first entry expires and lowers max money by one, and the 3 then
            // becomes 2.
            for (int i = BonusMoneyCounter.Count, j = 0; j < i; j++)
            {
                // Each entry counts the turns left of one point of a timed bonus. An entry at 1
                // expires this turn and takes back its point of max money.
                if (BonusMoneyCounter[j] < 2)
                {
                    ChangeMaxMoneyBy(-1);
                    BonusMoneyCounter.RemoveAt(j);
                    i--;
                    j--;
                    continue;
                }
                BonusMoneyCounter[j]--;
            }
        }
        #endregion

        #region RedAlerts

        private void CheckResourcesForRedAlert()
        {
            // Works in two passes, one per direction. The first lowers an existing alert whose
            // value is back at zero or above. The second raises an alert for a negative value only
            // when no alert of that type exists, so this method never adds a second alert of a
            // type already present. Zero never counts as low.
            var alertManager = AlertManager.Instance;
            var alerts = alertManager.RedAlerts;

            if (alerts.Any(r => r.Type == RedAlertType.LowWater) && Resources.water >= 0)
                alertManager.DecreaseRedAlert(RedAlertType.LowWater);
            if (alerts.Any(r => r.Type == RedAlertType.LowEle) && Resources.electricity >= 0)
                alertManager.DecreaseRedAlert(RedAlertType.LowEle);
            if (alerts.Any(r => r.Type == RedAlertType.LowEnv) && Resources.environment >= 0)
                alertManager.DecreaseRedAlert(RedAlertType.LowEnv);
            if (alerts.Any(r => r.Type == RedAlertType.LowSafety) && Resources.safety >= 0)
                alertManager.DecreaseRedAlert(RedAlertType.LowSafety);
            if (alerts.Any(r => r.Type == RedAlertType.Education) && Scores.education >= 0)
                alertManager.DecreaseRedAlert(RedAlertType.Education);
            if (alerts.Any(r => r.Type == RedAlertType.Industry) && Scores.industry >= 0)
                alertManager.DecreaseRedAlert(RedAlertType.Industry);
            if (alerts.Any(r => r.Type == RedAlertType.Tourism) && Scores.tourism >= 0)
                alertManager.DecreaseRedAlert(RedAlertType.Tourism);

            if (alerts.All(r => r.Type != RedAlertType.LowWater) && Resources.water < 0)
                alertManager.GainRedAlert(RedAlertType.LowWater, RedAlertReason.LowWater);
            if (alerts.All(r => r.Type != RedAlertType.LowEle) && Resources.electricity < 0)
                alertManager.GainRedAlert(RedAlertType.LowEle, RedAlertReason.LowEle);
            if (alerts.All(r => r.Type != RedAlertType.LowEnv) && Resources.environment < 0)
                alertManager.GainRedAlert(RedAlertType.LowEnv, RedAlertReason.LowEnvi);
            if (alerts.All(r => r.Type != RedAlertType.LowSafety) && Resources.safety < 0)
                alertManager.GainRedAlert(RedAlertType.LowSafety, RedAlertReason.LowSafe);
            if (alerts.All(r => r.Type != RedAlertType.Education) && Scores.education < 0)
                alertManager.GainRedAlert(RedAlertType.Education, RedAlertReason.LowEdu);
            if (alerts.All(r => r.Type != RedAlertType.Industry) && Scores.industry < 0)
                alertManager.GainRedAlert(RedAlertType.Industry, RedAlertReason.LowInd);
            if (alerts.All(r => r.Type != RedAlertType.Tourism) && Scores.tourism < 0)
                alertManager.GainRedAlert(RedAlertType.Tourism, RedAlertReason.LowTour);
        }
        #endregion

        #region LevelUp

        /// <summary>
        /// Only MaxMoney changes here; Money catches up at the next turn-start refill.
        /// </summary>
        public void OnLevelUp()
        {
            UpdateMaxMoney();
        }

        #endregion

        #region Rules

        /// <summary>
        /// Must run before OnDataNull, which reads the starting values stored here; it also
        /// replaces the default max money that UpdateMaxMoney builds on.
        /// </summary>
        public void SetRule(ResourceRules rule)
        {
            ResourceActive = rule.resourceActive;
            PopulationActive = rule.populationActive;
            _startResources = rule.startingResources;
            MoneyActive = rule.moneyActive;
            _defaultMaxMoney = rule.startingMaxMoney;
            _defaultOfficer = rule.startingOfficer;
        }

        #endregion

        #region Saving

        public void Load(ResourceData data)
        {
            Money = data.money;
            Resources = data.cityResources;
            Scores = data.questScores;
            Population = data.population;
            Officer = data.officer;
            _maxMoneyAddition = data.maxMoneyAddition;
            // Copied so that counting bonuses down does not alter the loaded data's list.
            BonusMoneyCounter = new List<int>(data.moneyBonusses);
            // MaxMoney is not stored in the save, so it is rebuilt from the restored addition and
            // the current city level.
            UpdateMaxMoney();
        }

        public void OnDataNull()
        {
            // A fresh start sets MaxMoney to the rule default without the level or additions, and
            // leaves Money untouched until the next turn-start refill.
            MaxMoney = _defaultMaxMoney;
            var resources = new CityResources(_startResources);
            // Called with no argument, this uses the stored meta Xp. Each unlocked
            // StartingResource then adds its resources, and each StartingOfficer adds its value,
            // on top of the rule's start values.
            var unlocks = ProgressionManager.Instance.GetUnlockedList();
            foreach (var u in unlocks.Where(m => m.type == UnlockType.StartingResource))
                resources += u.resources;
            Resources = new CityResources(resources);
            Scores = new QuestScores(0, 0, 0, 0);
            var officer = _defaultOfficer;
            foreach (var u in unlocks.Where(m=>m.type==UnlockType.StartingOfficer))
                officer += u.value;
            Officer = officer;
        }

        public ResourceData GetData()
        {
            // The counter list is copied so the saved object does not change as bonuses keep
            // counting down.
            return new ResourceData
            {
                cityResources = Resources,
                questScores = Scores,
                money = Money,
                population = Population,
                officer = Officer,
                maxMoneyAddition = _maxMoneyAddition,
                moneyBonusses = new List<int>(BonusMoneyCounter)
            };
        }

        #endregion
    }
}
