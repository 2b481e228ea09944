/*
 * Fills one leaderboard row with rank, name, score and avatar, either from a Steam leaderboard
 * entry or for the local user with a bare score.
 */
using Classes;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIParticles
{
    public class LeaderboardUserPanel : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _rank;
        [SerializeField]
        private TMP_Text _name;
        [SerializeField]
        private TMP_Text _score;
        [SerializeField]
        private Image _background;
        [SerializeField]
        private Image _profilePic;

        public void Set(LeaderboardEntry_t entry)
        {
            // Prefixes the global rank with "#", so rank 12 shows "#12".
            _rank.text = ("#" + entry.m_nGlobalRank);
            _name.text = SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);
            _score.text = (entry.m_nScore.ToString());
            _profilePic.sprite = SteamLeaderboardManager.GetAvatar(entry.m_steamIDUser);
        }
        
        /// <summary>
        /// Shows the local user's own score without a rank, which is why the rank field shows "-".
        /// </summary>
        public void Set(int score)
        {
            _rank.text = "-";
            _name.text = SteamFriends.GetFriendPersonaName(SteamUser.GetSteamID());
            _score.text = (score.ToString());
            _profilePic.sprite = SteamLeaderboardManager.GetAvatar(SteamUser.GetSteamID());
        }
    }
}
