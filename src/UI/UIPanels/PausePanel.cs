/*
 * Holds the pause menu's button actions: return to the main menu, restart, abandon the run,
 * resume, open the store page or other panels, and quit. After game over, OnGameOver swaps the
 * abandon button for the restart button.
 */
using DG.Tweening;
using Interfaces;
using Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI.UIPanels {
    public class PausePanel : UIPanel, IGameOverEvent {
        [SerializeField]
        private Button abandonRun;

        [SerializeField]
        private Button restart;

        [SerializeField]
        private TMPro.TMP_Text versionText;

        public static PausePanel Instance { get; private set; }

        private void Awake() {
            if (Instance == null) {
                Instance = this;
            }
            // Shows the application version set in the player settings.
            versionText.text = "v" + Application.version;
        }

        private void Start() {
            RunManager.Instance.AddGameOverListener(this);
        }

        public void MainMenu() {
            // All tweens are killed without completing before the scene changes, so none keep
            // running against objects the load destroys.
            DOTween.KillAll(false);
            SceneManager.LoadScene(1);
        }

        public void Restart() {
            // RunManager is told about the restart before the scene reloads.
            Managers.RunManager.Instance.OnRestart();
            SceneManager.LoadScene(2);
        }

        public void AbandonRun() {
            Managers.RunManager.Instance.GameOver(false, false);
        }

        public void Continue() {
            Managers.UIManager.Instance.ClosePanel(this, false);
        }

        public void StorePage() {
            Application.OpenURL("https://store.steampowered.com/app/2198070/Cardboard_Town/");
        }

        public void Quit() {
            Application.Quit();
        }

        public void OpenPanel(UIPanel p) {
            Managers.UIManager.Instance.OpenPanel(p);
        }

        public override void OnOpen() {
        }

        public override void OnClose() {
        }

        public void OnGameOver() {
            abandonRun.gameObject.SetActive(false);
            restart.gameObject.SetActive(true);
        }
    }
}
