/*
 * Runs coin flips one at a time as coroutines, either for action cards or for a pair of
 * UnityEvents. A request made while a flip is running is queued as an unstarted enumerator, and
 * each finishing flip starts the next, so flips play in request order. While any flip runs,
 * ActionEnabled is false, and the panel registers itself with HandManager as a hand disabler. Each
 * flip waits for a click on the coin, gamepad mode or the card pick panel being busy. It then
 * shows heads or tails, waits for the animation, runs the outcome and notifies ICoinFlipEvent
 * listeners. Game over drops the queue and stops the current flip.
 */
using System.Collections;
using System.Collections.Generic;
using CardSystem;
using CardSystem.Cards;
using Enums;
using Interfaces;
using Managers;
using UI.UIPanels.UpgradePanel;
using UnityEngine;
using UnityEngine.Events;

namespace UI
{
    public class CoinFlipPanel : MonoBehaviour, IGameOverEvent, IActionDisabler
    { 
        [SerializeField] private AudioClip spawn;
        [SerializeField] private AudioClip lose;
        [SerializeField] private AudioClip win;
        [SerializeField, Range(0f, 2f)] private float volumeMultiplier = 1f;
        
        /// <summary>
        /// Listeners told of each result; they are notified from a copy, so one may remove itself
        /// inside OnFlip.
        /// </summary>
        private readonly List<ICoinFlipEvent> _coinFlipEvents = new();
        private bool _isActive;
        public bool ActionEnabled => !_isActive;
        [SerializeField] private GameObject coin;
        private Animator _animator;
        [SerializeField] private float coinFlipAnimationTime;
        /// <summary>
        /// When true, every flip comes up tails, because the random roll is skipped.
        /// </summary>
        public bool cursed;
        private FlipCoinButtonHandler _coinButtonHandler;
        /// <summary>
        /// Set by the coin button's click listener and cleared after each wait, so one click
        /// releases only one flip.
        /// </summary>
        private bool _buttonClicked;
        
        public static CoinFlipPanel Instance { get; private set; }
        /// <summary>
        /// Null means no flip is running; both SpinCoin overloads use it to choose between starting
        /// now and queueing.
        /// </summary>
        private Coroutine _activeCoinFlip;
        
        private Queue<IEnumerator> _spinCoinQueue = new Queue<IEnumerator>();

        public void AddCoinFlipListener(ICoinFlipEvent coinFlipEvent)
        {
            _coinFlipEvents.Add(coinFlipEvent);
        }

        public void RemoveCoinFlipListener(ICoinFlipEvent coinFlipEvent)
        {
            _coinFlipEvents.Remove(coinFlipEvent);
        }
        
        private void CoinFlipEvents(bool head)
        {
            foreach (var coinFlipEvent in new List<ICoinFlipEvent>(_coinFlipEvents))
            {
                coinFlipEvent.OnFlip(head);
            }
        }
        private void Awake()
        {
            // Only the first instance to wake becomes Instance; later ones still run but are not
            // reachable through it.
            if (Instance == null)
                Instance = this;
            
            _animator = coin.GetComponent<Animator>();
            _coinButtonHandler = coin.GetComponentInChildren<FlipCoinButtonHandler>();
            _coinButtonHandler.onClick.AddListener(()=> _buttonClicked = true);
        }

        private void Start()
        {
            RunManager.Instance.AddGameOverListener(this);
            HandManager.Instance.AddHandDisabler(this);
        }

        public void SpinCoin(ActionCard card)
        {
            if (_activeCoinFlip == null)
            {
                _activeCoinFlip = StartCoroutine(SpinCoinHandler(card));
                // Only a flip that starts at once forces the hand's active state over; queued
                // flips start later from the end of the previous handler.
                HandManager.Instance.ActiveStateForceOver();
                return;
            }
            _spinCoinQueue.Enqueue(SpinCoinHandler(card));
        }
        
        public void SpinCoin(UnityEvent head, UnityEvent tail)
        {
            if (_activeCoinFlip == null)
            {
                _activeCoinFlip = StartCoroutine(SpinCoinHandler(head, tail));
                HandManager.Instance.ActiveStateForceOver();
                return;
            }
            _spinCoinQueue.Enqueue(SpinCoinHandler(head, tail));
        }

        /// <summary>
        /// Unlike the card overload, this one also plays the spawn sound.
        /// </summary>
        private IEnumerator SpinCoinHandler(UnityEvent head, UnityEvent tail)
        {
            coin.gameObject.SetActive(true);
            _coinButtonHandler.SetReady();
            _animator.Play("Coin-Base");
            Managers.SoundManager.Instance.PlayClip(spawn, volumeMultiplier);
            _isActive = true;
            HandManager.Instance.UpdateHandActive();
            // In gamepad mode this passes at once, without a click.
            yield return new WaitUntil(()=> InputManager.GamepadModeActive || _buttonClicked || !CardPickPanel.Instance.ActionEnabled);
            _buttonClicked = false;
            // Random.Range with ints excludes the maximum, so it returns 0 or 1 with even odds; 0
            // means heads.
            var isHead = !cursed && Random.Range(0, 2) == 0;
            coin.SetActive(true);

            if (isHead)
            {
                _animator.Play("Coin-Heads");
                Managers.SoundManager.Instance.PlayClip(win, volumeMultiplier);
            }
            else
            {
                _animator.Play("Coin-Tails");
                Managers.SoundManager.Instance.PlayClip(lose, volumeMultiplier);
            }
            yield return new WaitForSeconds(coinFlipAnimationTime);
            
            var evt = isHead ? head : tail;
            // Either event may be null, in which case that outcome is simply skipped.
            evt?.Invoke();
            
            CoinFlipEvents(isHead);
            coin.SetActive(false);
            
            // With the queue empty, the panel goes idle and the hand is refreshed. Otherwise the
            // next flip starts and _isActive stays true, so the hand stays disabled between flips.
            if (_spinCoinQueue.Count<1)
            {
                _activeCoinFlip = null;
                _isActive = false;
                HandManager.Instance.UpdateHandActive();
            }
            else
            {
                _activeCoinFlip = StartCoroutine(_spinCoinQueue.Dequeue());
            }
        }

        private IEnumerator SpinCoinHandler(ActionCard card)
        {
            coin.gameObject.SetActive(true);
            _coinButtonHandler.SetReady(); 
            _animator.Play("Coin-Base");
            _isActive = true;
            HandManager.Instance.UpdateHandActive();
            yield return new WaitUntil(()=> InputManager.GamepadModeActive || _buttonClicked || !CardPickPanel.Instance.ActionEnabled);
            _buttonClicked = false;
            var isHead = !cursed && Random.Range(0, 2) == 0;
            coin.SetActive(true);

            if (isHead)
            {
                _animator.Play("Coin-Heads");
                Managers.SoundManager.Instance.PlayClip(win, volumeMultiplier);
            }
            else
            {
                _animator.Play("Coin-Tails");
                Managers.SoundManager.Instance.PlayClip(lose, volumeMultiplier);
            }
            yield return new WaitForSeconds(coinFlipAnimationTime);
            
            // Item1 runs on heads and Item2 on tails.
            var actions = card.GetCoinFlipActions();
            
            if (isHead)
            {
                actions.Item1?.Invoke();
                // A card whose destroy type matches the face shown is destroyed. One set to the
                // opposite face is discarded instead, and any other destroy type is left alone
                // here.
                switch (card.GetDestroyType())
                {
                    case DestroyType.OnCoinHead:
                        DeckManager.Instance.DestroyCard(card);
                        break;
                    case DestroyType.OnCoinTail:
                        HandManager.Instance.DiscardCard(card, false);
                        break;
                }
            }
            else
            {
                actions.Item2?.Invoke();
                switch (card.GetDestroyType())
                {
                    case DestroyType.OnCoinTail:
                        DeckManager.Instance.DestroyCard(card);
                        break;
                    case DestroyType.OnCoinHead:
                        HandManager.Instance.DiscardCard(card, false);
                        break;
                }
            }
            CoinFlipEvents(isHead);
            
            coin.SetActive(false);

            if (_spinCoinQueue.Count<1)
            {
                _activeCoinFlip = null;
                _isActive = false;
                HandManager.Instance.UpdateHandActive();
            }
            else
            {
                _activeCoinFlip = StartCoroutine(_spinCoinQueue.Dequeue());
            }
        }

        /// <summary>
        /// Stops the queue and the running flip without invoking any outcome or listener, then
        /// hides the coin.
        /// </summary>
        public void OnGameOver()
        {
            _spinCoinQueue.Clear();
            if (_activeCoinFlip != null)
            {
                StopCoroutine(_activeCoinFlip);
            }
            coin.gameObject.SetActive(false);
        }
    }
}
