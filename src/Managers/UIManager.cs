/*
 * Keeps one UI panel open at a time and switches the game between play and menu states. When
 * OpenPanel opens a new panel, it first closes the current one as a page transition so the
 * gameplay state isn't restored in between. It also shows or hides the shared background, hides or
 * keeps the player HUD, and turns off camera and hand input. Closing a panel without a page
 * transition runs Continue, which undoes all of that. The inherited isActive flag guards the key
 * handlers that Awake binds from PlayerControls, and through ActionEnabled it tells HandManager,
 * which registers this object as a disabler in Start, whether the hand may act.
 */
using DG.Tweening;
using Interfaces;
using UI;
using UI.UIPanels;
using UI.UIParticles;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Managers
{
    public class UIManager : InterfaceManager, IActionDisabler, IInputModuleChanged
    {
        [SerializeField] private float uiAnimTime = 1;
        [SerializeField] private Camera uiCam;
        [SerializeField] private GameObject playerUI;
        [SerializeField] private GameObject background;
        /// <summary>
        /// Null whenever no panel is open; Continue clears it, and the per-panel key handlers only
        /// read it while isActive is true.
        /// </summary>
        public UIPanel activePanel;
        public UIPanel pauseMenu;
        private PlayerControls _playerControls;
        /// <summary>
        /// Tracks whether the background was last animated in, so OpenPanel only animates it when a
        /// panel's bgActive differs from the current state.
        /// </summary>
        private bool _bgActive;

        public static UIManager Instance { get; private set; }

        public bool ActionEnabled => !isActive;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

            // The bindings are built in Awake so that OnEnable, which Unity calls after Awake, has
            // controls to enable.
            _playerControls = new PlayerControls();

            _playerControls.UIControls.Quote.started += ctx => OnQuoteKey();
            _playerControls.UIControls.Hide.started += ctx => OnHKey();
            // Enter and the mayor button respond to the key being released (canceled), while the
            // other actions respond to the press (started).
            _playerControls.UIControls.Enter.canceled += ctx => OnEnterKey();
            _playerControls.UIControls.MayorButton.canceled += ctx =>
                PerkSystem.MayorPerkManager.Instance.TryClickButton();
            _playerControls.UIControls.PlayerUINavigationKey.started += ctx => OnPlayerUINavigationKey();
            _playerControls.UIControls.LeftTab.started += ctx => OnLeftTab();
            _playerControls.UIControls.RightTab.started += ctx => OnRightTab();
            _playerControls.UIControls.UpArrow.started += ctx => OnArrowKey(false);
            _playerControls.UIControls.DownArrow.started += ctx => OnArrowKey(true);
            _playerControls.UIControls.BackKey.started += ctx => OnBackKey();
        }

        private void Start()
        {
            foreach (var button in uiGamepadButtons)
            {
                // Gamepad prompt buttons start out shown only when gamepad mode is active;
                // OnInputModuleChanged keeps them in step afterwards.
                button.gameObject.SetActive(InputManager.GamepadModeActive);
            }

            System.GameManager.Instance.activeInterfaceManager = this;
            CardSystem.HandManager.Instance.AddHandDisabler(this);
            InputManager.Instance.AddInputModuleChangedEvent(this);
        }

        private void OnEnable()
        {
            _playerControls.Enable();
        }

        private void OnDisable()
        {
            _playerControls.Disable();
        }

        private void Update()
        {
            if (isActive)
            {
                activePanel.OnUpdate();
            }
        }

        public override void OpenPanel(UIPanel uiPanel)
        {
            if (activePanel != null)
            {
                // Closing the old panel as a page transition skips Continue, which would clear
                // activePanel and turn camera and hand input back on between the two panels.
                ClosePanel(activePanel, true);
            }

            if (!_bgActive && uiPanel.bgActive)
            {
                OpenBackground();
            }
            else if (!uiPanel.bgActive && _bgActive)
            {
                CloseBackground();
            }

            activePanel = uiPanel;
            // Puts the game in the menu state, keeping the HUD and UI camera only when the panel
            // sets dontHidePlayerUI.
            OnPause(uiPanel.dontHidePlayerUI);
            if (uiPanel.instantOpen)
            {
                uiPanel.panel.SetActive(true);
            }
            else
            {
                IntroAnim(uiPanel.panel);
            }

            activePanel.OnOpen();

            // Gives keyboard and gamepad navigation a starting focus on the new panel.
            EventSystem.current.SetSelectedGameObject(activePanel.firstSelectedObject);
        }

        public override void ClosePanel(UIPanel uiPanel, bool pageTransition = false)
        {
            // Instant panels close at once; the animated path calls OnClose when the outro
            // finishes.
            if (uiPanel.instantOpen)
            {
                uiPanel.panel.SetActive(false);
                uiPanel.OnClose();
            }
            else
            {
                OutroAnim(uiPanel);
            }

            // Closing without a page transition returns to play by running Continue.
            if (!pageTransition)
            {
                Continue();
            }
        }

        private void IntroAnim(GameObject panel)
        {
            panel.SetActive(true);
            // DOKill stops any tween still running on the panel without firing its OnComplete, so
            // a quick reopen isn't hidden by an unfinished outro.
            panel.transform.DOKill();
            panel.transform.localPosition = Vector3.zero;
            // From() makes the tween start at y 2000 and move to the zeroed position over
            // uiAnimTime, so the panel slides in from above.
            panel.transform.DOLocalMoveY(2000, uiAnimTime).From();
        }

        private void OutroAnim(GameObject panel)
        {
            panel.transform.DOKill();
            panel.transform.localPosition = Vector3.zero;
            // Slides the object down to y -2000 and deactivates it only when the tween finishes.
            panel.transform.DOLocalMoveY(-2000, uiAnimTime).OnComplete(() => { panel.SetActive(false); });
        }

        /// <summary>
        /// Same slide-out as above, but OnClose also runs after the tween, so a panel's close logic
        /// waits for its animation.
        /// </summary>
        private void OutroAnim(UIPanel uiPanel)
        {
            uiPanel.panel.transform.DOKill();
            uiPanel.panel.transform.localPosition = Vector3.zero;
            uiPanel.panel.transform.DOLocalMoveY(-2000, uiAnimTime).OnComplete(() =>
            {
                uiPanel.panel.SetActive(false);
                uiPanel.OnClose();
            });
        }

        private void OpenBackground()
        {
            _bgActive = true;
            IntroAnim(background);
        }

        private void CloseBackground()
        {
            _bgActive = false;
            OutroAnim(background);
        }

        private void Pause()
        {
            OpenPanel(pauseMenu);
            OnPause(pauseMenu.dontHidePlayerUI);
        }

        private void OnPause(bool dontHidePlayerUI = false)
        {
            // The inherited flag set here makes ActionEnabled false and routes Update and the tab,
            // arrow and back keys to activePanel.
            isActive = true;
            playerUI.gameObject.SetActive(dontHidePlayerUI);
            uiCam.enabled = dontHidePlayerUI;
            CameraControl.CameraController.Instance.SetActiveControls(false);
            // Cancels whatever the hand is doing before refreshing its active state.
            CardSystem.HandManager.Instance.ActiveStateForceOver();
            CardSystem.HandManager.Instance.UpdateHandActive();
        }

        private void Continue()
        {
            // Undoes everything OnPause set: the background slides out and the HUD, UI camera,
            // camera controls and hand input come back.
            CloseBackground();
            isActive = false;
            activePanel = null;
            playerUI.gameObject.SetActive(true);
            uiCam.enabled = true;
            CameraControl.CameraController.Instance.SetActiveControls(true);
            CardSystem.HandManager.Instance.UpdateHandActive();
            // Clears the selection so navigation focus doesn't stay on an object from the closed
            // panel.
            EventSystem.current.SetSelectedGameObject(null);
        }

        public override void OnEscapeKey()
        {
            // Escape first drops a held card; only with nothing held does it close the panel.
            if (CardSystem.HandManager.Instance.HoldingAnything)
            {
                CardSystem.HandManager.Instance.ActiveStateForceOver();
            }
            else
            {
                var closedPanel = activePanel;
                // A panel with a basePanel closes as a page transition and its base panel opens in
                // its place; a panel without one returns to play.
                ClosePanel(closedPanel, closedPanel.basePanel != null);
                if (closedPanel.basePanel != null)
                {
                    OpenPanel(closedPanel.basePanel);
                }
                else
                {
                    Continue();
                }
            }
        }

        public override void OnPauseKey()
        {
            if (CardSystem.HandManager.Instance.HoldingAnything)
            {
                CardSystem.HandManager.Instance.ActiveStateForceOver();
            }
            else
            {
                Pause();
            }
        }

        private void OnQuoteKey()
        {
            var dConsole = DeveloperConsole.Instance;

            // The console key toggles the developer console and turns camera controls off while
            // the console is open.
            if (dConsole.Active)
            {
                CameraControl.CameraController.Instance.SetActiveControls(true);
                dConsole.CloseConsole();
            }
            else
            {
                CameraControl.CameraController.Instance.SetActiveControls(false);
                dConsole.OpenConsole();
            }
        }

        private void OnHKey()
        {
            // HUD toggling is ignored while the console or any panel is open.
            if (DeveloperConsole.Instance.Active || isActive)
            {
                return;
            }

            // The UI camera's enabled state serves as the current HUD state, so each press flips
            // the camera and the player UI together.
            var showHud = !uiCam.enabled;
            uiCam.enabled = showHud;
            playerUI.SetActive(showHud);
            CardSystem.HandManager.Instance.UpdateHandActive();
        }

        private void OnEnterKey()
        {
            // Enter ends the turn only when the hand is active and the console is closed.
            if (!CardSystem.HandManager.Instance.Active || DeveloperConsole.Instance.Active)
            {
                return;
            }

            RunManager.Instance.EndTurnAndStartNew();
        }

        private void OnPlayerUINavigationKey()
        {
            if (isActive)
            {
                // While another panel is open the navigation key does nothing; it only closes the
                // navigation panel itself.
                if (activePanel == PlayerUINavigationPanel.Instance)
                {
                    ClosePanel(activePanel);
                }
            }
            else
            {
                // The navigation panel opens only while the hand is active.
                if (!CardSystem.HandManager.Instance.Active)
                {
                    return;
                }

                OpenPanel(PlayerUINavigationPanel.Instance);
            }
        }

        private void OnLeftTab()
        {
            if (!isActive)
            {
                return;
            }
            // Tab keys only work for panels whose GameObject has an IHaveTabs component; arrow
            // keys below likewise need IArrowInputUI.
            if (activePanel.TryGetComponent<IHaveTabs>(out var tabs))
            {
                tabs.LeftTab();
            }
        }

        private void OnRightTab()
        {
            if (!isActive)
            {
                return;
            }
            if (activePanel.TryGetComponent<IHaveTabs>(out var tabs))
            {
                tabs.RightTab();
            }
        }

        private void OnArrowKey(bool down)
        {
            if (!isActive)
            {
                return;
            }
            if (activePanel.TryGetComponent<IArrowInputUI>(out var iArrowUI))
            {
                iArrowUI.OnArrowKey(down);
            }
        }

        private void OnBackKey()
        {
            if (isActive)
            {
                // The back key is handed to the open panel, unlike Escape, which this manager
                // handles itself.
                activePanel.OnBackKey();
            }
        }

        public static void OpenLinkTree()
        {
            // Opens the game page in the system browser and then reports the button press to
            // SteamAchievementManager.FeedbackButton.
            Application.OpenURL("https://links.example/game_page");
            Steamworks.NET.SteamAchievementManager.Instance.FeedbackButton();
        }

        public static void OpenWiki()
        {
            // Opens the wiki page in the Steam overlay, not in an external browser.
            Steamworks.SteamFriends.ActivateGameOverlayToWebPage("wiki.example",
                Steamworks.EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
        }

        public void OnInputModuleChanged(bool gamepadModeActive)
        {
            foreach (var button in uiGamepadButtons)
            {
                button.gameObject.SetActive(gamepadModeActive);
            }

            // Focus is restored only when switching to gamepad mode while a panel is open, so the
            // gamepad has a selected object to navigate from.
            if (!gamepadModeActive || !isActive)
            {
                return;
            }
            
            EventSystem.current.SetSelectedGameObject(activePanel.firstSelectedObject);
        }
    }
}
