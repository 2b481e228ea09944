/*
 * Keeps the player's hand as a pool of reusable card slots fanned out under one parent transform,
 * and uses DOTween to animate cards in from the deck position and out toward the discard pile.
 * Mouse and gamepad input passes a few guards here and then goes to the active HandState, which
 * calls back into SetSelected, SetHighlighted, SetDefault and the discard and destroy methods.
 * Draws run one at a time, and so do deck-to-pile transfers: a ready flag blocks a new one until
 * the current tween completes, later cards wait in a list, and each completion callback starts the
 * next. Play, discard, destroy, gain and hand-change listeners are held in lists and called in the
 * order they were added. GetData and Load save and restore the hand along with both waiting lists.
 */
using System.Collections.Generic;
using System.Linq;
using CardSystem.Cards;
using CardSystem.HandStates;
using CityEventSystem;
using Classes;
using DG.Tweening;
using Enums;
using GridSystem;
using Interfaces;
using Managers;
using NaughtyAttributes;
using SaveSystem.DataTypes;
using UI;
using UI.UIPanels;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace CardSystem
{
    /// <summary>
    /// Sets itself as the static Instance in Awake if none is set yet. In Start it reads the
    /// Instance of the input, run, resource, city event and sound managers, so those must already
    /// be set by then.
    /// </summary>
    public class HandManager : MonoBehaviour, ICardSlotManager, IHaveData<HandData>, IGameOverEvent,
        IResourcesChangedEvent,
        IMoneyChangedEvent, ICityEventHandler, IOfficerChangedEvent, IGamepadInput, IInputModuleChanged
    {
        [SerializeField] private Button newTurnButton;
        [SerializeField] private AudioClip clickSound;
        [SerializeField] private AudioClip inspectSound;
        /// <summary>
        /// Volume factor passed to PlayClip with clickSound in SetSelected and with inspectSound in
        /// SetHighlighted.
        /// </summary>
        [Range(0, 2)] [SerializeField] private float volumeMultiplier = 1f;
        [SerializeField] private CardSlot slotPrefab;
        [SerializeField] private Transform handParent;
        [SerializeField] private Transform deckPos;
        [SerializeField] private Transform pilePos;
        [SerializeField] private Button discardButton;
        [SerializeField] private Button destroyButton;
        [SerializeField] private Button confirmButton;
        [SerializeField] private Button duplicateButton;
        [SerializeField] private Camera UICam;
        [SerializeField] private GameObject canvas;
        [SerializeField] private GameObject redAlertLock;
        private Vector3 alertPos;
        /// <summary>
        /// Gamepad cursor into Hand. The left shoulder wraps it below zero, but the right shoulder
        /// only increments it, so it can exceed Hand.Count. SelectedCard maps it back by modulo:
        /// index 7 with 5 cards selects Hand[2].
        /// </summary>
        private int _selectedCardIndex;
        /// <summary>
        /// Always one of the six state objects built in Awake. It starts as PlayState, is changed
        /// through ChangeState, and is reset to PlayState by ActiveStateForceOver.
        /// </summary>
        private HandState _activeState;

        public static HandManager Instance { get; private set; }
        /// <summary>
        /// Built once in Awake, each with this manager and some with their own action button.
        /// ChangeState compares states by reference, so callers must pass these exact instances.
        /// </summary>
        public PlayState PlayState;
        public DiscardState DiscardState;
        public DestroyState DestroyState;
        public ConfirmState ConfirmState;
        public DuplicateState DuplicateState;
        public DestructionState DestructionState;

        /// <summary>
        /// Each dispatcher below iterates over a copy of its list, so a listener can add or remove
        /// itself inside its callback without breaking the loop.
        /// </summary>
        private readonly List<ICardPlayEvent> _cardPlayListeners = new List<ICardPlayEvent>();
        private readonly List<ICardDiscardEvent> _cardDiscardListeners = new List<ICardDiscardEvent>();
        private readonly List<ICardDestroyEvent> _cardDestroyEvents = new List<ICardDestroyEvent>();
        private readonly List<IGainCardEvent> _cardGainListeners = new List<IGainCardEvent>();
        private readonly List<IHandChangedEvent> _handChangedListeners = new List<IHandChangedEvent>();
        /// <summary>
        /// Add does not check for duplicates and Remove deletes one occurrence, so a disabler added
        /// twice must be removed twice before Active can become true again.
        /// </summary>
        private readonly List<IActionDisabler> _handDisablers = new List<IActionDisabler>();

        public bool Active
        {
            // All returns true on an empty list, so with no disablers registered the hand counts
            // as active.
            get { return _handDisablers.All(h => h.ActionEnabled); }
        }

        public int CardCount
        {
            get { return Hand.Count; }
        }

        private CardSlot SelectedCard
        {
            // The modulo keeps an overrun index in range. The gamepad handlers check for an empty
            // hand first, because a modulo by a zero count throws.
            get { return Hand[_selectedCardIndex % Hand.Count].Slot; }
        }

        public int NonQuestCardCount
        {
            // Counts every card whose GetCardType is not Quest.
            get { return Hand.Where(c => c.GetCardType() != CardType.Quest).ToList().Count; }
        }

        public bool HoldingAnything
        {
            get { return _activeState.HoldingCard(); }
        }

        /// <summary>
        /// Cards stay in the order they were added, while _slots sets their on-screen order.
        /// ShuffleHand reorders only _slots, so after a shuffle a card's index in Hand and its slot
        /// position can differ.
        /// </summary>
        public List<Card> Hand { get; private set; }
        /// <summary>
        /// Slots currently laid out in the hand, from left to right. GetNextCardPos derives spacing
        /// and centring from its Count.
        /// </summary>
        private List<CardSlot> _slots;
        /// <summary>
        /// Inactive pooled slots. AddCard and TransferDeckToPile add 20 more whenever it is empty,
        /// and RemoveCard returns slots here.
        /// </summary>
        private Queue<CardSlot> _freeSlots;

        [Header("Animation Variables")]
        [Space(25)]
        [SerializeField]
        private float highlightAnimTime;

        [SerializeField] private AnimationCurve highlightEase;
        [SerializeField] private float selectAnimTime;
        [SerializeField] private AnimationCurve selectEase;
        [SerializeField] private float xDrawAnimTime;
        [SerializeField] private AnimationCurve xDrawCurve;
        [SerializeField] private float yDrawAnimTime;
        [SerializeField] private AnimationCurve yDrawCurve;
        [SerializeField] private float zDrawAnimTime;
        [SerializeField] private AnimationCurve zDrawCurve;
        [SerializeField] private float xDiscardAnimTime;
        [SerializeField] private AnimationCurve xDiscardCurve;
        [SerializeField] private float yDiscardAnimTime;
        [SerializeField] private AnimationCurve yDiscardCurve;
        [SerializeField] private float zDiscardAnimTime;
        [SerializeField] private AnimationCurve zDiscardCurve;
        [SerializeField] private float xTransferAnimTime;
        [SerializeField] private AnimationCurve xTransferCurve;
        [SerializeField] private float yTransferAnimTime;
        [SerializeField] private AnimationCurve yTransferCurve;
        [SerializeField] private float zTransferAnimTime;
        [SerializeField] private AnimationCurve zTransferCurve;
        [SerializeField] private float resizeAnimTime;
        [SerializeField] private AnimationCurve resizeEase;
        [SerializeField] private float returnAnimTime;
        [SerializeField] private AnimationCurve rotateEase;
        [SerializeField] private float rotateAnimTime;
        [SerializeField] private AnimationCurve returnEase;
        [SerializeField] private float hideAnimTime;
        [SerializeField] private AnimationCurve hideEase;
        [SerializeField] private AnimationCurve lockScale;

        [Space(25)]
        [SerializeField]
        private int maxCardCountForUI;

        /// <summary>
        /// Enforced only when AddCard is called with ignoreLimit false. Cards over the limit are
        /// sent to the discard pile through TransferDeckToPile instead.
        /// </summary>
        [SerializeField] private int maxCardCount;
        [SerializeField] private float maxCardsDistance;
        [SerializeField] private float minCardsDistance;
        /// <summary>
        /// Controls how steeply the fan tilts: GetNextCardPos turns a card's x offset into an angle
        /// of atan(x / anglePivot), so a larger value gives a flatter fan.
        /// </summary>
        [SerializeField] private float anglePivot;
        [SerializeField] private float angleYModifier;
        [SerializeField] private float highlightedHeight;
        [SerializeField] private float highlightedScale;
        [SerializeField] private float selectedHeight;
        [SerializeField] private float selectedScale;
        [OnValueChanged("SetPosition")]
        [SerializeField] private float enabledHeight;
        [OnValueChanged("SetPosition")]
        [SerializeField] private float disabledHeight;
        [OnValueChanged("SetPosition")]
        [SerializeField] private float hideHeight;
        [OnValueChanged("SetPosition")]
        [SerializeField] private Vector3 handPos;

        /// <summary>
        /// False while a draw tween runs. During that time AddCard puts new cards in _cardAddQueue
        /// instead of animating them.
        /// </summary>
        private bool _readyToAddCard = true;
        /// <summary>
        /// False while a deck-to-pile tween runs. During that time TransferDeckToPile puts cards in
        /// _cardTransferQueue.
        /// </summary>
        private bool _readyToTransferCard = true;
        private const float CardZDistance = 0.04f;
        /// <summary>
        /// Draws waiting for the current one to finish, served first in first out. The limit check
        /// in AddCard also counts them.
        /// </summary>
        private readonly List<Card> _cardAddQueue = new List<Card>();
        private readonly List<Card> _cardTransferQueue = new List<Card>();
        /// <summary>
        /// The card currently moving from the deck to the pile, or null when no transfer runs.
        /// </summary>
        private Card _transferringCard;

        public void AddHandChangedListener(IHandChangedEvent handChangedEvent)
        {
            _handChangedListeners.Add(handChangedEvent);
        }

        public void RemoveHandChangedListener(IHandChangedEvent handChangedEvent)
        {
            _handChangedListeners.Remove(handChangedEvent);
        }

        /// <summary>
        /// Refreshes highlight states before notifying listeners, so listeners see the updated
        /// highlights. It is internal so the hand states can raise it too.
        /// </summary>
        internal void HandChangedEvents()
        {
            UpdateHandUI();
            foreach (IHandChangedEvent handChangedEvent in new List<IHandChangedEvent>(_handChangedListeners))
            {
                handChangedEvent.OnHandChanged();
            }
        }

        /// <summary>
        /// Lets a caller avoid adding the same listener twice; AddCardPlayListener does not check,
        /// and a duplicate would get OnCardPlay twice.
        /// </summary>
        public bool HaveCardPlayListener(ICardPlayEvent cardPlayEvent)
        {
            return _cardPlayListeners.Contains(cardPlayEvent);
        }
        public void AddCardPlayListener(ICardPlayEvent cardPlayEvent)
        {
            _cardPlayListeners.Add(cardPlayEvent);
        }

        public void DeleteCardPlayListener(ICardPlayEvent cardPlayEvent)
        {
            _cardPlayListeners.Remove(cardPlayEvent);
        }

        /// <summary>
        /// Notifies each play listener with the card. Listeners are called on a copy of the list,
        /// so they may unsubscribe during the call.
        /// </summary>
        internal void CardPlayEvents(Card card)
        {
            foreach (ICardPlayEvent cardPlayEvent in new List<ICardPlayEvent>(_cardPlayListeners))
            {
                cardPlayEvent.OnCardPlay(card);
            }
        }

        public void AddHandDisabler(IActionDisabler actionDisabler)
        {
            _handDisablers.Add(actionDisabler);
        }

        public void RemoveHandDisabler(IActionDisabler actionDisabler)
        {
            _handDisablers.Remove(actionDisabler);
        }

        public void AddCardDiscardListener(ICardDiscardEvent cardDiscardEvent)
        {
            _cardDiscardListeners.Add(cardDiscardEvent);
        }

        public void DeleteCardDiscardListener(ICardDiscardEvent cardDiscardEvent)
        {
            _cardDiscardListeners.Remove(cardDiscardEvent);
        }

        internal void CardDiscardEvents(Card card)
        {
            foreach (ICardDiscardEvent cardDiscardEvent in new List<ICardDiscardEvent>(_cardDiscardListeners))
            {
                cardDiscardEvent.OnCardDiscard(card);
            }
        }

        public void AddCardDestroyListener(ICardDestroyEvent cardDestroyEvent)
        {
            _cardDestroyEvents.Add(cardDestroyEvent);
        }

        public void DeleteCardDestroyListener(ICardDestroyEvent cardDestroyEvent)
        {
            _cardDestroyEvents.Remove(cardDestroyEvent);
        }

        internal void CardDestroyEvents(Card card)
        {
            foreach (ICardDestroyEvent cardDestroyEvent in new List<ICardDestroyEvent>(_cardDestroyEvents))
            {
                cardDestroyEvent.OnCardDestroy(card);
            }
        }

        public void AddCardGainListener(IGainCardEvent cardGainEvent)
        {
            _cardGainListeners.Add(cardGainEvent);
        }

        public void DeleteCardGainListener(IGainCardEvent cardGainEvent)
        {
            _cardGainListeners.Remove(cardGainEvent);
        }

        private void CardGainEvents(Card card)
        {
            foreach (IGainCardEvent cardGainEvent in new List<IGainCardEvent>(_cardGainListeners))
            {
                cardGainEvent.OnGainCard(card);
            }
        }

        /// <summary>
        /// Only the first HandManager takes Instance, but every instance still builds its states, a
        /// 20-slot pool and an empty hand. The hand then starts sliding to its disabled height.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

            PlayState = new PlayState(this);
            DiscardState = new DiscardState(this, discardButton);
            DestroyState = new DestroyState(this, destroyButton);
            ConfirmState = new ConfirmState(this, confirmButton);
            DuplicateState = new DuplicateState(this, duplicateButton);
            DestructionState = new DestructionState(this);
            _activeState = PlayState;
            _freeSlots = new Queue<CardSlot>();
            _slots = new List<CardSlot>();
            Hand = new List<Card>();
            // Sets the hand's base position at once. Every later show or hide tween moves only Y,
            // to handPos.y plus an offset.
            handParent.transform.localPosition = handPos;
            EnlargeSlotPool();
            DisableHand();
        }

        private void Start()
        {
            // Takes input focus only when no other receiver holds it yet.
            if (InputManager.Instance.ActiveInputReceiver == null)
            {
                InputManager.Instance.SetInputReceiver(this);
            }
            
            // At each turn start the active state is forced over and reset to PlayState,
            // highlights are refreshed and inspect animations are cleared. At each turn end quest
            // countdowns advance.
            RunManager.OnTurnStartPermanentEvents.AddListener(ActiveStateForceOver);
            RunManager.OnTurnEndPermanentEvents.AddListener(CheckQuestCards);
            RunManager.OnTurnStartPermanentEvents.AddListener(UpdateHandUI);
            
            ResourceManager.Instance.AddResourceChangedListener(this);
            ResourceManager.Instance.AddMoneyChangedListener(this);
            ResourceManager.Instance.AddOfficerChangedListener(this);

            CityEventsManager.Instance.AddCityEventListener(this);
            RunManager.Instance.AddGameOverListener(this);
            
            InputManager.Instance.AddInputModuleChangedEvent(this);
            
            RunManager.OnTurnStartPermanentEvents.AddListener(FixCardInspectAnim);
            
            // SoundManager.Instance is registered for destroy, discard, gain and play, so it is
            // called back on each of these card events.
            AddCardDestroyListener(SoundManager.Instance);
            AddCardDiscardListener(SoundManager.Instance);
            AddCardGainListener(SoundManager.Instance);
            AddCardPlayListener(SoundManager.Instance);

        }

        /// <summary>
        /// Requires a non-empty hand, because SelectedCard takes the cursor index modulo
        /// Hand.Count.
        /// </summary>
        public GameObject GetSelectedGameObject()
        {
            return SelectedCard.gameObject;
        }

        public void OnUpButton()
        {
        }

        public void OnDownButton()
        {
        }

        /// <summary>
        /// Ends the inspect on the current card, steps the cursor back and starts the inspect on
        /// the new card. From index 0 with 4 cards it wraps to 3. It does nothing while the map is
        /// open, the hand is inactive or the hand is empty.
        /// </summary>
        public void OnLeftShoulder()
        {
            if (MapManager.Instance.Active) { return; }
            if (!Active) { return; }
            if (Hand.Count < 1) { return; }
            _activeState.OnInspectEnd(SelectedCard);
            _selectedCardIndex -= 1;
            if (_selectedCardIndex < 0) { _selectedCardIndex = Hand.Count - 1; }

            _activeState.OnCardInspecting(SelectedCard);
        }

        /// <summary>
        /// Steps forward without wrapping and lets the modulo in SelectedCard wrap: with 4 cards,
        /// index 3 becomes 4, which selects Hand[0].
        /// </summary>
        public void OnRightShoulder()
        {
            if (MapManager.Instance.Active) { return; }
            if (!Active) { return; }
            if (Hand.Count < 1) { return; }
            _activeState.OnInspectEnd(SelectedCard);
            _selectedCardIndex += 1;
            _activeState.OnCardInspecting(SelectedCard);
        }

        public void OnAButton()
        {
            if (MapManager.Instance.Active) { return; }
            if (!Active) { return; }
            if (Hand.Count < 1) { return; }
            _activeState.OnCardClicked(SelectedCard);
        }

        /// <summary>
        /// Needs no card, so unlike the other gamepad handlers it does not check for an empty hand.
        /// </summary>
        public void OnXButton()
        {
            if (MapManager.Instance.Active) { return; }
            if (!Active) { return; }
            _activeState.OnDoneButton();
        }

        /// <summary>
        /// Sets one of three highlights per card. Blocked is tested first, so it wins whenever
        /// PlayState rejects the card. Playable also needs the card's own Playable check and enough
        /// money for its cost. Every other card gets Default.
        /// </summary>
        public void UpdateHandUI()
        {
            foreach (Card card in Hand)
            {
                if (!PlayState.Playable(card, false))
                {
                    card.UpdateHighlight(CardHighlightState.Blocked);
                }
                else if (card.Playable() && ResourceManager.Instance.HaveMoney(card.GetCost()))
                {
                    card.UpdateHighlight(CardHighlightState.Playable);
                }
                else
                {
                    card.UpdateHighlight(CardHighlightState.Default);
                }
            }
        }

        public void EnableHand()
        {
            handParent.DOLocalMoveY(handPos.y + enabledHeight, hideAnimTime).SetEase(hideEase);
        }
        public void DisableHand()
        {
            handParent.DOLocalMoveY(handPos.y + disabledHeight, hideAnimTime).SetEase(hideEase);
        }

        public void HideHand()
        {
            handParent.DOLocalMoveY(handPos.y + hideHeight, hideAnimTime).SetEase(hideEase);
        }
        
        /// <summary>
        /// Lifts the card within its slot, scales it up and brings it forward by its hand index:
        /// index 2 gives z = -1.3, in front of the -1 used for highlighting. A card missing from
        /// Hand gets IndexOf -1, which gives z = -1.0.
        /// </summary>
        internal void SetSelected(CardSlot cardSlot)
        {
            SoundManager.Instance.PlayClip(clickSound, volumeMultiplier);
            Transform cardTransform = cardSlot.card.gameObject.transform;
            int handIndex = Hand.IndexOf(cardSlot.card);
            if (cardSlot.card is ISizeShower sizeShower)
            {
                sizeShower.ShowSize();
            }
            
            cardTransform.DOLocalMoveY(selectedHeight, selectAnimTime).SetEase(selectEase);
            cardTransform.DOLocalMoveZ((-handIndex * 0.1f - 1.1f), selectAnimTime).SetEase(selectEase);
            cardTransform.DOScale(Vector3.one * selectedScale, selectAnimTime).SetEase(selectEase);
        }

        /// <summary>
        /// Plays the inspect sound, shows the size of ISizeShower cards and raises the card to a
        /// fixed z of -1, in front of the slot layout.
        /// </summary>
        internal void SetHighlighted(CardSlot cardSlot)
        {
            SoundManager.Instance.PlayClip(inspectSound, volumeMultiplier);
            Transform cardTransform = cardSlot.card.gameObject.transform;
            if (cardSlot.card is ISizeShower sizeShower)
            {
                sizeShower.ShowSize();
            }
            
            cardTransform.DOLocalMoveY(highlightedHeight, highlightAnimTime).SetEase(highlightEase);
            cardTransform.DOLocalMoveZ(-1, highlightAnimTime).SetEase(highlightEase);
            cardTransform.DOScale(Vector3.one * highlightedScale, highlightAnimTime).SetEase(highlightEase);
        }

        /// <summary>
        /// Returns the card to its parent's origin at scale 1. Position and scale are tweened, but
        /// the rotation is reset at once.
        /// </summary>
        internal void SetDefault(CardSlot cardSlot)
        {
            Transform cardTransform = cardSlot.card.gameObject.transform;
            if (cardSlot.card is ISizeShower sizeShower)
            {
                sizeShower.HideSize();
            }
            cardTransform.DOLocalMoveY(0, returnAnimTime).SetEase(returnEase);
            cardTransform.DOLocalMoveZ(0, returnAnimTime).SetEase(returnEase);
            cardTransform.DOScale(Vector3.one, returnAnimTime).SetEase(returnEase);
            cardTransform.localEulerAngles = Vector3.zero;
        }

        /// <summary>
        /// Lays out every slot in _slots again by its list order. It runs after draws, removals,
        /// shuffles and destroys, so neighbours slide to close gaps or make room.
        /// </summary>
        internal void UpdateSlotsPosition()
        {
            int slotIndex = 0;
            foreach (CardSlot slot in _slots)
            {
                Vector3 nextCardPos = GetNextCardPos(slotIndex);
                Transform slotTransform = slot.gameObject.transform;
                slotTransform.DOLocalMoveX(nextCardPos.x, resizeAnimTime).SetEase(resizeEase);
                // Each later slot sits CardZDistance closer to the camera, so the right-hand
                // neighbour draws on top. The third slot (index 2) goes to z = -0.12.
                slotTransform.DOLocalMoveZ((-CardZDistance * (slotIndex + 1)), resizeAnimTime).SetEase(resizeEase);
                // The tilt from GetNextCardPos is packed in z and applied here, negated, as a
                // rotation about the Z axis.
                slotTransform.DOLocalRotate(-Vector3.forward * nextCardPos.z, resizeAnimTime);
                slotTransform.DOLocalMoveY(nextCardPos.y, resizeAnimTime).SetEase(resizeEase);
                ++slotIndex;
            }
        }

        /// <summary>
        /// Returns x, y and the tilt angle packed into z. The default of -1 means the last slot in
        /// _slots, the one just added. Example: maxCardsDistance 2, minCardsDistance 1,
        /// maxCardCountForUI 10 and 5 slots give spacing 1.5 and halfWidth 3, so x runs from -3 to
        /// 3, centred on the parent.
        /// </summary>
        private Vector3 GetNextCardPos(int slotIndex = -1)
        {
            if (slotIndex == -1)
            {
                slotIndex = _slots.Count - 1;
            }
            float spacing = Mathf.Lerp(maxCardsDistance, minCardsDistance, (float)_slots.Count / maxCardCountForUI);
            float halfWidth = (_slots.Count - 1) * spacing / 2f;
            float x = slotIndex * spacing - halfWidth;
            // For positive anglePivot this equals atan(x / anglePivot) in degrees, with the sign
            // of x: anglePivot 10 and x 10 give 45, and x -10 gives -45.
            float tilt = -Vector3.Angle((Vector3.up * anglePivot + Vector3.right * x), Vector3.right) + 90f;
            // Cards sag with the square of their tilt: a tilt of 45 with angleYModifier 1 gives y
            // = -2.025, while the centre card (tilt 0) stays at 0.
            float y = -Mathf.Abs(tilt * tilt) * angleYModifier * 0.001f;
            return new Vector3(x, y, tilt);
        }

        /// <summary>
        /// Slots outside _slots are ignored. That covers pooled slots, slots flying to the discard
        /// pile (DiscardCard drops them from _slots first) and deck-to-pile transfer slots, which
        /// never join _slots.
        /// </summary>
        public void OnCardClicked(CardSlot cardSlot)
        {
            if (!Active) { return; }
            if (!_slots.Contains(cardSlot)) { return; }
            _activeState.OnCardClicked(cardSlot);
        }

        public void OnCardInspect(CardSlot cardSlot)
        {
            if (!Active) { return; }
            if (!_slots.Contains(cardSlot)) { return; }
            _activeState.OnCardInspecting(cardSlot);
        }

        /// <summary>
        /// Skips the Active check, so a card can leave its inspect state even while the hand is
        /// disabled.
        /// </summary>
        public void OnCardInspectEnd(CardSlot cardSlot)
        {
            if (!_slots.Contains(cardSlot)) { return; }
            _activeState.OnInspectEnd(cardSlot);
        }

        public bool InHand(Card card)
        {
            return Hand.Contains(card);
        }

        private void RemoveFromHand(Card c)
        {
            Hand.Remove(c);
            HandChangedEvents();
        }

        /// <summary>
        /// Gain listeners are notified before hand-change listeners, and both run as soon as the
        /// draw begins, not when its tween ends.
        /// </summary>
        private void AddToHand(Card c)
        {
            Hand.Add(c);
            CardGainEvents(c);
            HandChangedEvents();
        }

        /// <summary>
        /// Animates a card from the deck position to the discard pile in a pooled slot that never
        /// joins _slots or Hand. Only one transfer runs at a time; others wait in
        /// _cardTransferQueue.
        /// </summary>
        public void TransferDeckToPile(Card card)
        {
            if (!_readyToTransferCard)
            {
                _cardTransferQueue.Add(card);
                return;
            }
            _readyToTransferCard = false;
            _transferringCard = card;
            card.UpdateCardUI();
            if (_freeSlots.Count < 1)
            {
                EnlargeSlotPool();
            }
            CardSlot slot = _freeSlots.Dequeue();
            slot.gameObject.SetActive(true);
            card.gameObject.SetActive(true);
            slot.SetCardToSlot(card);
            SetDefault(slot);
            // The slot starts at the deck's world position and then tweens to a fixed local target
            // that DiscardCard also uses.
            slot.transform.position = deckPos.transform.position;
            slot.transform.DOLocalMoveX(-16.21f, xTransferAnimTime).SetEase(xTransferCurve);
            slot.transform.DOLocalMoveY(-0.07f, yTransferAnimTime).SetEase(yTransferCurve);
            // The card enters the discard pile only when the tween completes. Until then it is in
            // neither the hand nor the pile, and GetData saves it as _transferringCard in discardQueue.
            slot.transform.DOLocalMoveZ(33f, zTransferAnimTime).SetEase(zTransferCurve).OnComplete(() =>
            {
                _readyToTransferCard = true;
                _transferringCard = null;
                DeckManager.Instance.AddCardToDiscardPile(card);
                slot.gameObject.SetActive(false);
                _freeSlots.Enqueue(slot);
                card.gameObject.SetActive(false);
                if (_cardTransferQueue.Count <= 0)
                {
                    return;
                }
                // TransferDeckToPile is called before the card leaves the queue. The ready flag is
                // already true here, so the call starts the transfer instead of queuing the card
                // again.
                Card nextCard = _cardTransferQueue[0];
                TransferDeckToPile(nextCard);
                _cardTransferQueue.Remove(nextCard);
            });
        }

        /// <summary>
        /// ignoreLimit defaults to true. With it false, the check counts cards in hand plus waiting
        /// cards, and a card already waiting is exempt: with maxCardCount 10, 8 in hand and 2
        /// waiting, a new card goes to the pile instead.
        /// </summary>
        public void AddCard(Card card, bool ignoreLimit = true)
        {
            if (!ignoreLimit && (CardCount + _cardAddQueue.Count) >= maxCardCount && !_cardAddQueue.Contains(card))
            {
                TransferDeckToPile(card);
                return;
            }
            if (!_readyToAddCard)
            {
                // Waiting cards are added later with ignoreLimit at its default of true.
                _cardAddQueue.Add(card);
                return;
            }
            _readyToAddCard = false;
            card.UpdateCardUI();
            if (_freeSlots.Count < 1)
            {
                EnlargeSlotPool();
            }
            CardSlot slot = _freeSlots.Dequeue();
            slot.gameObject.SetActive(true);
            card.gameObject.SetActive(true);
            slot.SetCardToSlot(card);
            slot.clickable = true;
            // The slot joins _slots before GetNextCardPos is called, so the default index -1
            // resolves to this slot and the spacing counts it.
            _slots.Add(slot);
            AddToHand(card);
            SetDefault(slot);
            // The slot starts at the deck's world position and tweens from there to its fan
            // position.
            slot.transform.position = deckPos.transform.position;
            var nextCardPos = GetNextCardPos();
            slot.transform.DOLocalMoveX(nextCardPos.x, xDrawAnimTime).SetEase(xDrawCurve);
            slot.transform.DOLocalMoveY(nextCardPos.y, yDrawAnimTime).SetEase(yDrawCurve);
            slot.transform.DOLocalRotate(-Vector3.forward * nextCardPos.z, rotateAnimTime).SetEase(rotateEase);
            // The Z target is the slot's current local z, so this tween holds z in place; its
            // duration sets when the draw completes. UpdateSlotsPosition then gives the slot its
            // layered z.
            slot.transform.DOLocalMoveZ(slot.transform.localPosition.z, zDrawAnimTime).SetEase(zDrawCurve).OnComplete(() =>
            {
                // Other slots make room only now, so they shift to the new spacing when the draw
                // completes rather than when it starts.
                UpdateSlotsPosition();
                _readyToAddCard = true;
                if (_cardAddQueue.Count <= 0)
                {
                    return;
                }
                Card nextCard = _cardAddQueue[0];
                AddCard(nextCard);
                _cardAddQueue.Remove(nextCard);
            });
        }

        /// <summary>
        /// Lets the active state react while card.Slot is still set, then returns the slot to the
        /// pool, clears both references and detaches the card from the reused slot. card.Slot must
        /// not be null. Hand and _slots are changed only if they still hold the card.
        /// </summary>
        public void RemoveCard(Card card)
        {
            _activeState.OnCardRemoved(card.Slot);
            if (_slots.Contains(card.Slot))
            {
                _slots.Remove(card.Slot);
            }
            _freeSlots.Enqueue(card.Slot);
            card.Slot.card = null;
            card.Slot.gameObject.SetActive(false);
            card.gameObject.SetActive(false);
            card.Slot = null;
            card.transform.SetParent(null);
            if (InHand(card))
            {
                RemoveFromHand(card);
            }
            UpdateSlotsPosition();
        }

        /// <summary>
        /// Takes a random non-quest card when card is null. played set to true skips the discard
        /// listeners and OnDiscard but keeps the animation. The slot and card leave _slots and Hand
        /// at once, and the card joins the discard pile only when the tween ends.
        /// </summary>
        public void DiscardCard(Card card = null, bool played = false)
        {
            if (CardCount < 1)
            {
                return;
            }
            if (card == null)
            {
                // A null card means discard a random card that is not a quest card; a hand of
                // quest cards alone discards nothing.
                var cards = Hand.FindCardsExclude(CardType.Quest);
                if (cards.Count < 1)
                {
                    return;
                }
                card = cards.PickRandom();
            }
            // A random pick can land on a sticky card that cannot be discarded; nothing is
            // discarded then, and no other card is tried.
            if (card.Sticky && !card.DiscardableSticky)
            {
                return;
            }
            card.Slot.clickable = false;
            CardSlot slot = card.Slot;
            _slots.Remove(slot);
            RemoveFromHand(card);
            card.GetComponent<Animator>().Play("Card-Played");
            if (!played)
            {
                CardDiscardEvents(card);
                card.OnDiscard();
            }
            slot.transform.DOLocalMoveX(-16.21f, xDiscardAnimTime).SetEase(xDiscardCurve);
            slot.transform.DOLocalMoveY(-0.07f, yDiscardAnimTime).SetEase(yDiscardCurve);
            slot.transform.DOLocalMoveZ(33f, zDiscardAnimTime).SetEase(zDiscardCurve).OnComplete(() =>
            {
                
                // Prevents a second entry for the same card in the discard pile.
                if (!DeckManager.Instance.DiscardPile.Contains(card))
                {
                    DeckManager.Instance.AddCardToDiscardPile(card);
                }
                SetDefault(card.Slot);
                // Card and slot have already left Hand and _slots, so RemoveCard here only
                // notifies the state, pools the slot and detaches the card.
                RemoveCard(card);
            });
        }

        /// <summary>
        /// A null card picks a random card from the whole hand, quest cards included, and stops if
        /// that card is sticky. A card passed in is not checked for Sticky here. The card stays in
        /// Hand and _slots; this method only makes its slot unclickable, runs its destroy hooks and
        /// animation, and notifies listeners.
        /// </summary>
        public void DestroyCard(Card card)
        {
            if (card == null)
            {
                if (CardCount < 1)
                {
                    return;
                }
                // Random.Range with int arguments excludes the upper bound, so the index runs from
                // 0 to CardCount - 1.
                card = Hand[Random.Range(0, CardCount)];
                if (card.Sticky)
                {
                    return;
                }
            }
            card.OnDestroyed();
            card.Slot.clickable = false;
            card.DestroyAnim();
            CardDestroyEvents(card);

            UpdateSlotsPosition();

        }

        /// <summary>
        /// Iterates over a copy because each discard removes a card from Hand. Each discard starts
        /// its own tween at once, without going through a queue, and sticky cards that cannot be
        /// discarded stay in hand.
        /// </summary>
        public void DiscardHand()
        {
            foreach (Card card in new List<Card>(Hand))
            {
                DiscardCard(card);
            }
        }

        /// <summary>
        /// Sticky cards are skipped unless stickyIncluded is true.
        /// </summary>
        public void DestroyHand(bool stickyIncluded = false)
        {
            foreach (Card card in new List<Card>(Hand))
            {
                if (stickyIncluded || !card.Sticky)
                {
                    DestroyCard(card);
                }
            }
        }

        /// <summary>
        /// Reorders only the on-screen slots; Hand keeps its order.
        /// </summary>
        public void ShuffleHand()
        {
            _slots.Shuffle();
            UpdateSlotsPosition();
        }

        public Card FindMostExpensiveCard(bool stickyIncluded = true)
        {
            return Hand.FindMostExpensiveCard(stickyIncluded);
        }

        public Card FindMostCheapestCard(bool stickyIncluded = true)
        {
            return Hand.FindMostCheapestCard(stickyIncluded);
        }

        /// <summary>
        /// The new turn button is interactable only while the hand is active. An active hand moves
        /// to the DisableHand height; an inactive one has its inspect animations cleared and is
        /// hidden.
        /// </summary>
        public void UpdateHandActive()
        {
            newTurnButton.interactable = Active;
            if (Active)
            {
                DisableHand();
            }
            else
            {
                FixCardInspectAnim();
                HideHand();
            }
        }

        /// <summary>
        /// Unlike ChangeState, this calls OnForceOver instead of OnStateOver and sets PlayState
        /// directly, without calling OnStateStart on it.
        /// </summary>
        public void ActiveStateForceOver()
        {
            _activeState.OnForceOver();
            _activeState = PlayState;
        }

        /// <summary>
        /// Runs at turn end. A quest card whose countdown is 1 is destroyed, and a lock icon flies
        /// from it to a red alert slot and then grants a red alert. Any other quest card counts
        /// down by 1. It iterates over a copy in case destroying a card changes Hand.
        /// </summary>
        private void CheckQuestCards()
        {
            foreach (var card in new List<Card>(Hand))
            {
                if (card.GetCardType() != CardType.Quest)
                {
                    continue;
                }
                QuestCard questCard = (QuestCard)card;
                if (questCard.GetCountdown() == 1)
                {
                    Vector3 cardScreenPos = UICam.WorldToScreenPoint(questCard.transform.position);
                    // The target is the redAlerts entry at the current permanent red alert count,
                    // so that count must be lower than the array's length.
                    Vector3 redAlertPos = PlayerUI.Instance.redAlerts[AlertManager.Instance.PermanentRedAlertCount].transform.position;
                    var go = Object.Instantiate(redAlertLock, canvas.transform);
                    var goChild = go.transform.GetChild(0);
                    go.transform.localScale = Vector3.zero;
                    go.transform.rotation = Quaternion.Euler(35, 35, 35);
                    go.transform.position = cardScreenPos;
                    go.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack);
                    go.transform.DORotate(new Vector3(0, 0, 0), 1f).SetEase(Ease.InOutBack);

                    go.transform.DOMoveZ(redAlertPos.z, 0.9f).SetEase(Ease.InOutQuad);
                    go.transform.DOMoveY(redAlertPos.y, 0.9f).SetEase(Ease.InOutQuad);
                    // The X move takes 1 s, longer than the 0.9 s Y and Z moves, so its completion
                    // callback starts only after the icon has arrived on every axis.
                    go.transform.DOMoveX(redAlertPos.x, 1f).SetEase(Ease.InOutQuad).OnComplete(() =>
                    {
                        goChild.transform.DOLocalMove(new Vector3(0, 80, 0), 0.15f).SetEase(Ease.InBack).OnComplete(() =>
                        {
                            go.transform.DOPunchPosition(new Vector3(0, -75f, 0), 0.25f, 0, 0f);
                        });
                        go.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
                        {
                            // The red alert is gained only after the icon has shrunk away, and the
                            // icon object is destroyed one second later.
                            AlertManager.Instance.GainRedAlert(RedAlertType.None, RedAlertReason.QuestCard);
                            Object.Destroy(go, 1f);
                        });
                    });
                    // The card is destroyed at once, while the icon animation is still running.
                    DestroyCard(questCard);
                }
                else
                {
                    questCard.DecreaseCountdown(1);
                }
            }
        }

        /// <summary>
        /// Does nothing if the state is already active; otherwise ends the old state before
        /// starting the new one.
        /// </summary>
        public void ChangeState(HandState state)
        {
            if (_activeState == state)
            {
                return;
            }
            _activeState.OnStateOver();
            _activeState = state;
            _activeState.OnStateStart();
        }

        /// <summary>
        /// Adds 20 inactive slots under handParent. Each slot's SlotManager is set to this manager,
        /// so slot clicks and inspects come back here.
        /// </summary>
        private void EnlargeSlotPool()
        {
            for (int index = 0; index < 20; ++index)
            {
                GameObject slotObject = Object.Instantiate(slotPrefab.gameObject, handParent);
                var slot = slotObject.GetComponent<CardSlot>();
                slot.SlotManager = this;
                _freeSlots.Enqueue(slot);
                slotObject.SetActive(false);
            }
        }

        /// <summary>
        /// Replaces Hand and adds each saved card through AddCard, so cards animate in one at a
        /// time from the deck. Quest cards ignore maxCardCount; other cards over it go to the
        /// discard pile. Saved discard-queue cards go straight into the discard pile without
        /// animation.
        /// </summary>
        public void Load(HandData data)
        {
            Hand = new List<Card>();
            foreach (var cData in data.hand)
            {
                var card = DeckManager.Instance.CreateCard(cData);
                AddCard(card, card is QuestCard);
            }

            foreach (var cData in data.addQueue)
            {
                var card = DeckManager.Instance.CreateCard(cData);
                AddCard(card, card is QuestCard);
            }

            foreach (var cData in data.discardQueue)
            {
                var card = DeckManager.Instance.CreateCard(cData);
                DeckManager.Instance.AddCardToDiscardPile(card);
            }
        }

        public void OnDataNull()
        {
        }

        /// <summary>
        /// Saves the hand, the cards still waiting to be drawn, and the cards still moving to the
        /// pile, the one in its move first.
        /// </summary>
        public HandData GetData()
        {
            // Quest cards store their countdown and other cards store 0; discard-queue entries
            // store only the id.
            var data = new HandData();
            foreach (var card in Hand)
            {
                data.hand.Add(new CardData() { id = card.GetId(), countdown = card is QuestCard questCard ? questCard.GetCountdown() : 0 });
            }
            
            foreach (var card in _cardAddQueue)
            {
                data.addQueue.Add(new CardData() { id = card.GetId(), countdown = card is QuestCard questCard ? questCard.GetCountdown() : 0 });
            }

            if (_transferringCard != null)
            {
                data.discardQueue.Add(new CardData() { id = _transferringCard.GetId() });
            }

            foreach (var card in _cardTransferQueue)
            {
                data.discardQueue.Add(new CardData() { id = card.GetId() });
            }

            return data;
        }

        /// <summary>
        /// Forces the active state over, empties the add queue so no waiting draw starts, and
        /// deactivates the whole hand object.
        /// </summary>
        public void OnGameOver()
        {
            ActiveStateForceOver();
            _cardAddQueue.Clear();
            handParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Resource, money, city event and officer changes can all change whether a card is
        /// playable, so each handler recomputes every highlight.
        /// </summary>
        public void OnResourcesChanged(CityResources resources)
        {
            UpdateHandUI();
        }

        public void OnMoneyChanged()
        {
            UpdateHandUI();
        }

        public void OnCityEventAction(CityEvent cityEvent)
        {
            UpdateHandUI();
        }

        public void OnOfficerChanged(int value)
        {
            UpdateHandUI();
        }

        /// <summary>
        /// Switching to mouse input ends any inspect left on the cards; switching to gamepad keeps
        /// them.
        /// </summary>
        public void OnInputModuleChanged(bool gamepadModeActive)
        {
            if (gamepadModeActive)
            {
                return;
            }
            FixCardInspectAnim();
        }

        /// <summary>
        /// Calls OnInspectEnd on the slot of every card in hand, not only on the inspected one.
        /// </summary>
        private void FixCardInspectAnim()
        {
            foreach (var card in Hand)
            {
                _activeState.OnInspectEnd(card.Slot);
            }
        }
    }
}
