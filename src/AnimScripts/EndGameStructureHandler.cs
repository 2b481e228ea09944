/*
 * Shows a structure growing in stages as end-game cards are played. It registers with MapManager
 * for the end-game card event, and on each event it reads the played count from RunManager. A
 * count of one shows the level1 parts, two shows the level2 parts, and three plays the final
 * animation. FirstControl rebuilds the stages for cards that were played before this object
 * started.
 */
using GridSystem;
using Interfaces;
using Managers;
using UnityEngine;

namespace AnimScripts
{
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
            MapManager.Instance.AddEndGameCardEvent(this);
            FirstControl();
        }

        public void OnEndGameCardPlayed()
        {
            int playedCount = RunManager.Instance.PlayedEndGameCard;
            // Only counts 1 to 3 change anything; any other count leaves the structure as it is.
            switch (playedCount)
            {
                case 1:
                    foreach (var stagePart in level1)
                    {
                        stagePart.SetActive(true);
                    }
                    break;
                case 2:
                    foreach (var stagePart in level2)
                    {
                        stagePart.SetActive(true);
                    }
                    break;
                case 3:
                    animator.Play(finalAnimationName);
                    break;
            }
        }

        /// <summary>
        /// Applies the stages cumulatively because several cards may already be played, so a count
        /// of 2 shows both levels. At 3 or more, the level2 parts are switched back off and the
        /// final animation is not played here.
        /// </summary>
        private void FirstControl()
        {
            int playedCount = RunManager.Instance.PlayedEndGameCard;
            if (playedCount >= 1)
            {
                foreach (var stagePart in level1)
                {
                    stagePart.SetActive(true);
                }
            }

            if (playedCount >= 2)
            {
                foreach (var stagePart in level2)
                {
                    stagePart.SetActive(true);
                }
            }

            if (playedCount >= 3)
            {
                foreach (var stagePart in level2)
                {
                    stagePart.SetActive(false);
                }
            }
        }
    }
}
