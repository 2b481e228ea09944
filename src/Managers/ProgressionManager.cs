/*
 * Tracks the player's lasting experience and maps it onto an ordered list of meta unlocks whose xp
 * fields act as cumulative thresholds. One instance survives scene loads. The queries for level,
 * next unlock, unlocked set and progress all walk that list, using the stored Xp whenever they are
 * given a negative xp. AddXp raises the total and then calls each registered IXpGainEvent, and the
 * total is saved and restored through MetaData.
 */
using System.Collections.Generic;
using System.Linq;
using Classes;
using Interfaces;
using SaveSystem;
using SaveSystem.DataTypes;
using ScriptableObjects;
using UnityEngine;

namespace Managers
{
    public class ProgressionManager : MonoBehaviour, IHaveData<MetaData>
    {
        private readonly List<IXpGainEvent> _xpGainEvents = new();
        [SerializeField] private MetaUnlockList metaUnlockList;
        public static ProgressionManager Instance { get; private set; }
        public int Xp { get; private set; }

        public void AddXpGainEvent(IXpGainEvent xpGainEvent)
        {
            _xpGainEvents.Add(xpGainEvent);
        }

        public void RemoveXpGainEvent(IXpGainEvent xpGainEvent)
        {
            _xpGainEvents.Remove(xpGainEvent);
        }

        public void ResetXpGainEvents()
        {
            _xpGainEvents.Clear();
        }

        private void XpGainEvents()
        {
            // A copy is iterated so a listener can add or remove listeners from inside OnXpGain.
            foreach (var xpGainEvent in new List<IXpGainEvent>(_xpGainEvents)) xpGainEvent.OnXpGain();
        }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Instance.ResetXpGainEvents();
                Destroy(gameObject);
            }

            // Unlocks are numbered 1, 2, 3... in list order, so MaxLevel equals the list length.
            var level = 1;
            foreach (var u in metaUnlockList.list)
            {
                u.Level = level;
                level++;
            }
        }

        /// <summary>
        /// Counts the thresholds reached: subtracting each step between consecutive thresholds
        /// amounts to comparing xp with each threshold in turn. With thresholds 10 and 25 and xp
        /// 16, xp becomes 6 then -9, so the result is 1; at 25 or more it is 2.
        /// </summary>
        public int GetLevel(int xp)
        {
            if (xp < 0) xp = Xp;
            var reduce = 0;
            var level = 0;
            foreach (var u in metaUnlockList.list)
            {
                xp -= u.xp - reduce;
                reduce = u.xp;
                if (xp < 0)
                    return level;
                level++;
            }

            return level;
        }

        public MetaUnlock GetProgressionUnlock(int xp)
        {
            // Returns the next unlock to reach; once every threshold is passed, the level equals
            // the count and the clamp yields the last unlock.
            return metaUnlockList.list[Mathf.Clamp(GetLevel(xp), 0, metaUnlockList.list.Count - 1)];
        }

        public List<MetaUnlock> GetUnlockedList(int xp = -1)
        {
            if (xp < 0) xp = Xp;
            return metaUnlockList.list.Where(u => u.xp <= xp).ToList();
        }

        public float GetProgressionPercent(int xp)
        {
            var last = GetLevel(xp) < 1 ? 0 : metaUnlockList.list[Mathf.Clamp(GetLevel(xp) - 1, 0, metaUnlockList.list.Count)].xp;

            var next = GetProgressionUnlock(xp);

            // Fraction of the way from the last threshold to the next. With thresholds 10 and 25
            // and xp 16, this gives (16-10)/(25-10) = 0.4. From the final threshold on, the bar is
            // full.
            return next.xp == last ? 1f : (xp - last) * 1f / (next.xp - last);
        }

        public int MaxLevel()
        {
            var list = metaUnlockList.list;
            return list[^1].Level;
        }

        public void Load(MetaData data)
        {
            Xp = data.xp;
        }

        public void OnDataNull()
        {
        }

        public MetaData GetData()
        {
            return new MetaData
            {
                xp = Xp
            };
        }

        public void AddXp(int value)
        {
            Xp += value;
            XpGainEvents();
        }
    }
}
