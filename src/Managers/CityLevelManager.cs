/*
 * Turns population into a city level by counting how many of the mode's population thresholds are
 * met, and only ever raises the level. It reacts to ResourceManager population changes and, on
 * each rise, notifies its level-up listeners. It registers itself as one of them, so each rise may
 * draw a card and opens the upgrade pick screen. Rules supply the thresholds and the on/off
 * switch, and saves keep only the level reached.
 */
using System.Collections.Generic;
using Classes;
using UnityEngine;
using Interfaces;
using ModeSystem.Rules;
using SaveSystem.DataTypes;


namespace Managers
{
    public class CityLevelManager : MonoBehaviour , IPopulationChangedEvent, ILevelUpEvent, IHaveData<LevelData>, IHaveRules<LevelRules>
    {
        public static CityLevelManager Instance { get; private set; }
        public bool LevelActive { get; private set; } = true;
        private readonly List<ILevelUpEvent> _levelUpEvents = new();
        public int activeLevel = 1;
        public List<int> Levels { get; private set; } = new(); 

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }

            // Works in Awake because LevelActive starts true before any rule arrives.
            AddLevelUpEventListener(this);
        }
        
        private void Start()
        {
            ResourceManager.Instance.AddPopulationChangedListener(this);
        }
        private void OnDisable()
        {
            ResourceManager.Instance.RemovePopulationChangedListener(this);
        }
        
        
        public void AddLevelUpEventListener(ILevelUpEvent levelUpEvent)
        {
            if (!LevelActive) return;

            _levelUpEvents.Add(levelUpEvent);
        }


        public void RemoveLevelUpEventListener(ILevelUpEvent levelUpEvent)
        {
            if (!LevelActive) return;


            _levelUpEvents.Remove(levelUpEvent);
        }

        private void LevelUpEvents()
        {
            if (!LevelActive) return;


            foreach (var levelUpEvent in new List<ILevelUpEvent>(_levelUpEvents))
            {
                levelUpEvent.OnLevelUp();
            }
        }
        
        private void UpdateLevel()
        {
            if (!LevelActive) return;


            var pop = ResourceManager.Instance.Population;

            var level = 0;
            
            // Counts the leading thresholds met and stops at the first unmet one, so the list must
            // ascend; with thresholds 0, 20, 40, 80 and a population of 45, the level is 3.
            foreach (var threshold in Levels)
            {
                if (pop >= threshold)
                {
                    level++;
                }
                else
                {
                    break;
                }
            }

            // A level at or below the current one changes nothing, so the level never drops, and a
            // jump of several levels fires a single event.
            if (level <= activeLevel) return;
            
            activeLevel = level;
            
            LevelUpEvents();
        }

        public void OnPopulationChanged(int pop)
        {
            if (!LevelActive) return;
            
            UpdateLevel();
        }

        public void OnLevelUp()
        {
            if (!LevelActive) return;

            
            // The integer Random.Range excludes its upper bound, so it returns 0 or 1 and a card
            // is drawn half the time.
            if (Random.Range(0, 2) == 0)
            {
                CardSystem.DeckManager.Instance.DrawCard(1, true, true);
            }
            
            UpgradeManager.Instance.UpgradePickScreen(false);
        }

        public void Load(LevelData data)
        {
            activeLevel = data.level;
            
            // Recomputing after the restore reads Levels, so SetRule should run before Load; a
            // population already past further thresholds raises the level at once.
            UpdateLevel();
        }

        public void OnDataNull()
        {
        }

        public LevelData GetData()
        {
            return new LevelData()
            {
                level = activeLevel
            };
        }

        public void SetRule(LevelRules rule)
        {
            LevelActive = rule.levelsActive;
            Levels = rule.levels;
        }
    }
}
