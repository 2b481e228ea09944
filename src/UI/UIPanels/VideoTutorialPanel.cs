/*
 * Shows one video tutorial: SetTutorial loads its clip, title and text. OnOpen locks the OK button
 * for buttonDelayTime seconds and clears the understand toggle. OnClose saves the toggle under the
 * tutorial's tutor key.
 */
using System.Collections;
using System.Collections.Generic;
using Enums;
using Managers;
using ScriptableObjects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace UI.UIPanels
{
    public class VideoTutorialPanel : UIPanel
    {
        [SerializeField] private VideoPlayer player;
        [SerializeField] private TMP_Text header;
        [SerializeField] private TMP_Text description;
        [SerializeField] private Button okButton;
        [SerializeField] private Toggle understandToggle;

        [SerializeField] private float buttonDelayTime = 2.5f;

        private VideoTutorialInfo _activeTutorial;

        public static VideoTutorialPanel Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public override void OnOpen()
        {
            StartCoroutine(ButtonDelay(buttonDelayTime));
            understandToggle.isOn = false;
        }

        public override void OnClose()
        {
            // Skipped until SetTutorial has run. The toggle replaces the stored value, so closing
            // with it off writes 0 even if 1 was saved before.
            if (_activeTutorial != null)
            {
                PlayerPrefs.SetInt("tutor" + _activeTutorial.id, understandToggle.isOn ? 1 : 0);
            }
        }

        /// <summary>
        /// Disables the button, waits the given seconds of scaled game time, then enables it again.
        /// With the default of 2.5, the button unlocks 2.5 seconds after opening.
        /// </summary>
        private IEnumerator ButtonDelay(float time)
        {
            okButton.interactable = false;
            yield return new WaitForSeconds(time);
            okButton.interactable = true;
        }

        public void SetTutorial(VideoTutorialInfo info)
        {
            _activeTutorial = info;
            player.clip = info.video;
            header.text = info.title.ToString();
            description.text = info.text.ToString();
        }
    }
}
