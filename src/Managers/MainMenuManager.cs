/*
 * Drives the main menu around a single active UIPanel. It forwards per-frame updates and the back
 * key to that panel. Escape or pause return to the closed panel's base panel, or else to the main
 * panel. Shortcut actions press the matching main-panel button only while that panel is showing.
 * At start it clears run statics, loads the leaderboard when Steam is initialized, and shows the
 * version, the saved high score and gamepad prompts to match the input mode. Play resumes a saved
 * run or opens the new-game panel.
 */
using System;
using Interfaces;
using Steamworks;
using UI.UIPanels;
using UI.UIParticles;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using ScriptableObjects;
using TMPro;
using System.Collections.Generic;
using Classes;

namespace Managers
{
    public class MainMenuManager : InterfaceManager, ILocalize, IInputModuleChanged
    {
	    [SerializeField]
	    private TitleAndText highScoreText;
	    public UIPanel activePanel;
        public UIPanel mainPanel;
        public UIPanel startGamePanel;
        [SerializeField]
        private GameObject loadingScreen;
        [SerializeField] 
        private GameObject menuRaycastBlocker;
        [SerializeField] 
        private TMP_Text tipsText;
        [SerializeField]
        private List<TitleAndText> tips;
        
        private PlayerControls _playerControls;
       
        [SerializeField]
        private Button _play, _settings, _credits, _quit, _leaderboard;
        
        public TMP_Text version;
        public TMP_Text highScore;
        
        // ReSharper disable Unity.PerformanceAnalysis
        private void Awake()
        {
	        // Shortcut handlers are bound once here and fire only while OnEnable has the controls
	        // enabled.
	        _playerControls = new PlayerControls();
	        _playerControls.MainMenuWorldCanvas.Play.started += _ => InvokeButtonOnClick(_play);
	        _playerControls.MainMenuWorldCanvas.Settings.started += _ => InvokeButtonOnClick(_settings);
	        _playerControls.MainMenuWorldCanvas.Credits.started += _ => InvokeButtonOnClick(_credits);
	        _playerControls.MainMenuWorldCanvas.Quit.started += _ => InvokeButtonOnClick(_quit);
	        _playerControls.MainMenuWorldCanvas.Leaderboard.started += _ => InvokeButtonOnClick(_leaderboard);
            _playerControls.MainMenuWorldCanvas.BackKey.started += _ => BackKey();
        }

        private void InvokeButtonOnClick(Button button)
        {
	        // Shortcuts are ignored while a sub-panel is open, so buttons of the main panel can't
	        // be triggered from behind it.
	        if (activePanel != mainPanel) return;
	        if (!button.interactable) return;
	        
	        button.onClick.Invoke();
        }
        private void OnEnable()
        {
	        _playerControls.Enable();
        }

        private void OnDisable()
        {
	        _playerControls.Disable();
        }
        
        private void Start()
        {
	        // Clears RunManager's static state each time the menu scene starts.
	        RunManager.ClearStatics();
	        
	        //Open Leaderboard
	        if (SteamManager.Initialized)
	        {
		        SteamLeaderboardManager.Instance.LoadLeaderboard();
	        }

	        if (version)
	        {
		        version.text = "v" + Application.version;
	        }

	        var gameManager = GameManager.Instance;
	        gameManager.activeInterfaceManager = this;

	        var savedHighScore = gameManager.GetSaveData().highScore;
	        
	        // A saved score of 0 counts as no high score, so the label is hidden.
	        if (savedHighScore == 0)
	        {
		        highScore.gameObject.SetActive(false);
	        }
	        else
	        {
		        highScore.text = highScoreText.title + "\n" + savedHighScore;
	        }
	        
	        foreach (var uiGamepadButton in uiGamepadButtons)
	        {
		        uiGamepadButton.gameObject.SetActive(InputManager.GamepadModeActive);
	        }
	        
	        // From here on OnInputModuleChanged keeps the gamepad prompts in step with the input
	        // mode.
	        InputManager.Instance.AddInputModuleChangedEvent(this);
        }

        private void Update()
        {
	        if (activePanel != null)
	        {
		        activePanel.OnUpdate();
	        }
        }

        public override void OpenPanel(UIPanel panel)
        {
	        // The previous panel is closed first; if it is the main panel, ClosePanel leaves it
	        // visible under the new one.
	        if (activePanel != null)
	        {
		        ClosePanel(activePanel, true);
	        }
	        
	        activePanel = panel;
	        activePanel.panel.SetActive(true);
	        activePanel.OnOpen();
	        
	        // Focus moves to the new panel's first element so gamepad navigation starts there.
	        EventSystem.current.SetSelectedGameObject(activePanel.firstSelectedObject);
        }

        public override void ClosePanel(UIPanel panel, bool pageTransition = false)
        {
	        // For the main panel the raycast blocker is turned on and the panel stays active; any
	        // other panel is hidden and the blocker turned off.
	        menuRaycastBlocker.SetActive(panel == mainPanel);
	        panel.OnClose();
	        panel.panel.SetActive(panel == mainPanel);
        }
        
        private void BackKey()
        {
	        if (activePanel != null)
	        {
		        activePanel.OnBackKey();
	        }
        }

        public override void OnEscapeKey()
        {
	        // From a sub-panel with basePanel set, escape goes back to that base; from any other
	        // panel it returns to the main panel.
	        if (activePanel == mainPanel) return;

	        var closingPanel = activePanel;
	        ClosePanel(closingPanel, closingPanel.basePanel != null);
	        OpenPanel(closingPanel.basePanel != null ? closingPanel.basePanel : mainPanel);
        }

        /// <summary>
        /// Pause follows the same steps as escape.
        /// </summary>
        public override void OnPauseKey()
        {
	        if (activePanel == mainPanel) return;
	        
	        var closingPanel = activePanel;
	        ClosePanel(closingPanel, closingPanel.basePanel != null);
	        OpenPanel(closingPanel.basePanel != null ? closingPanel.basePanel : mainPanel);
        }
        
        //Play Button
        private async void SceneLoader()
        {
	        // Build index 2 is loaded asynchronously while the loading screen is shown.
	        var asyncLoader = SceneManager.LoadSceneAsync(2);
	        asyncLoader.allowSceneActivation = false;

	        loadingScreen.SetActive(true);

	        asyncLoader.allowSceneActivation = true;
        }
        
        public void PlayButton()
        {
	        var data = GameManager.Instance.GetSaveData();
	        
	        // A saved run skips the new-game panel and goes straight to loading the game scene.
	        if (data.runData != null)
	        {
		        Play();
	        }
	        else
	        {
		        OpenPanel(startGamePanel);
	        }
        }

        public void Play()
        {
	        // A random tip is set on the loading screen before loading starts.
	        tipsText.text = tips.PickRandom().text.ToString();
	        
	        loadingScreen.SetActive(true);
	        SceneLoader();
        }

        
        //Quit Button
        public void Quit()
        {
	        Application.Quit();
        }

        public void Localize()
        {
	        // Rebuilds the label with the title in the current language; unlike Start, it sets the
	        // text even when the score is 0.
	        var savedHighScore = GameManager.Instance.GetSaveData().highScore;
	        highScore.text = highScoreText.title + "\n" + savedHighScore;
        }

        public void OnInputModuleChanged(bool gamepadModeActive)
        {
	        foreach (var uiGamepadButton in uiGamepadButtons)
	        {
		        uiGamepadButton.gameObject.SetActive(gamepadModeActive);
	        }

	        // Selection is restored only when switching to gamepad and isActive is set, so the pad
	        // always has a focused element to start from.
	        if (!gamepadModeActive || !isActive) return;
	        EventSystem.current.SetSelectedGameObject(activePanel.firstSelectedObject);
        }
    }
}
