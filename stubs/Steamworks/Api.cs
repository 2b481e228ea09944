// Stand-in for Steamworks.NET: SteamUserStats, SteamFriends, SteamUser, SteamUtils and CallResult, plus the SteamManager script.
using System;
using Steamworks;
using UnityEngine;

// The SteamManager script that ships with Steamworks.NET; here Steam is always "running".
public class SteamManager : MonoBehaviour
{
    public static bool Initialized => true;
}

namespace Steamworks
{
    // Delivers the result of one call, on the frame after Set; a new Set replaces the pending call.
    public sealed class CallResult<CallResultType> where CallResultType : struct
    {
        public delegate void APIDispatchDelegate(CallResultType param, bool bIOFailure);

        private APIDispatchDelegate _func;
        private int _generation;

        public CallResult(APIDispatchDelegate func = null)
        {
            _func = func;
        }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                _func = func;
            }
            int generation = ++_generation;
            object result = SteamStandIn.TakeResult(hAPICall);
            SteamStandIn.Later(() =>
            {
                if (generation != _generation)
                {
                    return;
                }
                _generation++;
                if (result is CallResultType value)
                {
                    _func?.Invoke(value, false);
                }
                else
                {
                    _func?.Invoke(default, true);
                }
            });
        }

        public bool IsActive()
        {
            return _generation % 2 == 1;
        }

        public void Cancel()
        {
            _generation++;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return SteamStandIn.LocalUser;
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return SteamStandIn.PersonaName;
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return steamIDFriend == SteamStandIn.LocalUser ? SteamStandIn.PersonaName : "[unknown]";
        }

        // Image handle 1 is the local user's (blank) avatar; 0 means "no avatar".
        public static int GetLargeFriendAvatar(CSteamID steamIDFriend)
        {
            // Never returns -1, which Steam gives while an avatar image is still loading, so
            // callers always get either handle 1 or 0 here.
            return steamIDFriend == SteamStandIn.LocalUser ? 1 : 0;
        }

        public static void ActivateGameOverlayToWebPage(string pchURL,
            EActivateGameOverlayToWebPageMode eMode = EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default)
        {
            // Only writes a log line to standard output and ignores eMode, whereas Steam opens the
            // overlay on the given page.
            Console.Out.WriteLine("log: overlay " + pchURL);
        }
    }

    public static class SteamUtils
    {
        private const uint AvatarSize = 4;

        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            bool valid = iImage == 1;
            pnWidth = valid ? AvatarSize : 0;
            pnHeight = valid ? AvatarSize : 0;
            return valid;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            int size = (int)(AvatarSize * AvatarSize * 4);
            if (iImage != 1 || pubDest == null || nDestBufferSize < size || pubDest.Length < size)
            {
                return false;
            }
            // The buffer is filled with zeros, so the avatar is fully transparent, whereas Steam
            // copies the real avatar pixels.
            Array.Clear(pubDest, 0, size);
            return true;
        }
    }

    public static class SteamUserStats
    {
        public static bool GetStat(string pchName, out int pData)
        {
            return SteamStandIn.GetStat(pchName, out pData);
        }

        public static bool SetStat(string pchName, int nData)
        {
            return SteamStandIn.SetStat(pchName, nData);
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            return SteamStandIn.GetAchievement(pchName, out pbAchieved);
        }

        public static bool SetAchievement(string pchName)
        {
            return SteamStandIn.SetAchievement(pchName);
        }

        public static bool StoreStats()
        {
            return SteamStandIn.StoreStats();
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            return SteamStandIn.ResetAllStats(bAchievementsToo);
        }

        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod,
            ELeaderboardDisplayType eLeaderboardDisplayType)
        {
            // The display type is ignored.
            return SteamStandIn.FindOrCreateLeaderboard(pchLeaderboardName, eLeaderboardSortMethod);
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod,
            int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            // The score details array and its count are ignored, so no details are kept.
            return SteamStandIn.UploadScore(hSteamLeaderboard, eLeaderboardUploadScoreMethod, nScore);
        }

        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest,
            int nRangeStart, int nRangeEnd)
        {
            return SteamStandIn.DownloadEntries(hSteamLeaderboard, eLeaderboardDataRequest, nRangeStart, nRangeEnd);
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry,
            int[] pDetails, int cDetailsMax)
        {
            // pDetails is never written, and each entry's m_cDetails stays 0.
            return SteamStandIn.GetDownloadedEntry(hSteamLeaderboardEntries, index, out pLeaderboardEntry);
        }
    }
}
