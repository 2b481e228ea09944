/*
 * Shows the end-of-run screen: a score breakdown, the game-over reasons, an optional leaderboard
 * score submission, and an experience bar that counts up from the old XP to the current XP and
 * reveals new unlocks along the way. SetScores must be called before the panel opens, since OnOpen
 * starts ProgressLoadHandle, which raises _oldXp by one per step until it reaches
 * ProgressionManager's Xp. Each step refreshes the bar through UpdateProgressInfos, which runs
 * CheckForUnlocks once for each level crossed. SwitchActive toggles the embedded leaderboard
 * panel, which gets OnUpdate and back-key handling while it is shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Classes;
using DG.Tweening;
using Managers;
using Steamworks;
using TMPro;
using UI.UIParticles;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.UIPanels {
    public class GameOverPanel : UIPanel {
        [SerializeField]
        private CardUnlockInfo cardUnlockInfo;

        [SerializeField]
        private IconUnlockInfo iconUnlockInfo;

        [SerializeField]
        private GameObject popupParent;

        [SerializeField]
        private AudioClip unlockSound;

        [SerializeField]
        private Slider progressBar;

        [SerializeField]
        private GameObject reasonPanel;

        [SerializeField]
        private GameObject unlocksPanel;

        [SerializeField]
        private GameObject scoreSubmitPanel;

        [SerializeField]
        private GameObject submitButton;

        [SerializeField]
        private Transform unlocksParent;

        [SerializeField]
        private ScriptableObjects.TitleAndText gameOverReason;

        [SerializeField]
        private ScriptableObjects.TitleAndText header;

        [SerializeField]
        private ScriptableObjects.TitleAndText bonus;

        [SerializeField]
        private ScriptableObjects.TitleAndText totalScore;

        [SerializeField]
        private ScriptableObjects.TitleAndText unlock;

        [SerializeField]
        private ScriptableObjects.TitleAndText vote;
        
        [SerializeField]
        private ScriptableObjects.TitleAndText mapFull;

        [SerializeField]
        private TMP_Text headerText;

        [SerializeField]
        private TMP_Text scoreText;

        [SerializeField]
        private TMP_Text nextLevel;

        [SerializeField]
        private TMP_Text unlocksHeader;

        [SerializeField]
        private TMP_Text reasonsHeader;

        [SerializeField]
        private TMP_Text reasonsText;

        [SerializeField]
        private TMP_Text submitHighScore;

        /// <summary>
        /// _oldXp is the value the bar shows, and it climbs during the animation; _startOldXp keeps
        /// where it began, so unlocks held before the run are not shown again.
        /// </summary>
        private int _oldXp;
        private int _startOldXp;

        /// <summary>
        /// Higher values make a large XP gap animate faster; see the delay formula in
        /// ProgressLoadHandle.
        /// </summary>
        [SerializeField]
        private float logarithmicIntensity = 100f;
        /// <summary>
        /// Unlocks already shown on this panel, so repeated checks at max level add no duplicate
        /// popups.
        /// </summary>
        private readonly List<MetaUnlock> addedList = new();

        private Coroutine _progressRoutine;
        /// <summary>
        /// Starts true, so no unlock check runs until the bar has passed the halfway point of a
        /// level or reached max level.
        /// </summary>
        private bool _checked = true;

        [SerializeField]
        private LeaderboardPanel _leaderboardPanel;

        private int _activeScore;

        public static GameOverPanel Instance { get; private set; }

        private void Awake() {
            if (Instance == null) {
                Instance = this;
            }
        }

        public override void OnOpen() {
            _progressRoutine = StartCoroutine(ProgressLoadHandle());
        }

        public override void OnClose() {
            StopCoroutine(_progressRoutine);
        }

        public override void OnUpdate() {
            if (_leaderboardPanel.panel.activeSelf) {
                _leaderboardPanel.OnUpdate();
            }
        }

        public void SwitchActive() {
            if (!_leaderboardPanel.panel.gameObject.activeSelf) {
                _leaderboardPanel.UpdateTable(0);
                _leaderboardPanel.panel.SetActive(true);
                EventSystem.current.SetSelectedGameObject(_leaderboardPanel.firstSelectedObject);
                popupParent.SetActive(false);
            } else {
                _leaderboardPanel.panel.SetActive(false);
                EventSystem.current.SetSelectedGameObject(firstSelectedObject);
                popupParent.SetActive(true);
            }
        }

        public override void OnBackKey() {
            if (_leaderboardPanel.panel.activeSelf) {
                SwitchActive();
            } else {
                base.OnBackKey();
            }
        }

        public void SetScores(int vote, int pop, int res, int filled, int oldXp, bool gameOver) {
            string lineBreak = "\n    ";
            int result = vote + pop + res + filled;
            this._activeScore = result;
            this._oldXp = oldXp;
            this._startOldXp = oldXp;
            if (gameOver) {
                string reasons = AlertManager.Instance.RedAlertReasons;
                reasonsHeader.text = gameOverReason.title.ToString();
                reasonsText.text = reasons;
                reasonPanel.SetActive(true);
            }
            // PlayerPrefs.GetInt returns 0 for a missing key, so a first positive score in a mode
            // is offered; after that, only a result above the last submitted one is.
            if (SteamManager.Initialized && RunManager.gameMode.leaderboardActive && PlayerPrefs.GetInt("submit" + RunManager.gameMode.id) < result) {
                submitHighScore.text = result.ToString();
                scoreSubmitPanel.gameObject.SetActive(true);
            }
            headerText.text = header.text.ToString();
            string txt = totalScore.text + ": " + (vote + pop + res + filled);
            txt += lineBreak + this.vote.text + ": " + vote + lineBreak + "#Population" + this.bonus.text + ": " + pop + lineBreak + "#Water#Environment#Safety#Electricity" + this.bonus.text + ": " + res;
            // A zero map-full bonus is left out of the breakdown.
            txt += filled == 0 ? "" : lineBreak + this.mapFull.text + ": " + filled;
            scoreText.text = StringMethods.HandleIcons(txt);
        }

        private IEnumerator ProgressLoadHandle() {
            ProgressionManager pr = ProgressionManager.Instance;
            pr.GetProgressionPercent(_oldXp);
            int expToReach = pr.Xp;
            int diff = expToReach - _oldXp;
            _oldXp++;
            // Steps are slow near the target and fast far from it: a gap of 0 gives 1 + 30 / 1 =
            // 31 ms, and a gap of 900 with intensity 100 gives 1 + 30 / 10 = 4 ms. A yield resumes
            // no earlier than the next frame, so each step takes at least one frame.
            float delay =  1f + 30f / ((diff / logarithmicIntensity) + 1f);
            UpdateProgressInfos();
            yield return new WaitForSeconds(delay / 1000f);
            if (_oldXp < expToReach) {
                // Each step starts the next one as a new coroutine and stores its handle, so
                // OnClose stops whichever step is pending.
                _progressRoutine = StartCoroutine(ProgressLoadHandle());
            }
        }

        public void SubmitScore() {
            int id = RunManager.gameMode.id;
            SteamLeaderboardManager.Instance.UploadScore(id, _activeScore);
            SteamLeaderboardManager.Instance.LoadLeaderboard();
            // Stored so that later runs in this mode offer submission only for a higher score.
            PlayerPrefs.SetInt("submit" + id, _activeScore);
            submitButton.gameObject.SetActive(false);
            EventSystem.current.SetSelectedGameObject(firstSelectedObject);
        }

        private void CheckForUnlocks() {
            ProgressionManager pr = ProgressionManager.Instance;
            List<MetaUnlock> unlocks = pr.GetUnlockedList(_oldXp);
            List<MetaUnlock> oldUnlocks = pr.GetUnlockedList(_startOldXp);
            List<MetaUnlock> newUnlocks = unlocks.Where(u => !oldUnlocks.Contains(u)).ToList();
            if (newUnlocks.Count > 0) {
                unlocksPanel.SetActive(true);
                unlocksHeader.text = unlock.text.ToString();
                foreach (MetaUnlock unlock in newUnlocks) {
                    if (!addedList.Contains(unlock)) {
                        addedList.Add(unlock);
                        // Unlock types from Card up to but not including Deck use the card popup;
                        // all others use the icon popup.
                        UnlockInfoPanel prefab = unlock.type switch {
                            >= Enums.UnlockType.Card and < Enums.UnlockType.Deck => cardUnlockInfo,
                            _ => iconUnlockInfo
                        };
                        var unlockInfo = Instantiate(prefab, unlocksParent);
                        SoundManager.Instance.PlayClip(unlockSound, 1f);
                        unlockInfo.Set(unlock);
                        unlockInfo.gameObject.SetActive(true);
                    }
                }
            }
        }

        private void UpdateProgressInfos() {
            ProgressionManager pr = ProgressionManager.Instance;
            int level = pr.GetLevel(_oldXp);
            nextLevel.text = level < pr.MaxLevel() ? (level + 1).ToString() : "-";
            float percent = pr.GetProgressionPercent(_oldXp);
            progressBar.value = percent;
            // The bar restarts near 0 after crossing a level, so a percent under 0.5 after having
            // been at 0.5 or more marks a new level; for example, 0.8 followed by 0.03 runs one
            // check. At max level every step checks.
            if ((percent < 0.5f && !_checked) || level >= pr.MaxLevel()) {
                CheckForUnlocks();
                _checked = true;
            } else if (percent >= 0.5f)
                _checked = false;
        }
    }
}
