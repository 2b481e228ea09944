/*
 * Keeps the player's draw deck and discard pile as lists of live card objects, creates those cards
 * from the CardInfo assets in allCards, and moves them between deck, discard pile and the
 * HandManager on the same GameObject. Draws take the front of the deck; when the deck is empty,
 * CheckDeck moves the whole discard pile back with a fly-over animation and reshuffles. Listeners
 * registered through the Add/Remove methods are notified whenever deck, pile or draws change. Turn
 * starts drive a countdown that offers quest picks, and population changes hand out crisis cards
 * at every 100-population threshold. GetData and Load save and restore both piles, the quest pools
 * and these counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classes;
using DG.Tweening;
using Enums;
using GridSystem.Structures;
using Interfaces;
using ModeSystem.Rules;
using Managers;
using SaveSystem;
using SaveSystem.DataTypes;
using ScriptableObjects;
using ScriptableObjects.CardInfos;
using UI.UIPanels.UpgradePanel;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CardSystem
{
    public class DeckManager : MonoBehaviour, IHaveData<DeckData>, IPopulationChangedEvent, IHaveRules<DeckRules>
    {
        /// <summary>
        /// Set in Awake by the first instance only, so a second DeckManager never replaces it.
        /// </summary>
        public static DeckManager Instance { get; private set; }

        /// <summary>
        /// Index 0 is the top card that DrawCard takes; the list is reshuffled on every
        /// AddCardToDeck.
        /// </summary>
        private List<Cards.Card> _deck;
        private List<Cards.Card> _discardPile;
        private HandManager _handManager;
        private List<IDeckChangedEvent> _deckChangedEvents = new List<IDeckChangedEvent>();
        private List<IDrawCardEvent> _drawCardEvents = new List<IDrawCardEvent>();
        private List<IDiscardPileChangedEvent> _pileChangedEvents = new List<IDiscardPileChangedEvent>();
        public bool DeckActive { get; private set; } = true;
        public bool CustomReqsActive { get; private set; } = true;
        public bool CardEventsActive { get; private set; } = true;

        /// <summary>
        /// Number of turn starts between quest offers; it is lowered after each offer and saved
        /// with the deck.
        /// </summary>
        [SerializeField] private int questCardDrawDays;
        /// <summary>
        /// Counts turn starts since the last quest offer and is reset to 0 when it reaches
        /// questCardDrawDays.
        /// </summary>
        private int _questCardController;
        [SerializeField] private StartingDeck startDeck;
        [SerializeField] private HandStartRule startRule;
        [SerializeField] private Cards.BuildingCard buildingCardPrefab;
        [SerializeField] private Cards.ActionCard actionCardPrefab;
        [SerializeField] private Cards.CrisisCard crisisCardPrefab;
        [SerializeField] private Cards.RoadCard roadCardPrefab;
        [SerializeField] private Cards.QuestCard questCardPrefab;
        [SerializeField] private Cards.QBuildingCard qBuildingCardPrefab;
        [SerializeField] private Cards.DemolitionCard demolitionCardPrefab;
        [SerializeField] private Cards.EndGameActionCard endGameActionCard;
        [SerializeField] private Cards.EndGameBuildingCard endGameBuildingCard;
        [SerializeField] private GameObject discardToDeckCard;
        [SerializeField] private GameObject deck;
        [SerializeField] private GameObject canvas;
        [SerializeField] private RectTransform discardPos;
        [SerializeField] private RectTransform deckPos;
        [SerializeField] private AnimationCurve cardScale;
        [SerializeField] private AnimationCurve cardPosYCurve;
        [SerializeField] private CardInfo[] allCards;
        /// <summary>
        /// Population at which the next crisis card is handed out; it rises by 100 each time one is
        /// given.
        /// </summary>
        private int _nextCrisisCardPopTarget = 100;
        /// <summary>
        /// Deck and DiscardPile return new lists, so callers can't reorder or resize the internal
        /// piles, though the card objects are shared.
        /// </summary>
        public List<Cards.Card> Deck => new List<Cards.Card>(_deck);
        public List<Cards.Card> DiscardPile => new List<Cards.Card>(_discardPile);
        public int CardCountInDeck => _deck.Count;
        public int CardCountInPile => _discardPile.Count;
        public List<CardInfo> AllCards => allCards.ToList();
        /// <summary>
        /// Quest cards that can still be offered; entries are removed by DeleteQuestCardFromPool
        /// and the list is refilled from _questCards when it runs low.
        /// </summary>
        public List<CardInfo> questCardsPool;
        /// <summary>
        /// Every quest card of sets B, C and D; this is the source used to refill questCardsPool.
        /// </summary>
        private List<CardInfo> _questCards;

        private void Awake()
        {
            if (Instance == null) Instance = this;
            _handManager = GetComponent<HandManager>();
            _deck = new List<Cards.Card>();
            _discardPile = new List<Cards.Card>();
            // Subscribes the quest countdown to every turn start for the life of this object.
            RunManager.OnTurnStartPermanentEvents.AddListener(DrawQuestCardController);
            _questCards = new List<CardInfo>(allCards.Where(c => c.CardType() == CardType.Quest && (c.cardSet == CardSet.B || c.cardSet == CardSet.D || c.cardSet == CardSet.C))).ToList();
            questCardsPool = new List<CardInfo>(_questCards);
        }

        private void Start()
        {
            // Registration happens in Start rather than Awake so ResourceManager.Instance is
            // already set up.
            ResourceManager.Instance.AddPopulationChangedListener(this);
        }

        public void AddDeckChangedListener(IDeckChangedEvent deckChangedEvent){
            _deckChangedEvents.Add(deckChangedEvent);
        }        
        public void RemoveDeckChangedListener(IDeckChangedEvent deckChangedEvent){
            _deckChangedEvents.Remove(deckChangedEvent);
        }

        /// <summary>
        /// Listeners run in registration order; removing one from inside its own callback would
        /// change the list during the foreach.
        /// </summary>
        private void DeckChangedEvents()
        {
            foreach (var deckChangedEvent in _deckChangedEvents)
            {
                deckChangedEvent.OnDeckChanged();
            }
        }

        public void AddDrawCardListener(IDrawCardEvent drawCardEvent){
            _drawCardEvents.Add(drawCardEvent);
        }        
        public void RemoveDrawCardListener(IDrawCardEvent drawCardEvent){
            _drawCardEvents.Remove(drawCardEvent);
        }        
        private void DrawCardEvents(Cards.Card card, bool additional = true)
        {
            foreach (var drawCardEvent in _drawCardEvents)
            {
                drawCardEvent.OnDrawCard(card, additional);
            }
        }

        public void AddDiscardPileChangedListener(IDiscardPileChangedEvent discardPileChangedEvent){
            _pileChangedEvents.Add(discardPileChangedEvent);
        }        
        public void RemoveDiscardPileChangedListener(IDiscardPileChangedEvent discardPileChangedEvent){
            _pileChangedEvents.Remove(discardPileChangedEvent);
        }        
        private void DiscardPileChangedEvents()
        {
            foreach (var discardPileChangedEvent in _pileChangedEvents)
            {
                discardPileChangedEvent.OnPileChanged();
            }
        }

        /// <summary>
        /// Refills the deck from the discard pile first if needed; if both are empty, nothing is
        /// drawn and no events fire.
        /// </summary>
        public void DrawCard(bool additional = true, bool ignoreLimit = true)
        {
            CheckDeck();
            if (_deck.Count < 1) return;
            DrawCard(_deck[0], additional, ignoreLimit);
        }

        /// <summary>
        /// The card goes to the hand before it leaves the deck, so deck-changed listeners already
        /// see it in hand when they run; draw listeners are told last.
        /// </summary>
        private void DrawCard(Cards.Card card, bool additional = true, bool ignoreLimit = true)
        {
            _handManager.AddCard(card, ignoreLimit);
            RemoveCardFromDeck(card);
            DrawCardEvents(card, additional);
        }

        /// <summary>
        /// Each iteration can trigger its own refill, so drawing more cards than the deck holds
        /// continues from the reshuffled discard pile until both are empty.
        /// </summary>
        public void DrawCard(int count, bool additional = true, bool ignoreLimit = true)
        {
            for (var i = 0; i < count; i++)
            {
                DrawCard(additional, ignoreLimit);
            }
        }

        /// <summary>
        /// Takes a random card of the given type from anywhere in the deck; unlike DrawCard, it
        /// doesn't refill an empty deck or notify draw listeners.
        /// </summary>
        public void DrawSpecifiedTypeCard(CardType type)
        {
            var cards = _deck.FindCards(type);
            if (cards.Count < 1) return;
            var card = cards[Random.Range(0, cards.Count)];
            RemoveCardFromDeck(card);
            _handManager.AddCard(card);
        }

        /// <summary>
        /// Same random pick by type as DrawSpecifiedTypeCard, but from the discard pile; only
        /// pile-changed listeners are notified.
        /// </summary>
        public void DrawSpecifiedTypeCardFromDiscardPile(CardType type)
        {
            var cards = _discardPile.FindCards(type);
            if (cards.Count < 1) return;
            var card = cards[Random.Range(0, cards.Count)];
            RemoveCardFromDiscardPile(card);
            _handManager.AddCard(card);
        }

        /// <summary>
        /// Without random, the card at index 0 of the pile is taken, which is the earliest card
        /// still in it.
        /// </summary>
        public void DrawCardFromDiscardPile(bool random = false)
        {
            if (_discardPile.Count < 1) return;
            var randomIndex = 0;
            if (random)
            {
                randomIndex = Random.Range(0, _discardPile.Count);
            }
            var card = _discardPile[randomIndex];
            _handManager.AddCard(card);
            RemoveCardFromDiscardPile(card);
        }

        /// <summary>
        /// The candidate list excludes sticky cards both in FindCards and in the Where filter, and
        /// is shuffled so the panel receives them in random order.
        /// </summary>
        public void GetCardPick(bool questReward = false)
        {
            var cards = FindCards(RunManager.Instance.ActiveSets, false);
            cards.Shuffle();
            CardPickPanel.Instance.GetPick(cards.Where(c=>!c.sticky).ToList(), questReward);
        }
        /// <summary>
        /// Runs only when the deck is empty and the pile is not; the positions are read up front
        /// because every animation closure uses them.
        /// </summary>
        private void CheckDeck()
        {
            var discardPosition = discardPos.position;
            var deckPosition = deckPos.position;
            if (_deck.Count > 0) return;
            if (_discardPile.Count < 1)return;
            foreach (var card in _discardPile)
            {
                // Each card gets its own random delay, duration, arc height and rotations, so the
                // cards fly to the deck staggered instead of all at once.
                var delay = Random.Range(.1f, .7f);
                var randomtime = Random.Range(.5f, .8f);
                var height = Random.Range(15f, 35f);
                var randomRot = Random.Range(0,45);
                var finalrot = Random.Range(-8,8);
                var go = Instantiate(discardToDeckCard, canvas.transform);
                // The visual starts above the discard slot, raised by height on y and z, and at
                // zero scale, so the punch scale makes it pop into view.
                go.transform.position = new Vector3(discardPosition.x, discardPosition.y+height, discardPosition.z+ height);
                go.transform.rotation = Quaternion.Euler(0, 0, randomRot);
                go.transform.localScale = Vector3.zero;
                go.transform.DOPunchScale(new Vector3(1, 1, 1), randomtime).SetEase(cardScale).SetDelay(delay);
                go.transform.DORotate(new Vector3(0,0,finalrot), randomtime*0.5f).SetEase(Ease.InBack).SetDelay(delay);
                go.transform.DOMoveX(deckPosition.x+ height, randomtime*.8f).SetDelay(delay);
                go.transform.DOMoveZ(deckPosition.z+ height, randomtime*.8f).SetDelay(delay);
                // The y move uses cardPosYCurve to give the flight an arc; on arrival the deck
                // rewinds any running tween and gets a small punch, and the visual is destroyed
                // after a further randomtime seconds.
                go.transform.DOMoveY(deckPosition.y+ height, randomtime).SetEase(cardPosYCurve).SetDelay(delay)
                    .OnComplete(() =>
                    {
                        deck.transform.DORewind(true);
                        deck.transform.DOPunchScale(new Vector3(.1f,.1f,.1f),.1f);
                        deck.transform.DOPunchRotation(new Vector3(finalrot,finalrot,finalrot),.1f);
                        Destroy(go, randomtime);
                    });
                // The real card is moved immediately; the animation is only a visual copy, so the
                // deck is usable before the animation ends.
                AddCardToDeck(card);
            }
            // The pile is cleared after the loop because AddCardToDeck doesn't remove cards from
            // it and the foreach must not change the list it iterates.
            _discardPile.Clear();
            DiscardPileChangedEvents();
            _deck.Shuffle();
        }

        private void ShuffleDeck()
        {
            _deck.Shuffle();
        }

        /// <summary>
        /// Builds the opening hand from startRule, then adds every CardToHand unlock reported by
        /// ProgressionManager.
        /// </summary>
        private void GenerateHand()
        {
            foreach (var cardGroupPart in startRule.cardGroupParts)
            {
                // Random parts pick cardCount ids with replacement, so one id can appear several
                // times; fixed parts add each listed id exactly once.
                if (cardGroupPart.random)
                {
                    for (var j = 0; j < cardGroupPart.cardCount; j++)
                    {
                        var index = UnityEngine.Random.Range(0, cardGroupPart.cards.Length);
                        var id = cardGroupPart.cards[index];
                        _handManager.AddCard(CreateCard(FindCardInfo(id)));
                    }
                }
                else
                {
                    foreach (var id in cardGroupPart.cards)
                    {
                        _handManager.AddCard(CreateCard(FindCardInfo(id)));
                    }
                }
            }

            var cardsToHand = ProgressionManager.Instance.GetUnlockedList(-1).Where(m => m.type == UnlockType.CardToHand);
            foreach (var unlock in cardsToHand)
            {
                _handManager.AddCard(CreateCard(unlock.value));
            }
        }

        /// <summary>
        /// Each startDeck entry is an (id, count) pair in x and y; for example (5, 3) adds three
        /// copies of card 5. Cards are added straight to _deck, so no deck-changed event fires, and
        /// the deck is shuffled once at the end.
        /// </summary>
        private void GenerateDeck()
        {
            foreach (var part in startDeck.cardInfo)
            {
                for (var i = 0; i < part.y; i++)
                {
                    _deck.Add(CreateCard(FindCardInfo(part.x)));
                }
            }
            ShuffleDeck();
        }

        /// <summary>
        /// Each copy goes through AddCardToDeck, so the deck is reshuffled and listeners notified
        /// once per copy.
        /// </summary>
        public void GenerateCardInDeck(int id, int count = 1)
        {
            for (var i = 0; i < count; i++)
            {
                AddCardToDeck(CreateCard(FindCardInfo(id)));
            }
        }

        public void GenerateCardInHand(int id, int count = 1)
        {
            for (var i = 0; i < count; i++)
            {
                _handManager.AddCard(CreateCard(FindCardInfo(id)));
            }
        }

        public Structure FindStructure(int id)
        {
            // Searches only BuildingCardInfo entries and returns the first structure of the match;
            // First throws if no building card has this id.
            return ((BuildingCardInfo)allCards.ToList().Where(c => c is BuildingCardInfo).ToList().First(c => c.id == id)).structures[0];
        }

        public CardInfo FindCardInfo(int id)
        {
            // Throws InvalidOperationException when no card in allCards has the id.
            return allCards.First(t => t.id == id);
        }

        public List<CardInfo> FindCards(CardType type)
        {
            return allCards.FindCards(type);
        } 
        public List<CardInfo> FindCards(CardSet set, bool stickyInclude = false)
        {
            return allCards.FindCards(set, stickyInclude);
        }

        public List<CardInfo> FindCards(List<CardSet> sets, bool stickyInclude = false)
        {
            return allCards.FindCards(sets, stickyInclude);
        }

        public List<CardInfo> FindCards(CardType type, CardSet set)
        {
            return allCards.FindCards(type, set);
        }
        /// <summary>
        /// Removes the card from whichever pile holds it, firing that pile's event, then hands
        /// destruction to the HandManager.
        /// </summary>
        public void DestroyCard(Cards.Card card)
        {
            if (_deck.Contains(card)) RemoveCardFromDeck(card);
            if (_discardPile.Contains(card)) RemoveCardFromDiscardPile(card);
            _handManager.DestroyCard(card);
        }

        public void AddCardToDeck(Cards.Card card)
        {
            _deck.Add(card);
            // Detaching from its parent keeps a card that came from the hand or the pile from
            // staying under that hierarchy.
            card.gameObject.transform.SetParent(null);
            ShuffleDeck();
            DeckChangedEvents();
        }

        public void RemoveCardFromDeck(Cards.Card card)
        {
            _deck.Remove(card);
            DeckChangedEvents();
        }

        public void RemoveRandomCardFromDeck()
        {
            // Sticky cards are never removed by this method.
            var card = _deck.Where(c => !c.Sticky).ToList().PickRandom();
            RemoveCardFromDeck(card);
        }

        public void AddCardToDiscardPile(Cards.Card card)
        {
            // Quest cards never enter the discard pile; they are dropped silently and no event
            // fires.
            if (card is Cards.QuestCard) return;
            _discardPile.Add(card);
            card.gameObject.transform.SetParent(null);
            DiscardPileChangedEvents();
        }

        public void RemoveCardFromDiscardPile(Cards.Card card)
        {
            _discardPile.Remove(card);
            DiscardPileChangedEvents();
        }

        /// <summary>
        /// Moves one random card from the pile to the deck; the deck's shuffle places it at a
        /// random position.
        /// </summary>
        public void TransferCardDiscardPileToDeck()
        {
            if (_discardPile.Count < 1) return;
            var card = _discardPile[Random.Range(0, _discardPile.Count)];
            RemoveCardFromDiscardPile(card);
            AddCardToDeck(card);
        }

        public Cards.Card CreateCard(int id)
        {
            return CreateCard(FindCardInfo(id));
        }

        public Cards.Card CreateCard(CardData cardData)
        {
            // The asset is cloned before countdown is written, so the shared CardInfo in allCards
            // keeps its own value.
            var info = Instantiate(FindCardInfo(cardData.id));
            if (info is QuestCardInfo qCardInfo)
            {
                qCardInfo.countdown = cardData.countdown;
            }

            return CreateCard(info);
        }

        /// <summary>
        /// Any type not listed, such as Quest, falls through to the default case and becomes a
        /// quest card.
        /// </summary>
        private Cards.Card CreateCard(CardInfo cardInfo)
        {
            switch (cardInfo.CardType())
            {
                case CardType.Building:
                    return CreateBuildingCard(cardInfo);
                case CardType.Road:
                    return CreateRoadCard(cardInfo);
                case CardType.Action:
                    return CreateActionCard(cardInfo);
                case CardType.QBuilding:
                    return CreateQBuildingCard(cardInfo);
                case CardType.Demolition:
                    return CreateDemolitionCard(cardInfo);
                case CardType.EndGameAction:
                    return CreateEndGameActionCard(cardInfo);
                case CardType.EndGameBuilding:
                    return CreateEndGameBuildingCard(cardInfo);
                case CardType.Crisis:
                    return CreateCrisisCard(cardInfo);
                default:
                    return CreateQuestCard(cardInfo);
            }
        }

        /// <summary>
        /// Each creator follows the same steps: instantiate the prefab, clone the CardInfo so
        /// per-card changes don't touch the asset, initialize the card from the clone, and return
        /// it inactive.
        /// </summary>
        private Cards.Card CreateBuildingCard(CardInfo cardInfo)
        {
            var card = Instantiate(buildingCardPrefab.gameObject).GetComponent<Cards.BuildingCard>();
            var info = Instantiate(cardInfo);
            card.InitializeCard(info);
            card.gameObject.SetActive(false);
            return card;
        }

        private Cards.Card CreateActionCard(CardInfo cardInfo)
        {
            var card = Instantiate(actionCardPrefab.gameObject).GetComponent<Cards.ActionCard>();
            var info = Instantiate(cardInfo);
            card.InitializeCard(info);
            card.gameObject.SetActive(false);
            return card;
        }
        
        private Cards.Card CreateCrisisCard(CardInfo cardInfo)
        {
            var card = Instantiate(crisisCardPrefab.gameObject).GetComponent<Cards.CrisisCard>();
            var info = Instantiate(cardInfo);
            card.InitializeCard(info);
            card.gameObject.SetActive(false);
            return card;
        }

        private Cards.Card CreateRoadCard(CardInfo cardInfo)
        {
            var card = Instantiate(roadCardPrefab.gameObject).GetComponent<Cards.RoadCard>();
            var info = Instantiate(cardInfo);
            card.InitializeCard(info);
            card.gameObject.SetActive(false);
            return card;
        }

        private Cards.Card CreateQuestCard(CardInfo cardInfo)
        {
            var card = Instantiate(questCardPrefab.gameObject).GetComponent<Cards.QuestCard>();
            var info = Instantiate(cardInfo);
            card.InitializeCard(info);
            card.gameObject.SetActive(false);
            return card;
        }

        private Cards.Card CreateEndGameActionCard(CardInfo cardInfo)
        {
            var card = Instantiate(endGameActionCard.gameObject).GetComponent<Cards.EndGameActionCard>();
            var info = Instantiate(cardInfo);
            card.InitializeCard(info);
            card.gameObject.SetActive(false);
            return card;
        }
        
        private Cards.Card CreateEndGameBuildingCard(CardInfo cardInfo)
        {
            var card = Instantiate(endGameBuildingCard.gameObject).GetComponent<Cards.EndGameBuildingCard>();
            var info = Instantiate(cardInfo);
            card.InitializeCard(info);
            card.gameObject.SetActive(false);
            return card;
        }
        
        private Cards.Card CreateQBuildingCard(CardInfo cardInfo)
        {
            var card = Instantiate(qBuildingCardPrefab.gameObject).GetComponent<Cards.QBuildingCard>();
            var info = Instantiate(cardInfo);
            card.InitializeCard(info);
            card.gameObject.SetActive(false);
            return card;
        }

        private Cards.Card CreateDemolitionCard(CardInfo cardInfo)
        {
            var card = Instantiate(demolitionCardPrefab.gameObject).GetComponent<Cards.DemolitionCard>();
            var info = Instantiate(cardInfo);
            card.InitializeCard(info);
            card.gameObject.SetActive(false);
            return card;
        }

        /// <summary>
        /// The pop argument is ignored; CrisisCardController reads the current population from
        /// ResourceManager instead.
        /// </summary>
        public void OnPopulationChanged(int pop)
        {
            CrisisCardController();
        }

        /// <summary>
        /// At most one crisis card is given per call: if population jumps from 90 to 250, one card
        /// is given and the target moves to 200, and a second comes only on the next population
        /// change.
        /// </summary>
        private void CrisisCardController()
        {
            if (ResourceManager.Instance.Population < _nextCrisisCardPopTarget) return;
            _nextCrisisCardPopTarget += 100;
            var card = FindCards(CardType.Crisis).PickRandom();
            HandManager.Instance.AddCard(CreateCard(card));
        }

        /// <summary>
        /// With questCardDrawDays at 8, the seventh turn start after a reset leaves the counter at
        /// 7 and returns, and the eighth offers a pick and resets the counter to 0.
        /// </summary>
        private void DrawQuestCardController()
        {
            _questCardController++;
            if (_questCardController != questCardDrawDays)return;
            _questCardController = 0;
            // Refills from the full quest list once fewer than three quest cards remain.
            if (questCardsPool.Count < 3)questCardsPool = new List<CardInfo>(_questCards);
            // The panel gets a shuffled copy, so the shuffle doesn't reorder questCardsPool
            // itself.
            var pool = new List<CardInfo>(questCardsPool);
            pool.Shuffle();
            CardPickPanel.Instance.GetQuestPick(pool);
            // Shortens the interval by one per offer down to a floor of 5: 8 becomes 7, and 5
            // stays 5.
            questCardDrawDays = Mathf.Clamp(questCardDrawDays - 1, 5, questCardDrawDays);
        }

        public void DeleteQuestCardFromPool(int id)
        {
            // Only the first matching entry is removed; an id not in the pool is ignored.
            var questCard = questCardsPool.FirstOrDefault(q => q.id == id);
            if (questCard == null)return;
            questCardsPool.Remove(questCard);
        }
        
        public bool CanSave()
        {
            // Returns true while the quest countdown is running and false right after a reset to
            // 0.
            return _questCardController != 0;
        }

        /// <summary>
        /// Cards are rebuilt by id only, and each AddCardToDeck reshuffles, so the saved deck order
        /// is not kept; deck-changed and pile-changed listeners fire once per card.
        /// </summary>
        public void Load(DeckData data)
        {
            _deck = new List<Cards.Card>();
            foreach (var c in data.deck) AddCardToDeck(CreateCard(c.id));
            _discardPile = new List<Cards.Card>();
            // AddCardToDiscardPile drops quest cards, so any quest card in the saved pile does not
            // come back.
            foreach (var c in data.pile) AddCardToDiscardPile(CreateCard(c.id));

            _questCards = new List<CardInfo>();
            // First throws if a saved id is missing from allCards.
            foreach (var c in data.questCards) _questCards.Add(allCards.First(card => card.id == c.id));
            questCardsPool = new List<CardInfo>();
            foreach (var c in data.questCardsPool) questCardsPool.Add(allCards.First(card => card.id == c.id));

            _nextCrisisCardPopTarget = data.nextCrisisCardPopTarget;
            questCardDrawDays = data.questCardDrawDay;
            _questCardController = data.questCardDrawController;
        }

        /// <summary>
        /// Used when no save exists: the starting hand is dealt before the starting deck is built.
        /// </summary>
        public void OnDataNull()
        {
            GenerateHand();
            GenerateDeck();
        }

        /// <summary>
        /// Only card ids are written, so per-card state such as a quest countdown is not part of
        /// this data.
        /// </summary>
        public DeckData GetData()
        {
            var data = new DeckData();
            foreach (var card in _deck)
            {
                data.deck.Add(new CardData { id = card.GetId() });
            }

            foreach (var card in _discardPile)
            {
                data.pile.Add(new CardData { id = card.GetId() });
            }

            foreach (var card in _questCards)
            {
                data.questCards.Add(new CardData { id = card.id });
            }

            foreach (var card in questCardsPool)
            {
                data.questCardsPool.Add(new CardData { id = card.id });
            }

            data.questCardDrawDay = questCardDrawDays;
            data.nextCrisisCardPopTarget = _nextCrisisCardPopTarget;
            data.questCardDrawController = _questCardController;
            return data;
        }

        /// <summary>
        /// Copies the mode's three flags; the flags are only exposed here through properties.
        /// </summary>
        public void SetRule(DeckRules rule)
        {
            DeckActive = rule.deckActive;
            CustomReqsActive = rule.customReqsActive;
            CardEventsActive = rule.cardEventsActive;
        }
    }
}
