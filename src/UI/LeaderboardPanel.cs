/*
 * Shows a leaderboard table for one game mode at a time. Awake gives a button to each mode whose
 * leaderboardActive flag is set, up to 9 buttons, and hides the unused buttons. It also builds a
 * fixed pool of 100 row panels, each with its own separator, under _usersParent. A mode button
 * calls UpdateTable with that mode's id, and OnOpen calls it with id 0. UpdateTable fills rows
 * from SteamLeaderboardManager, hides the spare rows, fills the player's own row and resets the
 * scroll position. OnUpdate scrolls the rows from the extra navigation input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModeSystem;
using Steamworks;
using UI.UIParticles;
using UI.UIPanels;
using UnityEngine;

namespace UI
{
    public class LeaderboardPanel : UIPanel
    {
        /// <summary>
        /// Only modes with leaderboardActive get a button, and they take button slots in the order
        /// of this array.
        /// </summary>
        [SerializeField] private GameMode[] _gameModes;

        [SerializeField] private Transform       _usersParent;
        [SerializeField] private LeaderboardUserPanel _userPanel;
        [SerializeField] private LeaderboardUserPanel _activeUser;
        [SerializeField] private GameObject      _separator;
        [SerializeField] private GameObject      _activeUserPanel;

        [SerializeField] private ModeLeaderboardButton[] _buttons;

        private readonly List<LeaderboardUserPanel> _userPanels = new();
        private readonly List<GameObject>       _separators = new();
        /// <summary>
        /// Fixed pool size, so entries past the hundredth are never shown.
        /// </summary>
        private const    int                    UserPanelCount = 100;
        /// <summary>
        /// Awake indexes _buttons up to this count, so the serialized array needs at least this
        /// many buttons.
        /// </summary>
        private const    int                    ButtonCount = 9;

        private void Awake()
        {
            List<GameMode> modes =
                _gameModes.Where(m => m.leaderboardActive).ToList();
            
            int i = 0;
            // The counter i carries on into the next loop. With 4 active modes, buttons 0-3 are
            // filled and buttons 4-8 are hidden.
            for (; i < ButtonCount && i < modes.Count; i++)
            {
                GameMode mode = modes[i];
                
                ModeLeaderboardButton button = _buttons[i];
                button.gameObject.SetActive(true);
                button.TextObj.text = mode.title.ToString();
                
                // Removes any listener added from code earlier, so this update is the only runtime
                // handler on the button.
                button.Button.onClick.RemoveAllListeners();
                // The lambda captures the mode declared inside this iteration, so each button
                // passes its own id and not the last mode's id.
                button.Button.onClick.AddListener(() => { UpdateTable(mode.id); }); 
            }
            
            for (; i < ButtonCount; i++)
            {
                _buttons[i].gameObject.SetActive(false);
            }

            // Rows and separators are created in pairs, so index i addresses the matching item in
            // both lists.
            for (int j = 0; j < UserPanelCount; j++)
            {
                GameObject panel = Instantiate(_userPanel.gameObject, _usersParent);
                _userPanels.Add(panel.GetComponent<LeaderboardUserPanel>());
                _separators.Add(Instantiate(_separator, _usersParent));
            }
        }

        public override void OnUpdate()
        {
            float navInput = Managers.InputManager.AdditionalNavigation;
            if (navInput != 0)
            {
                // Speed is 1000 units per second times the input, scaled by deltaTime so it does
                // not depend on frame rate.
                _usersParent.transform.position += Vector3.up * (navInput * 1000f * Time.deltaTime);
            }
        }

        public void UpdateTable(int boardId)
        {
            List<LeaderboardEntry_t> entries = SteamLeaderboardManager.Instance.GetLeaderboard(boardId);
            
            int i = 0;
            for (; i < UserPanelCount; i++)
            {
                // With 37 entries, rows 0-36 are filled and the loop stops with i at 37, so the
                // next loop hides rows 37-99.
                if(i >= entries.Count)
                    break;
                
                LeaderboardUserPanel userPanel = _userPanels[i];
                userPanel.gameObject.SetActive(true);
                _separators[i].gameObject.SetActive(true);
                userPanel.Set(entries[i]);
            }
            
            for (; i < UserPanelCount; i++)
            {
                _userPanels[i].gameObject.SetActive(false);
                _separators[i].gameObject.SetActive(false);
            }

            // The player's row uses the live Steam entry first, then a stored positive score under
            // the key "submit" plus the board id, and is hidden when neither exists.
            if (SteamLeaderboardManager.Instance.EntryExists(boardId))
            {
                _activeUserPanel.SetActive(true);
                _activeUser.Set(
                    SteamLeaderboardManager.Instance.GetUserEntry(boardId));
            }
            else if (PlayerPrefs.GetInt("submit" + boardId) > 0)
            {
                _activeUserPanel.SetActive(true);
                _activeUser.Set(PlayerPrefs.GetInt("submit" + boardId));
            }
            else
            {
                _activeUserPanel.SetActive(false);
            }
            
            // Keeps x, sets z to 0 and sets y to minus half the parent's rect height, so every
            // refresh starts from the same scroll position.
            _usersParent.position = new Vector3(_usersParent.position.x,
                -_usersParent.GetComponent<RectTransform>().rect.height / 2, 0);
        }

        public override void OnOpen()
        {
            // Opening always shows board id 0, whichever mode was viewed last.
            UpdateTable(0);
        }

        public override void OnClose()
        {
        }
    }
}
