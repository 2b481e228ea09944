/*
 * Holds a leaderboard mode button and its text label for other scripts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIParticles
{
    public class ModeLeaderboardButton : MonoBehaviour
    {
        public Button Button;
        public TMP_Text TextObj;
    }
}
