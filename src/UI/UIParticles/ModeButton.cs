/*
 * A Button that binds itself to a game mode. Customizable modes route the click to the custom-mode
 * handler, and all other modes start that mode.
 */
using ModeSystem;
using TMPro;
using UI.UIPanels;
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIParticles
{
    public class ModeButton : Button
    {
        public GameMode gameMode;

        private TMP_Text _text;

        /// <summary>
        /// Caches the first TMP_Text in the children for UpdateText.
        /// </summary>
        protected override void Awake()
        {
            _text = GetComponentInChildren<TMP_Text>();
        }

        /// <summary>
        /// Each call adds a listener and does not clear earlier ones. The non-custom lambda reads
        /// the gameMode field when the click happens, not a copy taken here.
        /// </summary>
        public void SetMode(GameMode mode)
        {
            gameMode = mode;
            if (mode.customizable)
                onClick.AddListener(() => { StartGamePanel.Instance.CustomModeButton(); });
            else
                onClick.AddListener(() => { StartGamePanel.Instance.ButtonClick(gameMode); });
        }

        /// <summary>
        /// Requires SetMode to have run first, since it reads gameMode.
        /// </summary>
        public void UpdateText()
        {
            _text.text = gameMode.title.ToString();
        }
    }
}
