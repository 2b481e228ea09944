/*
 * Keeps one Steam leaderboard per active game mode and caches the downloaded entries by mode id.
 * It also offers upload, lookup and avatar helpers. Start launches a coroutine that, for each
 * mode, issues an asynchronous find, waits half a second, then requests the top entries. The
 * download only proceeds if the find callback has already stored a handle. Results arrive later
 * through Steam callbacks that fill the two dictionaries, so readers must cope with boards that
 * have not arrived yet.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ModeSystem;
using Steamworks;
using UnityEngine;

namespace Steamworks
{
    public class SteamLeaderboardManager : MonoBehaviour
    {
        public static SteamLeaderboardManager Instance { get; private set; }
        /// <summary>
        /// Only modes with leaderboardActive get a board.
        /// </summary>
        [SerializeField]
        private GameMode[] _gameModes;

        /// <summary>
        /// Set only if Steam was initialized during Awake; without it, reloads, uploads and
        /// downloads do nothing.
        /// </summary>
        private bool _isInitialized;
        public bool Initialized => _isInitialized;

        /// <summary>
        /// Each CallResult tracks one pending call at a time, so a new Set replaces any earlier
        /// call still waiting. The delay in ReloadBoards spaces the requests out.
        /// </summary>
        private CallResult<LeaderboardFindResult_t> _findLeaderboardResult;
        private CallResult<LeaderboardScoresDownloaded_t> _leaderboardScoresDownloadedResult;

        private Dictionary<int, SteamLeaderboard_t> _leaderboardHandles = new Dictionary<int, SteamLeaderboard_t>();
        /// <summary>
        /// Keyed by game mode id. Each successful download replaces that mode's whole list, and a
        /// failed one keeps the old list.
        /// </summary>
        private Dictionary<int, List<LeaderboardEntry_t>> _leaderboards = new Dictionary<int, List<LeaderboardEntry_t>>();

        /// <summary>
        /// Becomes true once the loop has issued its requests, even when Steam is off. That is not
        /// necessarily after the download callbacks have arrived.
        /// </summary>
        public bool BoardsDownloaded { get; private set; } = false;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }

            if (SteamManager.Initialized)
            {
                _isInitialized = true;

                // These objects are created only here and only when Steam is running, so other
                // code reaches them only behind the _isInitialized check.
                _findLeaderboardResult = new CallResult<LeaderboardFindResult_t>();
                _leaderboardScoresDownloadedResult = new CallResult<LeaderboardScoresDownloaded_t>();
            }

        }

        private void Start()
        {
            LoadLeaderboard();
        }

        /// <summary>
        /// Stops LoadLeaderboard from starting a second reload coroutine while one is running.
        /// </summary>
        private bool _reloading = false;

        private IEnumerator ReloadBoards()
        {
            if (_isInitialized)
            {
                _reloading = true;
                var boardIds = _gameModes.Where(m => m.leaderboardActive).Select(m => m.id);
                foreach (int modeId in boardIds)
                {
                    FindOrCreateLeaderboard(modeId);
                    // Gives the find callback time to store the handle; if it has not done so, the
                    // download below returns without doing anything.
                    yield return new WaitForSeconds(0.5f);
                    DownloadTopScores(modeId, 0, 100);
                }
                _reloading = false;
            }

            BoardsDownloaded = true;
        }

        private void FindOrCreateLeaderboard(int gameModeId)
        {
            // The board name is mode_ followed by the id, so mode 5 uses mode_5. New boards sort
            // descending with numeric display, so higher scores rank first.
            SteamAPICall_t findHandle =
                SteamUserStats.FindOrCreateLeaderboard($"mode_{gameModeId}", ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending,
                    ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);

            _findLeaderboardResult.Set(findHandle, (result, failure) =>
            {
                // A failed or not-found lookup stores nothing, so uploads and downloads for that
                // mode stay no-ops.
                if (!failure && result.m_bLeaderboardFound != 0)
                {
                    _leaderboardHandles[gameModeId] = result.m_hSteamLeaderboard;
                }
            });
        }

        public void UploadScore(int gameModeId, int score)
        {
            if (!_isInitialized || !_leaderboardHandles.ContainsKey(gameModeId))
            {
                return;
            }

            // KeepBest makes Steam keep the player's better score under the board's descending
            // sort, so a lower upload does not replace a higher one. No score details are sent.
            SteamUserStats.UploadLeaderboardScore(_leaderboardHandles[gameModeId], ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0);
        }

        /// <summary>
        /// The board must already be in _leaderboards, because the indexer throws otherwise.
        /// Returns 0 when the player is not among the downloaded entries, for example when ranked
        /// outside the fetched range.
        /// </summary>
        public int GetUserScore(int boardId)
        {
            var score = 0;
            List<LeaderboardEntry_t> leaderboard = _leaderboards[boardId];
            if (EntryExists(boardId))
            {
                LeaderboardEntry_t user = leaderboard.First(u => u.m_steamIDUser == SteamUser.GetSteamID());
                score = user.m_nScore;
            }

            return score;
        }

        /// <summary>
        /// Same precondition as GetUserScore; returns a default entry when the player is absent.
        /// </summary>
        public LeaderboardEntry_t GetUserEntry(int boardId)
        {
            List<LeaderboardEntry_t> leaderboard = _leaderboards[boardId];
            if (EntryExists(boardId))
            {
                return leaderboard.First(u => u.m_steamIDUser ==
                                                    SteamUser.GetSteamID());
            }

            return new LeaderboardEntry_t();
        }

        public bool EntryExists(int boardId)
        {
            return _leaderboards[boardId]
                .Any(u => u.m_steamIDUser == SteamUser.GetSteamID());
        }

        public void DownloadTopScores(int gameModeId, int rangeStart, int rangeEnd)
        {
            if (!_isInitialized || !_leaderboardHandles.ContainsKey(gameModeId))
            {
                return;
            }

            SteamAPICall_t downloadHandle =
                SteamUserStats.DownloadLeaderboardEntries(_leaderboardHandles[gameModeId],
                    ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, rangeStart, rangeEnd);

            _leaderboardScoresDownloadedResult.Set(downloadHandle, (result, failure) =>
            {
                if (failure)
                {
                    return;
                }

                List<LeaderboardEntry_t> leaderboardEntries = new List<LeaderboardEntry_t>();

                for (int i = 0; i < result.m_cEntryCount; i++)
                {
                    // Each entry is read with room for one detail integer, which is then
                    // discarded.
                    int[] pDetails = new int[1];

                    SteamUserStats.GetDownloadedLeaderboardEntry(result.m_hSteamLeaderboardEntries, i, out LeaderboardEntry_t entry, pDetails, 1);
                    leaderboardEntries.Add(entry);
                }

                _leaderboards[gameModeId] = leaderboardEntries;
            });
        }

        /// <summary>
        /// Returns a new empty list for modes that have not been downloaded, instead of throwing.
        /// </summary>
        public List<LeaderboardEntry_t> GetLeaderboard(int gameModeId)
        {
            return _leaderboards.ContainsKey(gameModeId)
                ? _leaderboards[gameModeId]
                : new List<LeaderboardEntry_t>();
        }

        public static Sprite GetAvatar(CSteamID steamID)
        {
            if (!SteamManager.Initialized)
            {
                return null;
            }
            int image = SteamFriends.GetLargeFriendAvatar(steamID);
            if (image == -1) return null;
            return GetSteamImageAsSprite(image);
        }

        /// <summary>
        /// Copies the Steam image into an RGBA32 texture at four bytes per pixel, so a 64 by 64
        /// image needs 16,384 bytes. Returns null if either the size query or the pixel query
        /// fails.
        /// </summary>
        private static Sprite GetSteamImageAsSprite(int iImage)
        {
            bool isValid = SteamUtils.GetImageSize(iImage, out uint width, out uint height);

            if (!isValid)
            {
                return null;
            }

            byte[] pixels = new byte[width * height * 4];
            Texture2D returnTexture;

            if (SteamUtils.GetImageRGBA(iImage, pixels, (int)(width * height * 4)))
            {
                // The final true makes the texture linear, so the pixel values are not treated as
                // sRGB.
                returnTexture = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);
                returnTexture.LoadRawTextureData(pixels);
                returnTexture.Apply();
            }
            else
            {
                return null;
            }

            Sprite returnSprite = Sprite.Create(returnTexture, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f));
            return returnSprite;
        }


        /// <summary>
        /// Public entry for refreshing the boards; ignored while a reload is already running.
        /// </summary>
        public void LoadLeaderboard()
        {
            if (_reloading)
            {
                return;
            }
            StartCoroutine(ReloadBoards());
        }
    }
}
