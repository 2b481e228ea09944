// Stand-in for Steamworks.NET: the handle structs, call-result structs and enums that src names.
using System;

namespace Steamworks
{
    public struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public static bool operator ==(CSteamID x, CSteamID y)
        {
            return x.m_SteamID == y.m_SteamID;
        }

        public static bool operator !=(CSteamID x, CSteamID y)
        {
            return !(x == y);
        }

        public bool Equals(CSteamID other)
        {
            return m_SteamID == other.m_SteamID;
        }

        public override bool Equals(object other)
        {
            return other is CSteamID id && Equals(id);
        }

        public override int GetHashCode()
        {
            return m_SteamID.GetHashCode();
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;

        public SteamLeaderboard_t(ulong value)
        {
            m_SteamLeaderboard = value;
        }
    }

    public struct SteamLeaderboardEntries_t
    {
        public ulong m_SteamLeaderboardEntries;

        public SteamLeaderboardEntries_t(ulong value)
        {
            m_SteamLeaderboardEntries = value;
        }
    }

    /// <summary>
    /// Lacks the m_hUGC field that Steamworks.NET's LeaderboardEntry_t has.
    /// </summary>
    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
        public int m_cDetails;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    public enum ELeaderboardSortMethod
    {
        k_ELeaderboardSortMethodNone = 0,
        k_ELeaderboardSortMethodAscending = 1,
        k_ELeaderboardSortMethodDescending = 2
    }

    public enum ELeaderboardDisplayType
    {
        k_ELeaderboardDisplayTypeNone = 0,
        k_ELeaderboardDisplayTypeNumeric = 1,
        k_ELeaderboardDisplayTypeTimeSeconds = 2,
        k_ELeaderboardDisplayTypeTimeMilliSeconds = 3
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodNone = 0,
        k_ELeaderboardUploadScoreMethodKeepBest = 1,
        k_ELeaderboardUploadScoreMethodForceUpdate = 2
    }

    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal = 0,
        k_ELeaderboardDataRequestGlobalAroundUser = 1,
        k_ELeaderboardDataRequestFriends = 2,
        k_ELeaderboardDataRequestUsers = 3
    }

    public enum EActivateGameOverlayToWebPageMode
    {
        k_EActivateGameOverlayToWebPageMode_Default = 0,
        k_EActivateGameOverlayToWebPageMode_Modal = 1
    }
}
