/*
 * Implements the effects of individual cards and events as public methods that act on the game's
 * manager singletons: they change money, resources, scores and population, create or destroy
 * cards, end city events, and open pick or coin-flip panels. Most effects apply once, right away.
 * PowerMode, UndergroundManagement and SorryClimate instead turn on an effect that lasts until the
 * turn ends. Each one registers this component as a card-play or money-changed listener, raises a
 * static counter, and schedules a turn-end decrement of that counter. OnCardPlay and
 * OnMoneyChanged then run the matching handler only while its counter is above zero.
 */
using System.Collections.Generic;
using System.Linq;
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using CityEventSystem.BadConditions;
using CityEventSystem.BadConditions.Disasters;
using Classes;
using Enums;
using GridSystem;
using GridSystem.Structures;
using Interfaces;
using Managers;
using ScriptableObjects.CardInfos;
using UI;
using UI.UIPanels.UpgradePanel;
using UnityEngine;
using UnityEngine.Events;
using CityResources = Classes.CityResources;

namespace Events
{
    /// <summary>
    /// Card-play and money-changed callbacks come in through the two interfaces. The four counters
    /// are static, so every instance reads and writes the same values.
    /// </summary>
    public class CustomEvents : MonoBehaviour, ICardPlayEvent, IMoneyChangedEvent
    {
        /// <summary>
        /// Each of the three counters holds the number of uses of its effect still active this
        /// turn. The effect runs while the counter is above zero, and a second use in the same turn
        /// does not double it.
        /// </summary>
        private static int _powerMode;
        private static int _undergroundManagement;
        private static int _climate;
        /// <summary>
        /// The money baseline that SorryClimateHandler compares against to detect a drop.
        /// </summary>
        private static int _climateStartMoney;

        /// <summary>
        /// Registers with HandManager only once. The counters are zeroed only on that first
        /// registration, so later calls never wipe an effect that is already running.
        /// </summary>
        private void CardListenerHandler()
        {
            if (HandManager.Instance.HaveCardPlayListener(this))
            {
                return;
            }

            HandManager.Instance.AddCardPlayListener(this);
            _powerMode = 0;
            _undergroundManagement = 0;
        }

        /// <summary>
        /// Works the same way as CardListenerHandler, but for the money-changed listener and the
        /// climate counter.
        /// </summary>
        private void MoneyListenerHandler()
        {
            if (ResourceManager.Instance.HaveMoneyChangedListener(this))
            {
                return;
            }

            ResourceManager.Instance.AddMoneyChangedListener(this);
            _climate = 0;
        }

        /// <summary>
        /// Starts the climate effect, with the current money as the baseline. DecreaseClimate is
        /// queued for turn end so the effect lapses if money never drops.
        /// </summary>
        public void SorryClimate()
        {
            MoneyListenerHandler();
            _climateStartMoney = ResourceManager.Instance.Money;
            _climate += 1;
            RunManager.OnTurnEndEvents.AddListener(DecreaseClimate);
        }

        private static void DecreaseClimate()
        {
            _climate -= 1;
        }

        /// <summary>
        /// Runs on every money change while the effect is active. A rise or no change only moves
        /// the baseline up. For example, with a baseline of 10, money going to 12 makes 12 the new
        /// baseline, and a later drop to 11 triggers the effect. That drop gives industry score and
        /// costs environment. It also removes the turn-end decrement and applies it at once, so one
        /// drop ends one activation.
        /// </summary>
        private static void SorryClimateHandler()
        {
            if (ResourceManager.Instance.Money >= _climateStartMoney)
            {
                _climateStartMoney = ResourceManager.Instance.Money;
                return;
            }

            ResourceManager.Instance.AddScore(QuestScores.Industry);
            ResourceManager.Instance.SpendResource(CityResources.Environment);
            RunManager.OnTurnEndEvents.RemoveListener(DecreaseClimate);
            DecreaseClimate();
        }

        /// <summary>
        /// Each call queues its own anonymous turn-end decrement, so the counter returns to its
        /// earlier value when the turn ends.
        /// </summary>
        public void PowerMode()
        {
            CardListenerHandler();
            _powerMode += 1;
            RunManager.OnTurnEndEvents.AddListener(delegate { _powerMode -= 1; });
        }

        /// <summary>
        /// Gives one electricity for each Building card played while PowerMode is active, however
        /// many times PowerMode was used.
        /// </summary>
        private static void PowerModeHandler(Card card)
        {
            if (card.GetCardType() == CardType.Building)
            {
                ResourceManager.Instance.AddResource(CityResources.Electricity);
            }
        }

        public void UndergroundManagement()
        {
            CardListenerHandler();
            _undergroundManagement += 1;
            RunManager.OnTurnEndEvents.AddListener(delegate { _undergroundManagement -= 1; });
        }

        /// <summary>
        /// Only building cards whose resource line has negative water give electricity. Other cards
        /// are ignored.
        /// </summary>
        private void UndergroundManagementHandler(Card card)
        {
            if (card is not BuildingCard buildingCard)
            {
                return;
            }

            if (buildingCard.GetResource().water < 0)
            {
                ResourceManager.Instance.AddResource(CityResources.Electricity);
            }
        }

        /// <summary>
        /// Gives education score for each pair of active upgrades, with the count rounded down. For
        /// example, 5 upgrades give 2 times QuestScores.Education, and 1 upgrade gives nothing.
        /// </summary>
        public static void EfficiencyTest()
        {
            ResourceManager.Instance.AddScore(QuestScores.Education * Mathf.FloorToInt(UpgradeManager.Instance.ActiveUpgradeCount / 2f));
        }

        /// <summary>
        /// Grants one electricity plus one safety for each red alert. For example, 3 alerts give 3
        /// of each, and 0 alerts give nothing.
        /// </summary>
        public static void UnderPressure()
        {
            ResourceManager.Instance.AddResource((CityResources.Electricity + CityResources.Safety) * AlertManager.Instance.RedAlertCount);
        }

        /// <summary>
        /// Adds two random industry-set QBuilding cards to the hand, with each cost changed by -1.
        /// </summary>
        public static void PedalToMetal()
        {
            var icards = DeckManager.Instance.FindCards(CardSet.I).Where(c => c.CardType() == CardType.QBuilding).ToList();
            for (var i = 0; i < 2; i++)
            {
                Card card = DeckManager.Instance.CreateCard(icards.PickRandom().id);
                card.ChangeCostBy(-1, 0, 15);
                HandManager.Instance.AddCard(card);
            }
        }

        public static void RerollStarQuest()
        {
            GoalManager.Instance.ChangeGoal();
        }

        public static void SpawnBus()
        {
            EnvironmentManager.Instance.StartBusTour();
        }

        /// <summary>
        /// Sets one random disaster for each unit of value. A value of zero or less sets none.
        /// </summary>
        public static void GetRandomDisaster(int value = 1)
        {
            for (var i = 0; i < value; i++)
            {
                CityEventsManager.Instance.SetRandomDisaster();
            }
        }

        /// <summary>
        /// Changes the cost of every card in hand by value, passing 0 and 15 as the further
        /// arguments.
        /// </summary>
        public static void ChangeCostOfHandBy(int value)
        {
            foreach (Card card in HandManager.Instance.Hand)
            {
                card.ChangeCostBy(value, 0, 15);
            }
        }

        /// <summary>
        /// Counts placed buildings with the matching customId and grants that many electricity. For
        /// example, 3 such buildings give 3.
        /// </summary>
        public static void GetEleForEachTeslaCoil()
        {
            var teslaCoils = MapManager.Instance.PlacedBuildings.Where(b => b.customId == "tesla").ToList().Count;
            ResourceManager.Instance.AddResource(CityResources.Electricity * teslaCoils);
        }

        /// <summary>
        /// The cases are checked in order, so the &gt; -10 case only sees negative values.
        /// Environment 0 or above draws no cards, -1 to -9 draws one, and -10 or below draws three.
        /// </summary>
        public static void CapitalismHo()
        {
            switch (ResourceManager.Instance.Resources.environment)
            {
                case >= 0:
                    {
                        var drawCount = 0;
                        for (var i = 0; i < drawCount; i++)
                        {
                            DeckManager.Instance.DrawCard(true);
                        }

                        break;
                    }
                case > -10:
                    {
                        var drawCount = 1;
                        for (var i = 0; i < drawCount; i++)
                        {
                            DeckManager.Instance.DrawCard(true);
                        }

                        break;
                    }
                default:
                    {
                        var drawCount = 3;
                        for (var i = 0; i < drawCount; i++)
                        {
                            DeckManager.Instance.DrawCard(true);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Turns negative environment into population: -4 gives 4 population. Zero or positive
        /// environment returns with no change.
        /// </summary>
        public static void GainPopForEachNegativeEnv()
        {
            var env = ResourceManager.Instance.Resources.environment;
            if (env > -1)
            {
                return;
            }

            ResourceManager.Instance.AddPopulation(-env);
        }

        /// <summary>
        /// Destroys up to three of the cheapest cards in hand, never touching card id 2047. Each
        /// chosen card is taken out of the local candidate list, so the next pass picks a different
        /// one. The loop stops early once no candidate is returned.
        /// </summary>
        public static void LowEndBurner()
        {
            var candidates = new List<Card>(HandManager.Instance.Hand.Where(c => c.GetId() != 2047));
            for (var i = 0; i < 3; i++)
            {
                Card card = candidates.FindMostCheapestCard();

                if (card == null)
                {
                    break;
                }

                candidates.Remove(card);
                HandManager.Instance.DestroyCard(card);
            }
        }

        /// <summary>
        /// Adds 2 of whichever resource equals the minimum, checking water, then electricity, then
        /// environment, then safety. On a tie the first match in that order wins. It also registers
        /// a turn-start listener that adds 1 money each time it fires.
        /// </summary>
        public static void ImportCard()
        {
            ResourceManager resMan = ResourceManager.Instance;
            var mult = 2;

            if (resMan.Resources.water == resMan.Resources.Min())
            {
                resMan.AddResource(CityResources.Water * mult);
            }
            else if (resMan.Resources.electricity == resMan.Resources.Min())
            {
                resMan.AddResource(CityResources.Electricity * mult);
            }
            else if (resMan.Resources.environment == resMan.Resources.Min())
            {
                resMan.AddResource(CityResources.Environment * mult);
            }
            else
            {
                resMan.AddResource(CityResources.Safety * mult);
            }

            RunManager.OnTurnStartEvents.AddListener(delegate { resMan.AddMoney(1); });
        }

        /// <summary>
        /// Works like ImportCard but on the maximum resource. It spends 3 of that resource, pays 5
        /// money now, and registers the same turn-start +1 money listener.
        /// </summary>
        public static void ExportCard()
        {
            ResourceManager resMan = ResourceManager.Instance;
            var mult = 3;

            if (resMan.Resources.water == resMan.Resources.Max())
            {
                resMan.SpendResource(CityResources.Water * mult);
            }
            else if (resMan.Resources.electricity == resMan.Resources.Max())
            {
                resMan.SpendResource(CityResources.Electricity * mult);
            }
            else if (resMan.Resources.environment == resMan.Resources.Max())
            {
                resMan.SpendResource(CityResources.Environment * mult);
            }
            else
            {
                resMan.SpendResource(CityResources.Safety * mult);
            }

            RunManager.OnTurnStartEvents.AddListener(delegate { resMan.AddMoney(1); });
            resMan.AddMoney(5);
        }

        /// <summary>
        /// Picks from every card info, not only the deck. It keeps tourism-set building infos that
        /// are not sticky, then generates one of them in hand.
        /// </summary>
        public static void GenerateRandomTourismBuildingInHand()
        {
            CardInfo card = DeckManager.Instance.AllCards.Where(c => c is BuildingCardInfo && c.cardSet == CardSet.T && !c.sticky).ToList().PickRandom();
            DeckManager.Instance.GenerateCardInHand(card.id);
        }

        public static void GenerateRandomTourismCardInHand()
        {
            CardInfo card = DeckManager.Instance.AllCards.Where(c => c.cardSet == CardSet.T && !c.sticky).ToList().PickRandom();
            DeckManager.Instance.GenerateCardInHand(card.id);
        }

        public static void GenerateRandomEducationCardInHand()
        {
            CardInfo card = DeckManager.Instance.AllCards.Where(c => c.cardSet == CardSet.E && !c.sticky).ToList().PickRandom();
            DeckManager.Instance.GenerateCardInHand(card.id);
        }

        public static void GenerateRandomIndustryCardInHand()
        {
            CardInfo card = DeckManager.Instance.AllCards.Where(c => c.cardSet == CardSet.I && !c.sticky).ToList().PickRandom();
            DeckManager.Instance.GenerateCardInHand(card.id);
        }

        /// <summary>
        /// Does nothing if the education set is already active. Otherwise it adds five random
        /// QBuilding cards and two random action cards from the set to the deck, and offers a pick
        /// from the shuffled set list. It also adds card 4010, then marks the set unlocked so that
        /// a repeat call returns early.
        /// </summary>
        public static void UnlockEducationCards()
        {
            if (RunManager.Instance.ActiveSets.Any(s => s == CardSet.E))
            {
                return;
            }

            List<CardInfo> cards = DeckManager.Instance.FindCards(CardSet.E);
            List<CardInfo> actiCards = cards.Where(c => c is ActionCardInfo).ToList();
            List<CardInfo> buildCards = cards.Where(c => c is QBuildingCardInfo).ToList();

            for (var i = 0; i < 5; i++)
            {
                DeckManager.Instance.AddCardToDeck(DeckManager.Instance.CreateCard(buildCards.PickRandom().id));
            }

            for (var i = 0; i < 2; i++)
            {
                DeckManager.Instance.AddCardToDeck(DeckManager.Instance.CreateCard(actiCards.PickRandom().id));
            }

            cards.Shuffle();
            CardPickPanel.Instance.GetPick(cards, false);
            DeckManager.Instance.AddCardToDeck(DeckManager.Instance.CreateCard(4010));
            RunManager.Instance.UnlockSet(CardSet.E);
        }

        /// <summary>
        /// Works like UnlockEducationCards for the tourism set, but adds no extra fixed card.
        /// </summary>
        public static void UnlockTourismCards()
        {
            if (RunManager.Instance.ActiveSets.Any(s => s == CardSet.T))
            {
                return;
            }

            List<CardInfo> cards = DeckManager.Instance.FindCards(CardSet.T);
            List<CardInfo> actiCards = cards.Where(c => c is ActionCardInfo).ToList();
            List<CardInfo> buildCards = cards.Where(c => c is QBuildingCardInfo).ToList();

            for (var i = 0; i < 5; i++)
            {
                DeckManager.Instance.AddCardToDeck(DeckManager.Instance.CreateCard(buildCards.PickRandom().id));
            }

            for (var i = 0; i < 2; i++)
            {
                DeckManager.Instance.AddCardToDeck(DeckManager.Instance.CreateCard(actiCards.PickRandom().id));
            }

            cards.Shuffle();
            CardPickPanel.Instance.GetPick(cards, false);
            RunManager.Instance.UnlockSet(CardSet.T);
        }

        /// <summary>
        /// Works like UnlockEducationCards for the industry set. The fixed card added here is 4032.
        /// </summary>
        public static void UnlockIndustryCards()
        {
            if (RunManager.Instance.ActiveSets.Any(s => s == CardSet.I))
            {
                return;
            }

            List<CardInfo> cards = DeckManager.Instance.FindCards(CardSet.I);
            List<CardInfo> actiCards = cards.Where(c => c is ActionCardInfo).ToList();
            List<CardInfo> buildCards = cards.Where(c => c is QBuildingCardInfo).ToList();

            for (var i = 0; i < 5; i++)
            {
                DeckManager.Instance.AddCardToDeck(DeckManager.Instance.CreateCard(buildCards.PickRandom().id));
            }

            for (var i = 0; i < 2; i++)
            {
                DeckManager.Instance.AddCardToDeck(DeckManager.Instance.CreateCard(actiCards.PickRandom().id));
            }

            cards.Shuffle();
            CardPickPanel.Instance.GetPick(cards, false);
            DeckManager.Instance.AddCardToDeck(DeckManager.Instance.CreateCard(4032));
            RunManager.Instance.UnlockSet(CardSet.I);
        }

        /// <summary>
        /// On heads, gives one electricity. Tails is passed an empty event, so it does nothing.
        /// </summary>
        public static void SolarPowerPanel()
        {
            var onHeads = new UnityEvent();
            onHeads.AddListener(delegate { ResourceManager.Instance.AddResource(CityResources.Electricity); });
            CoinFlipPanel.Instance.SpinCoin(onHeads, new UnityEvent());
        }

        /// <summary>
        /// Ends an active fire. If there is no fire, draws a card instead.
        /// </summary>
        public static void FireFighting()
        {
            CityEventsManager mng = CityEventsManager.Instance;
            if (mng.Fire.Active)
            {
                mng.EndEvent(mng.Fire);
            }
            else
            {
                DeckManager.Instance.DrawCard(true);
            }
        }

        /// <summary>
        /// On heads, adds card 4032 to the hand. Tails does nothing.
        /// </summary>
        public static void OilWell()
        {
            var onHeads = new UnityEvent();
            var onTails = new UnityEvent();
            onHeads.AddListener(delegate { HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(4032)); });
            CoinFlipPanel.Instance.SpinCoin(onHeads, onTails);
        }

        public static void GasStation()
        {
            // The matches are copied to a list first, so destroying cards does not change the
            // collection being looped over. Each card with id 2043 is worth 1 money.
            List<Card> oilCards = HandManager.Instance.Hand.Where(c => c.GetId() == 2043).ToList();
            var amount = oilCards.Count;
            if (amount < 1)
            {
                return;
            }

            foreach (Card card in oilCards)
            {
                HandManager.Instance.DestroyCard(card);
            }

            ResourceManager.Instance.AddMoney(amount);
        }

        /// <summary>
        /// Takes 5 stacks off an active disease. If there is no disease, gives 1 money instead.
        /// </summary>
        public static void Cure()
        {
            CityEventsManager mng = CityEventsManager.Instance;
            if (mng.Disease.Active)
            {
                mng.Disease.DecreaseStack(5);
                return;
            }

            ResourceManager.Instance.AddMoney(1);
        }

        public static void GetFestivalPick()
        {
            CityEventsManager.Instance.GetFestivalPickScreen();
        }

        /// <summary>
        /// Pays 4 money now and registers a turn-start listener that spends 5 money each time it
        /// fires.
        /// </summary>
        public static void LoanActionCard()
        {
            ResourceManager resMan = ResourceManager.Instance;
            resMan.AddMoney(4);
            RunManager.OnTurnStartEvents.AddListener(delegate { resMan.SpendMoney(5); });
        }

        /// <summary>
        /// Integer division rounds down, so tourism 7 gives 3 money.
        /// </summary>
        public static void GainMoneyEqualToHalfTour()
        {
            ResourceManager resMan = ResourceManager.Instance;
            resMan.AddMoney(resMan.Scores.tourism / 2);
        }

        /// <summary>
        /// Puts a random D-set building card into the deck, not the hand.
        /// </summary>
        public static void GenerateRandomDClassBuildingToDeck()
        {
            List<CardInfo> dSetBuildings = DeckManager.Instance.FindCards(CardType.Building, CardSet.D);
            var card = dSetBuildings.PickRandom();
            DeckManager.Instance.GenerateCardInDeck(card.id);
        }

        /// <summary>
        /// Ends active organized crime. If there is none, gives one safety instead.
        /// </summary>
        public static void PoliceOperation()
        {
            CityEventsManager mng = CityEventsManager.Instance;
            if (mng.OrganizedCrime.Active)
            {
                mng.EndEvent(mng.OrganizedCrime);
            }
            else
            {
                ResourceManager.Instance.AddResource(CityResources.Safety);
            }
        }

        /// <summary>
        /// Ends an active drought event (the Draught field). If there is none, gives one water
        /// instead.
        /// </summary>
        public static void WaterSupply()
        {
            CityEventsManager mng = CityEventsManager.Instance;
            if (mng.Draught.Active)
            {
                mng.EndEvent(mng.Draught);
            }
            else
            {
                ResourceManager.Instance.AddResource(CityResources.Water);
            }
        }

        /// <summary>
        /// Adds twice the industry score as population. For example, industry 4 gives 8.
        /// </summary>
        public static void GainPopEqualToIndustryScore()
        {
            ResourceManager.Instance.AddPopulation(ResourceManager.Instance.Scores.industry * 2);
        }

        /// <summary>
        /// Gives one card per 5 education, capped at 5. For example, education 23 gives 4 cards and
        /// education 30 gives 5. The cards are random non-sticky action cards from the currently
        /// active sets. Random.Range with int arguments leaves out the upper bound, so the index
        /// stays inside the list.
        /// </summary>
        public static void SmartSolutions()
        {
            var cardCount = Mathf.FloorToInt(ResourceManager.Instance.Scores.education / 5f);
            cardCount = Mathf.Clamp(cardCount, 0, 5);
            List<CardInfo> cards = DeckManager.Instance.FindCards(CardType.Action).Where(c => RunManager.Instance.ActiveSets.Contains(c.cardSet) && !c.sticky).ToList();
            for (var i = 0; i < cardCount; i++)
            {
                HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(cards[Random.Range(0, cards.Count)].id));
            }
        }

        /// <summary>
        /// Opens the upgrade pick screen when the turn ends, not at once.
        /// </summary>
        public static void Invention()
        {
            RunManager.OnTurnEndEvents.AddListener(delegate { UpgradeManager.Instance.UpgradePickScreen(false); });
        }

        /// <summary>
        /// Chooses uniformly among active bad conditions that are not custom events. The chosen one
        /// is ended only if it is a Disaster; any other kind is left active, so the call can have
        /// no effect.
        /// </summary>
        public static void RemoveRandomNegativeCondition()
        {
            CityEventsManager eventsManager = CityEventsManager.Instance;
            List<CityEvent> conditions = eventsManager.ActiveEvents.Where(e => e is BadCondition && !e.customEvent).ToList();
            var conditionCount = conditions.Count;
            if (conditionCount < 1)
            {
                return;
            }

            if (conditions[Random.Range(0, conditionCount)] is Disaster disaster)
            {
                eventsManager.EndEvent(disaster);
            }
        }

        /// <summary>
        /// Copies the most expensive card in hand, changes the copy's cost by the given amount with
        /// 1 and 15 as the further arguments, and adds the copy to the hand.
        /// </summary>
        public static void CreateCopyOfMostExpensiveCardInHandAndDecreaseCost(int cost)
        {
            var id = HandManager.Instance.FindMostExpensiveCard(true).GetId();
            Card card = DeckManager.Instance.CreateCard(id);
            card.ChangeCostBy(cost, 1, 15);
            HandManager.Instance.AddCard(card);
        }

        public static void GainTwoEnvironmentBuilding()
        {
            // The && checks run left to right, so the cast to BuildingCardInfo only happens for
            // non-sticky Building-type infos. The filter keeps only those with positive
            // environment.
            var cards = DeckManager.Instance.AllCards.Where(c => c.CardType() is CardType.Building && !c.sticky && ((BuildingCardInfo)c).resources.environment > 0).ToList();

            for (var i = 0; i < 2; i++)
            {
                HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(cards.PickRandom().id));
            }
        }

        /// <summary>
        /// Unary minus applies before the division, and integer division rounds toward zero.
        /// Environment -7 gives 3 money. Environment 5 gives -2, which the clamp raises to 0.
        /// </summary>
        public static void GainMoneyForEachNegativeEnvironment()
        {
            var money = -ResourceManager.Instance.Resources.environment / 2;
            ResourceManager.Instance.AddMoney(Mathf.Clamp(money, 0, 5000));
        }

        #region ICardPlayEvent

        /// <summary>
        /// One card can trigger both handlers if both effects are active.
        /// </summary>
        public void OnCardPlay(Card card)
        {
            if (_powerMode > 0)
            {
                PowerModeHandler(card);
            }

            if (_undergroundManagement > 0)
            {
                UndergroundManagementHandler(card);
            }
        }

        #endregion

        #region IMoneyChangedEvent

        /// <summary>
        /// Money changes are ignored unless a climate activation is still running.
        /// </summary>
        public void OnMoneyChanged()
        {
            if (_climate > 0)
            {
                SorryClimateHandler();
            }
        }

        #endregion
    }
}
