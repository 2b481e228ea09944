// Stand-in for Steamworks.NET: the local user's stats, achievements and leaderboards, kept in steam.txt, and call results.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using StandIn;
using UnityEngine;

namespace Steamworks
{
    // The state behind SteamUserStats, kept in <persistentDataPath>/steam.txt, one record a line:
    // "stat\tNAME\tVALUE", "ach\tNAME", "board\tNAME\tSORT", "score\tBOARD\tUSERID\tSCORE".
    public static class SteamStandIn
    {
        public static readonly CSteamID LocalUser = new CSteamID(76561197960265729UL);

        private class Board
        {
            public string Name;
            public ELeaderboardSortMethod Sort;
            public readonly Dictionary<ulong, int> Scores = new Dictionary<ulong, int>();
        }

        private static string _loadedPath;
        private static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
        private static readonly HashSet<string> Achievements = new HashSet<string>();
        private static readonly List<Board> Boards = new List<Board>();
        private static readonly Dictionary<ulong, LeaderboardEntry_t[]> Downloads = new Dictionary<ulong, LeaderboardEntry_t[]>();
        private static readonly Dictionary<ulong, object> CallResults = new Dictionary<ulong, object>();
        private static readonly List<(int Frame, Action Run)> Pending = new List<(int Frame, Action Run)>();
        private static ulong _lastHandle;
        private static SteamCallbackRunner _runner;

        // Drops everything in memory, so the next use reads steam.txt from the current persistentDataPath.
        public static void Reset()
        {
            _loadedPath = null;
            ClearData();
            CallResults.Clear();
            Pending.Clear();
        }

        private static void ClearData()
        {
            Stats.Clear();
            Achievements.Clear();
            Boards.Clear();
            Downloads.Clear();
        }

        public static string PersonaName
        {
            get
            {
                string name = System.Environment.GetEnvironmentVariable("STEAM_PERSONA_NAME");
                return string.IsNullOrEmpty(name) ? "Player" : name;
            }
        }

        private static string FilePath => Path.Combine(Application.persistentDataPath, "steam.txt");

        private static void Load()
        {
            string path = FilePath;
            if (_loadedPath == path)
            {
                return;
            }
            ClearData();
            _loadedPath = path;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] part = line.Split('\t');
                switch (part[0])
                {
                    case "stat" when part.Length == 3:
                        Stats[part[1]] = int.Parse(part[2], CultureInfo.InvariantCulture);
                        break;
                    case "ach" when part.Length == 2:
                        Achievements.Add(part[1]);
                        break;
                    case "board" when part.Length == 3:
                        FindBoard(part[1], (ELeaderboardSortMethod)int.Parse(part[2], CultureInfo.InvariantCulture));
                        break;
                    case "score" when part.Length == 4:
                        Board board = FindBoard(part[1], ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending);
                        board.Scores[ulong.Parse(part[2], CultureInfo.InvariantCulture)] = int.Parse(part[3], CultureInfo.InvariantCulture);
                        break;
                }
            }
        }

        private static void Save()
        {
            var lines = new List<string>();
            foreach (KeyValuePair<string, int> stat in Stats)
            {
                lines.Add("stat\t" + Clean(stat.Key) + "\t" + stat.Value.ToString(CultureInfo.InvariantCulture));
            }
            foreach (string ach in Achievements)
            {
                lines.Add("ach\t" + Clean(ach));
            }
            foreach (Board board in Boards)
            {
                lines.Add("board\t" + Clean(board.Name) + "\t" + (int)board.Sort);
                foreach (KeyValuePair<ulong, int> score in board.Scores)
                {
                    lines.Add("score\t" + Clean(board.Name) + "\t" + score.Key + "\t" + score.Value.ToString(CultureInfo.InvariantCulture));
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_loadedPath));
            File.WriteAllLines(_loadedPath, lines);
        }

        private static string Clean(string text)
        {
            return (text ?? "").Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ');
        }

        private static Board FindBoard(string name, ELeaderboardSortMethod sort)
        {
            Board board = Boards.Find(b => b.Name == name);
            if (board == null)
            {
                board = new Board { Name = name, Sort = sort };
                Boards.Add(board);
            }
            return board;
        }

        private static Board BoardOf(SteamLeaderboard_t handle)
        {
            Load();
            ulong index = handle.m_SteamLeaderboard;
            // Leaderboard handles here are the board's 1-based position in Boards, unlike Steam's
            // opaque handles. Handle 0 or any value past the count gives null.
            return index >= 1 && index <= (ulong)Boards.Count ? Boards[(int)index - 1] : null;
        }

        // A new call handle whose result (null: failure) is delivered by a CallResult set on it.
        private static SteamAPICall_t NewCall(object result)
        {
            var call = new SteamAPICall_t(++_lastHandle);
            CallResults[call.m_SteamAPICall] = result;
            return call;
        }

        internal static object TakeResult(SteamAPICall_t call)
        {
            CallResults.Remove(call.m_SteamAPICall, out object result);
            return result;
        }

        // Runs the action on the next frame, from the hidden runner.
        internal static void Later(Action action)
        {
            if (_runner == null)
            {
                GameObject go = new GameObject("[SteamCallbacks]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<SteamCallbackRunner>();
            }
            Pending.Add((Time.frameCount, action));
        }

        // An exception from a callback is reported like any game exception, and the other callbacks still run.
        internal static void Dispatch()
        {
            int frame = Time.frameCount;
            var due = Pending.FindAll(p => p.Frame != frame);
            Pending.RemoveAll(p => p.Frame != frame);
            foreach ((int Frame, Action Run) item in due)
            {
                try
                {
                    item.Run();
                }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                }
            }
        }

        internal static bool GetStat(string name, out int data)
        {
            Load();
            // An unknown stat reads as 0 and the call still returns true, whereas Steam returns
            // false for a stat that is not defined for the app.
            Stats.TryGetValue(name, out data);
            return true;
        }

        internal static bool SetStat(string name, int data)
        {
            Load();
            Stats[name] = data;
            return true;
        }

        internal static bool GetAchievement(string name, out bool achieved)
        {
            Load();
            achieved = Achievements.Contains(name);
            return true;
        }

        internal static bool SetAchievement(string name)
        {
            Load();
            // Any name is accepted and true is returned, whereas Steam returns false for an
            // achievement that is not defined for the app.
            Achievements.Add(name);
            return true;
        }

        internal static bool StoreStats()
        {
            Load();
            // Writes steam.txt at once and posts no UserStatsStored_t callback, unlike Steam,
            // which stores on its servers and reports the outcome by callback.
            Save();
            return true;
        }

        internal static bool ResetAllStats(bool achievementsToo)
        {
            Load();
            Stats.Clear();
            if (achievementsToo)
            {
                Achievements.Clear();
            }
            Save();
            return true;
        }

        internal static SteamAPICall_t FindOrCreateLeaderboard(string name, ELeaderboardSortMethod sort)
        {
            Load();
            FindBoard(name, sort);
            var result = new LeaderboardFindResult_t
            {
                m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)(Boards.FindIndex(b => b.Name == name) + 1)),
                m_bLeaderboardFound = 1
            };
            return NewCall(result);
        }

        internal static SteamAPICall_t UploadScore(SteamLeaderboard_t handle, ELeaderboardUploadScoreMethod method, int score)
        {
            Board board = BoardOf(handle);
            if (board != null)
            {
                ulong user = LocalUser.m_SteamID;
                bool keepOld = method == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest
                    && board.Scores.TryGetValue(user, out int old)
                    && (board.Sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? old <= score : old >= score);
                if (!keepOld)
                {
                    board.Scores[user] = score;
                }
                Save();
            }
            // The upload's call result is always null, so a CallResult set on this call is invoked
            // with a default value and bIOFailure true. Steam instead delivers an upload result.
            return NewCall(null);
        }

        // Ranks are 1-based in board order; Global keeps ranks rangeStart..rangeEnd, the other requests keep all.
        internal static SteamAPICall_t DownloadEntries(SteamLeaderboard_t handle, ELeaderboardDataRequest request, int rangeStart, int rangeEnd)
        {
            Board board = BoardOf(handle);
            if (board == null)
            {
                return NewCall(null);
            }
            var ranked = new List<KeyValuePair<ulong, int>>(board.Scores);
            bool ascending = board.Sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending;
            ranked.Sort((a, b) => ascending ? a.Value.CompareTo(b.Value) : b.Value.CompareTo(a.Value));
            var entries = new List<LeaderboardEntry_t>();
            for (int i = 0; i < ranked.Count; i++)
            {
                int rank = i + 1;
                if (request == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal && (rank < rangeStart || rank > rangeEnd))
                {
                    continue;
                }
                entries.Add(new LeaderboardEntry_t
                {
                    m_steamIDUser = new CSteamID(ranked[i].Key),
                    m_nGlobalRank = rank,
                    m_nScore = ranked[i].Value
                });
            }
            ulong entriesHandle = ++_lastHandle;
            Downloads[entriesHandle] = entries.ToArray();
            return NewCall(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = handle,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(entriesHandle),
                m_cEntryCount = entries.Count
            });
        }

        internal static bool GetDownloadedEntry(SteamLeaderboardEntries_t handle, int index, out LeaderboardEntry_t entry)
        {
            entry = default;
            if (!Downloads.TryGetValue(handle.m_SteamLeaderboardEntries, out LeaderboardEntry_t[] entries) || index < 0 || index >= entries.Length)
            {
                return false;
            }
            entry = entries[index];
            return true;
        }
    }

    // Hidden DontDestroyOnLoad object that delivers call results on the frame after they were set.
    public class SteamCallbackRunner : MonoBehaviour
    {
        private void Update()
        {
            SteamStandIn.Dispatch();
        }
    }
}
