/*
 * Keeps a Button non-interactable after it loads. It enables the button either after a set delay
 * or once the leaderboards report they are downloaded, depending on an inspector flag.
 */
using System.Collections;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIParticles
{
    [RequireComponent(typeof(Button))]
    public class DelayedButtonActivator : MonoBehaviour
    {
        [SerializeField] private bool _waitLeaderboardDownload;

        [SerializeField]
        private float _time = 1;

        private Button _button;

        private void Awake()
        {
            _button = GetComponent<Button>();
            // Disabled in Awake so the button cannot be pressed before Start's wait finishes.
            _button.interactable = false;
        }

        private IEnumerator Start()
        {
            if (_waitLeaderboardDownload)
            {
                // Polls every frame and keeps the button disabled until BoardsDownloaded becomes
                // true; there is no timeout.
                yield return new WaitWhile(() => !SteamLeaderboardManager.Instance.BoardsDownloaded);
            }
            else
                yield return new WaitForSeconds(_time);

            _button.interactable = true;
        }
    }
}
