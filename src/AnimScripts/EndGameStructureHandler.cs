using GridSystem;
using Interfaces;
using Managers;
using UnityEngine;

namespace AnimScripts
{
    /// <summary>
    /// Shows end-game structure stages as end-game cards are played: level1 at the first card,
    /// level2 at the second, the final animation at the third.
    /// </summary>
    public class EndGameStructureHandler : MonoBehaviour, IEndGameCardPlayedEvent
    {
        [SerializeField]
        private GameObject[] level1;

        [SerializeField]
        private GameObject[] level2;

        [SerializeField]
        private Animator animator;

        [SerializeField]
        private string finalAnimationName;

        private void Start()
        {
            // Registers for later plays, then brings the state up to date for cards already
            // played.
            MapManager.Instance.AddEndGameCardEvent(this);
            FirstControl();
        }

        public void OnEndGameCardPlayed()
        {
            // Reads the count after the current card is counted, so 1 means the first end-game
            // card.
            int x = RunManager.Instance.PlayedEndGameCard;
            switch (x)
            {
                case 1:
                    foreach (var obj in level1)
                    {
                        obj.SetActive(true);
                    }
                    break;
                case 2:
                    foreach (var obj in level2)
                    {
                        obj.SetActive(true);
                    }
                    break;
                case 3:
                    animator.Play(finalAnimationName);
                    break;
            }
        }

        private void FirstControl()
        {
            int x = RunManager.Instance.PlayedEndGameCard;
            if (x >= 1)
            {
                foreach (var obj in level1)
                {
                    obj.SetActive(true);
                }
            }

            if (x >= 2)
            {
                foreach (var obj in level2)
                {
                    obj.SetActive(true);
                }
            }

            // At three or more, level2 is hidden again; the final animation is not replayed on
            // load.
            if (x >= 3)
            {
                foreach (var obj in level2)
                {
                    obj.SetActive(false);
                }
            }
        }
    }
}
