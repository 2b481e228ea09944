/*
 * Wraps Steam user stats for achievements. It is a persistent singleton whose instance methods
 * each unlock one fixed achievement, plus static helpers that take any achievement or stat id.
 * Apart from ClearAchievements, each method returns quietly when SteamManager reports that Steam
 * is not initialized. Writes are followed by StoreStats so the change is sent to Steam rather than
 * only held locally. AchievementsController reaches the unlock methods through Instance.
 */
using Managers;
using Steamworks;
using UnityEngine;
using UnityEngine.Serialization;

namespace Steamworks.NET
{
    public class SteamAchievementManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first object to wake and null until then, so code running earlier cannot rely
        /// on it.
        /// </summary>
        public static SteamAchievementManager Instance;

        /// <summary>
        /// Keeps the first instance across scene loads and destroys any later copy. The parent is
        /// cleared first because DontDestroyOnLoad only works on root objects.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                transform.SetParent(null);
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Passing true resets achievements as well as stats. Unlike the other methods, this one
        /// does not check SteamManager.Initialized first.
        /// </summary>
        public void ClearAchievements()
        {
            SteamUserStats.ResetAllStats(true);
        }

        /// <summary>
        /// Shared pattern of the unlock methods below: skip when Steam is not running, mark the
        /// achievement, then call StoreStats to send it.
        /// </summary>
        public void PressButtonAchievement()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach1");
            SteamUserStats.StoreStats();
        }

        public void Reach200Pop()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach2");
            SteamUserStats.StoreStats();
        }

        public void Reach500Pop()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach3");
            SteamUserStats.StoreStats();
        }

        public void Reach1000Pop()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach4");
            SteamUserStats.StoreStats();
        }
        
        public void Reach2500Pop()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach12");
            SteamUserStats.StoreStats();
        }

        public void Reach250PopInExpanding()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach19");
            SteamUserStats.StoreStats();
        }
        
        public void Reach300PopInTowntanic()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach20");
            SteamUserStats.StoreStats();
        }

        public void FillBoard()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach5");
            SteamUserStats.StoreStats();
        }

        public void Reach15Level()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach6");
            SteamUserStats.StoreStats();
        }
        public void Reach60Level()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach13");
            SteamUserStats.StoreStats();
        }

        public void FullBonus()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach8");
            SteamUserStats.StoreStats();
        }

        public void Upgrade10()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach9");
            SteamUserStats.StoreStats();
        }

        public void April23()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach10");
            SteamUserStats.StoreStats();
        }

        public void Rocket()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach16");
            SteamUserStats.StoreStats();
        }

        public void Drill()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach17");
            SteamUserStats.StoreStats();
        }

        public void GrandOpening()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach21");
            SteamUserStats.StoreStats();
        }

        public void DemocraticTown()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach18");
            SteamUserStats.StoreStats();
        }
        public void FeedbackButton()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach15");
            SteamUserStats.StoreStats();
        }
        public void KPop()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach14");
            SteamUserStats.StoreStats();
        }
        public void Reources10()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetAchievement("ach11");
            SteamUserStats.StoreStats();
        }

        /// <summary>
        /// Static variant that takes any achievement id. It logs only when Steam is running,
        /// because the log line comes after the guard.
        /// </summary>
        public static void SetAchievement(string achievementId)
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            Debug.Log("Set Achievement Call: " + achievementId);

            SteamUserStats.SetAchievement(achievementId);
            SteamUserStats.StoreStats();
        }

        /// <summary>
        /// Logs before the guard, so the message appears even when Steam is not initialized and
        /// nothing is written.
        /// </summary>
        public static void SetStat(string statId, int value)
        {
            Debug.Log("Set Stat: " + statId + " = " + value);
            if (!SteamManager.Initialized)
            {
                return;
            }

            SteamUserStats.SetStat(statId, value);
            SteamUserStats.StoreStats();
        }

        /// <summary>
        /// Returns 0 when Steam is not initialized, so callers cannot tell an unavailable stat from
        /// a stored zero.
        /// </summary>
        public static int GetStat(string statId)
        {
            if (!SteamManager.Initialized)
            {
                return 0;
            }

            int data = 0;
            
            SteamUserStats.GetStat(statId, out data);

            return data;
        }

        /// <summary>
        /// Reads the integer stat named statname, adds one and stores the result. It then marks the
        /// achievement once the new value passes five: a stored 5 becomes 6 and sets it, while a
        /// stored 4 becomes 5 and does not.
        /// </summary>
        public void StatBasedAchievementTest()
        {
            // 1 - Gather information (stats)
            int stat = 0;

            if (!SteamManager.Initialized)
            {
                return;
            }
                
            SteamUserStats.GetStat("statname", out stat);

            stat++; // increase

            // 2 - Aggregate stats
            SteamUserStats.SetStat("statname", stat);
            SteamUserStats.StoreStats();

            // 3 - Conditional argument
            Debug.Log(stat);
            // Checked after the increment, so starting from zero it takes six calls to reach the
            // achievement.
            if (stat > 5)
            {
                SteamUserStats.SetAchievement("ach2");
            }
        }
    }
}
