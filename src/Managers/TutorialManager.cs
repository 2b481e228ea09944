/*
 * Shows one-off tutorial messages or video panels when game events happen, as long as the
 * Tutorials setting is on. Start registers this component with the event sources. Each handler
 * then checks Active, picks the tutorial that fits the event, and either unregisters itself or
 * sets a flag so that tutorial is offered once per session. TriggerTutorial skips any tutorial
 * whose PlayerPrefs key "tutor" plus id equals 1. Otherwise a coroutine waits out the delay and
 * any open UI panel, then shows a text message or the video panel. This component reads that key
 * but never writes it.
 */
using System.Collections;
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using CityEventSystem.BadConditions.Disasters;
using Enums;
using GridSystem;
using Interfaces;
using UI.UIPanels;
using UnityEngine;
using UnityEngine.Events;

namespace Managers
{
    public class TutorialManager : MonoBehaviour, ICityEventHandler, IRedAlertEvent, IOverBuildEvent, ICardPlayEvent, ISetUnlockEvent, IGainCardEvent, ILevelUpEvent, ICardDestroyEvent
    {
        [SerializeField] private ScriptableObjects.VideoTutorialInfo testVideo;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo disaster;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo trouble;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo redAlert;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo firstDay;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo secondDay;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo objectiveCards;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo destroyForest;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo positiveBonus;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo negativeBonus;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo safetyBonus;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo education;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo mayorButton;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo industry;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo winGame;
        [SerializeField] private ScriptableObjects.VideoTutorialInfo questFailed;

        /// <summary>
        /// Static so TestVideoTutorial can be called without an instance; it stays null until a
        /// TutorialManager's Start has copied testVideo into it.
        /// </summary>
        private static ScriptableObjects.VideoTutorialInfo test;
        
        /// <summary>
        /// Read fresh on every event, so turning tutorials off affects later events, but coroutines
        /// already waiting in TutorialDelayHandler don't check it again.
        /// </summary>
        private static bool Active => SettingsManager.Instance.Tutorials;
        
        /// <summary>
        /// Per-instance flags that stop a tutorial from being triggered twice in one session for
        /// handlers that stay registered.
        /// </summary>
        private bool _trouble;
        private bool _disaster;
        private bool _positive;
        private bool _negative;
        private bool _safety;
        private bool _education;
        private bool _industry;
        
        private void Start()
        {
            test = testVideo;

            CityEventsManager.Instance.AddCityEventListener(this);
            AlertManager.Instance.AddRedAlertListener(this);
            MapManager.Instance.AddOverBuildListener(this);
            RunManager.OnTurnStartPermanentEvents.AddListener(TurnMessages);
            HandManager.Instance.AddCardPlayListener(this);
            RunManager.Instance.AddSetUnlockListener(this);
            CityLevelManager.Instance.AddLevelUpEventListener(this);
            HandManager.Instance.AddCardDestroyListener(this);
            HandManager.Instance.AddCardGainListener(this);
            
            // Runs after all listeners are registered; the coroutine checks the turn one second
            // later.
            StartCoroutine(FirstDayControl());
        }

        private IEnumerator FirstDayControl()
        {
            yield return new WaitForSeconds(1);
            
            // Only turns 0 and 1 count, and with the nine-second delay the first-day tutorial
            // appears about ten seconds after Start.
            if (Active && RunManager.Instance.ActiveTurn < 2)
            {
                TriggerTutorial(firstDay, 9);
            }
        }

        private void TurnMessages()
        {
            // Returning early while tutorials are off keeps this listener registered, so the turn
            // messages can still fire if the setting is turned back on.
            if (!Active)
            {
                return;
            }
            
            // Turns 2, 3 and 20 each show one tutorial and turns 4–19 show nothing; the first turn
            // after 20 unregisters this handler for good.
            if(RunManager.Instance.ActiveTurn == 2)
            {
                TriggerTutorial(secondDay, 3);
            }
            else if (RunManager.Instance.ActiveTurn == 3)
            {
                TriggerTutorial(trouble, 3);
            }
            else if (RunManager.Instance.ActiveTurn == 20)
            {
                TriggerTutorial(winGame, 3);
            }
            else if(RunManager.Instance.ActiveTurn > 20)
            {
                RunManager.OnTurnStartPermanentEvents.RemoveListener(TurnMessages);
            }
        }
        
        private void TriggerTutorial(ScriptableObjects.VideoTutorialInfo info, float delay = 3)
        {
            // GetInt returns 0 for a missing key, so a tutorial with no saved key is treated as
            // unseen.
            if (PlayerPrefs.GetInt("tutor" + info.id) == 1)
            {
                return;
            }
            // Each trigger starts its own coroutine, so one event can leave several tutorials
            // waiting at once.
            StartCoroutine(TutorialDelayHandler(info, delay));
        }

        private IEnumerator TutorialDelayHandler(ScriptableObjects.VideoTutorialInfo info, float delay = 3)
        {
            yield return new WaitForSeconds(delay);
            // Waits until UIManager has no panel open, because OpenPanel would otherwise close the
            // panel the player is using.
            yield return new WaitWhile(() => UIManager.Instance.isActive);
            // A tutorial with no video is shown as a button message built from its title and text.
            if (info.video == null)
            {
                MessageManager.Instance.ShowButtonMessage(info.title, info.text);
            }

            else
            {
                VideoTutorialPanel.Instance.SetTutorial(info);
                UIManager.Instance.OpenPanel(VideoTutorialPanel.Instance);
            }
        } 

        public static void TestVideoTutorial()
        {
            VideoTutorialPanel.Instance.SetTutorial(test);
            UIManager.Instance.OpenPanel(VideoTutorialPanel.Instance);
        }

        public void OnCityEventAction(CityEvent cityEvent)
        {
            if (!Active)
            {
                return;
            }
            // Only city events of the Disaster type count, and the flag limits this to the first
            // disaster of the session.
            if (cityEvent is Disaster && !_disaster)
            {
                TriggerTutorial(disaster);
                _disaster = true;
            }
            if(_trouble && _disaster)
            {
                CityEventsManager.Instance.RemoveCityEventListener(this);
            }
        }

        public void OnRedAlert(bool gained)
        {
            if (!Active)
            {
                return;
            }
            // Any red alert counts, whether gained or lost, and the handler unregisters after the
            // first one that arrives while tutorials are on.
            TriggerTutorial(redAlert);
            AlertManager.Instance.RemoveRedAlertListener(this);
        }

        public void OnOverBuild()
        {
            if (!Active)
            {
                return;
            }
            TriggerTutorial(destroyForest);
            MapManager.Instance.RemoveOverBuildListener(this);
        }

        public void OnCardPlay(Card card)
        {
            if (!Active)
            {
                return;
            }
            // One building card can trigger up to three tutorials; environment 2 with safety 1,
            // for example, queues both positiveBonus and safetyBonus.
            if (card is BuildingCard b)
            {
                if (!_positive && b.GetResource().environment > 0)
                {
                    TriggerTutorial(positiveBonus);
                    _positive = true;
                }
                if (!_negative && b.GetResource().environment < 0)
                {
                    TriggerTutorial(negativeBonus);
                    _negative = true;
                }
                if (!_safety && b.GetResource().safety > 0)
                {
                    TriggerTutorial(safetyBonus);
                    _safety = true;
                }
            }
        }

        public void OnSetUnlocked(CardSet set)
        {
            if (!Active)
            {
                return;
            }
            switch (set)
            {
                case CardSet.E:
                    if (!_education)
                    {
                        TriggerTutorial(education);
                        _education = true;
                    }
                    break;
                case CardSet.I:
                    if (!_industry)
                    {
                        TriggerTutorial(industry);
                        _industry = true;
                    }
                    break;
            }
        }

        public void OnGainCard(Card card)
        {
            if (!Active)
            {
                return;
            }
            // Only quest cards count; the handler unregisters after the first quest card is
            // gained.
            if (card.GetCardType() != CardType.Quest)
            {
                return;
            }
            TriggerTutorial(objectiveCards);
            HandManager.Instance.DeleteCardGainListener(this);
        }

        public void OnLevelUp()
        {
            if (!Active)
            {
                return;
            }
            // Level-ups to level 2 or below are ignored; the first level-up that reaches level 3
            // or higher shows the mayor-button tutorial and unregisters.
            if (CityLevelManager.Instance.activeLevel <= 2)
            {
                return;
            }
            TriggerTutorial(mayorButton);
            CityLevelManager.Instance.RemoveLevelUpEventListener(this);
        }

        public void OnCardDestroy(Card card)
        {
            if (!Active)
            {
                return;
            }
            // Only destroyed quest cards trigger questFailed, and once one does the handler
            // unregisters.
            if (card.GetCardType() == CardType.Quest)
            {
                TriggerTutorial(questFailed);
                HandManager.Instance.DeleteCardDestroyListener(this);
            }
        }
    }
}
