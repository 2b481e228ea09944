/*
 * Runs a chain of star quests. At Awake each GoalInfo asset becomes a CityGoal. From the
 * configured start turn, one goal of the current star level is picked at random, announced and
 * activated. Control checks the active goal and, on success, SetDone disables it, hands out the
 * level's reward, raises CurrentLevel and activates a goal of the next level. Each start or
 * completion notifies the registered IStarQuestEvent listeners. Progress is saved as level, goal
 * id and the goal's own value, with level 0 meaning no quest has started yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardSystem;
using CityEventSystem;
using CityEventSystem.CityGoals;
using Classes;
using Enums;
using Interfaces;
using ModeSystem.Rules;
using SaveSystem.DataTypes;
using ScriptableObjects;
using ScriptableObjects.CardInfos;
using ScriptableObjects.CityEvents;
using UI.UIPanels;
using UI.UIPanels.UpgradePanel;
using UnityEngine;
using UnityEngine.Events;
using CardPickPanel = UI.UIPanels.UpgradePanel.CardPickPanel;

namespace Managers
{
	public class GoalManager : MonoBehaviour, IHaveData<GoalData>, IHaveRules<StarQuestRules>
	{
		[SerializeField] private TitleAndText newQuestReadyText;
		[SerializeField] GoalInfo[] infos;
		[SerializeField] private TitleAndText reward1;
		[SerializeField] private TitleAndText reward2;
		[SerializeField] private TitleAndText reward3;
		[SerializeField] private TitleAndText reward4;
		[SerializeField] private TitleAndText reward5;

		[SerializeField] private ParticleSystem starParticle;
		
		/// <summary>
		/// First turn on which StartStarQuests picks a goal; SetRule overwrites this default of 10.
		/// </summary>
		private int _goalsStartDay = 10;
		/// <summary>
		/// Star level of the next reward to give; it starts at 1 and goes past 5 once the fifth
		/// reward has been given.
		/// </summary>
		public int CurrentLevel { get; private set; } = 1;
		public static GoalManager Instance { get; private set; }
		private readonly List<CityGoal> _goals = new List<CityGoal>();

		public bool GoalsActive { get; private set; }
		public CityGoal ActiveGoal { get; private set; }

		private readonly List<IStarQuestEvent> _starQuestEvents = new List<IStarQuestEvent>();

		public void AddGoalListener(IStarQuestEvent goalEvent)
		{
			_starQuestEvents.Add(goalEvent);
		}

		public void RemoveGoalListener(IStarQuestEvent goalEvent)
		{
			_starQuestEvents.Remove(goalEvent);
		}

		private void GoalDoneEvents()
		{
			// Iterates over a copy so a listener may add or remove itself inside OnGoalDone
			// without breaking the loop.
			foreach (var goalEvent in new List<IStarQuestEvent>(_starQuestEvents))
			{
				goalEvent.OnGoalDone();
			}
		}
		
		/// <summary>
		/// Stars 1, 2, 3 and 5 have their own reward texts; every other star, including 4 and the
		/// star-6 goals chosen in SetDone, uses reward4. ActiveGoal must be set before this is
		/// called.
		/// </summary>
		public string GetCurrentRewardInfo()
		{
			switch (ActiveGoal.Star)
			{
				case 1:
					return reward1.text.ToString();
				
				case 2:
					return reward2.text.ToString();
				
				case 3:
					return reward3.text.ToString();
				
				case 5:
					return reward5.text.ToString();
				
				default:
					return reward4.text.ToString();
			}
		}
		
		private void Awake()
		{
			if (Instance == null) 
			{
				Instance = this;
			}

			foreach (var info in infos)
			{
				_goals.Add(CreateGoal(info));
			}
		}

		private void StartStarQuests()
		{
			// Runs on each turn start while subscribed; before the start day it returns and waits
			// for a later turn.
			if (RunManager.Instance.ActiveTurn < _goalsStartDay)
			{
				return;
			}
			
			var goal = _goals.Where(g => g.Star == CurrentLevel).ToList().PickRandom();
			ActiveGoal = goal;
			MessageManager.Instance.ShowButtonStarMessage(newQuestReadyText.title, ActiveGoal.Description);
			ActiveGoal.Activate();
			
			// Unsubscribing makes the first quest start only once; later goals come from SetDone
			// and ChangeGoal.
			RunManager.OnTurnStartPermanentEvents.RemoveListener(StartStarQuests);
			GoalDoneEvents();
		}

		public void ChangeGoal()
		{
			// After the fifth reward the finished goal stays disabled and is not rerolled.
			if (ActiveGoal == null || CurrentLevel > 5) return;
			
			// Candidates share the active goal's star but not its Id, so with only one goal at
			// that star the method returns and keeps the current goal active.
			var currentPossibleGoals = _goals.Where(g => g.Star == ActiveGoal.Star && g.Id != ActiveGoal.Id).ToList();
			
			if (currentPossibleGoals.Count < 1) return;
			
			ActiveGoal.Disable();
			
			var goal = currentPossibleGoals.PickRandom();
			ActiveGoal = goal;
			MessageManager.Instance.ShowButtonStarMessage(newQuestReadyText.title, ActiveGoal.Description);
			ActiveGoal.Activate();
			
			
		}

		public void SetDone()
		{
			ActiveGoal.Disable();

			var unlock = true;
			
			// At level 4 with no set unlocked the reward is withheld and CurrentLevel stays at 4.
			if (CurrentLevel == 4 && !RunManager.Instance.AnySetUnlocked())
			{
				//Cannot give Set Unlock goal
				unlock = false;
			}
			
			if (unlock)
			{
				GetReward();
				CurrentLevel++;
			}
			
			// Past level 5 no new goal is chosen, and ActiveGoal keeps pointing to the finished,
			// disabled goal, which GetData then saves.
			if (CurrentLevel > 5)
			{
				GoalDoneEvents();
				return;
			}

			// Example: at level 4 with no set unlocked, goalLevel is 6 and a star-6 goal is
			// activated; finishing the first quest instead raises CurrentLevel to 2 and goalLevel
			// is 2.
			var goalLevel = !unlock ? 6 : CurrentLevel;
			
			var goal =  _goals.Where(g => g.Star == goalLevel).ToList().PickRandom();
			ActiveGoal = goal;
			
			// The flag is kept on the goal itself, so a goal that is picked again does not show
			// its popup a second time.
			if (!ActiveGoal.messageShowed)
			{
				ActiveGoal.messageShowed = true;
				MessageManager.Instance.ShowButtonStarMessage(newQuestReadyText.title, ActiveGoal.Description);
			}

			ActiveGoal.Activate();
			
			GoalDoneEvents();
		}
		
		/// <summary>
		/// The star particles are emitted on every check, whether or not the goal completed.
		/// </summary>
		public void Control()
		{
			if (ActiveGoal.Control())
			{
				SetDone();
			}
			starParticle.Emit(15);
		}
		
		/// <summary>
		/// Chooses the goal class by goalType; any type not listed falls back to PopGoal.
		/// </summary>
		private static CityGoal CreateGoal(GoalInfo info)
		{
			switch (info.goalType)
			{
				case GoalType.Population:
					return new PopGoal(info);
				
				case GoalType.CardPlay:
					return new CardPlayGoal(info);
				
				case GoalType.Resource:
					return new ResourceGoal(info);
				
				case GoalType.Objective:
					return new ObjectiveGoal(info);
				
				case GoalType.PositiveBonus:
					return new PositiveBonusGoal(info);
				
				case GoalType.NegativeBonus:
					return new NegativeBonusGoal(info);
				
				case GoalType.CardDestroy:
					return new DestroyGoal(info);
				
				case GoalType.CardDiscard:
					return new DiscardGoal(info);
				
				case GoalType.Overbuild:
					return new OverbuildGoal(info);
				
				case GoalType.Button:
					return new ButtonGoal(info);
				
				case GoalType.Festival:
					return new FestivalGoal(info);
				
				case GoalType.Upgrade:
					return new UpgradeGoal(info);	
					
				case GoalType.ComboPlay:
					return new SingleDayCardPlayGoal(info);	
					
				case GoalType.UnlockSet:
					return new UnlockResourceGoal(info);	
					
				default:
					return new PopGoal(info);
			}
		}
		
		/// <summary>
		/// Called from SetDone before CurrentLevel is raised, so it pays the level just finished;
		/// levels outside 1 to 5 give nothing.
		/// </summary>
		public void GetReward()
		{
			switch (CurrentLevel)
			{
				case 1:
					CityEventsManager.Instance.GetFestivalPickScreen(false);
					HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(2055), true);
					break;
				
				case 2:
					UpgradeManager.Instance.UpgradePickScreen(false);
					break;
				
				case 3:
					ResourceManager.Instance.AddResource(CityResources.One*2);
					var goalCards = DeckManager.Instance.FindCards(CardType.Quest).Where(c =>
					{
						switch (c.cardSet)
						{
							case CardSet.E:
							case CardSet.I:
							case CardSet.T:
								return true;
							default:
								return false;
						}
					}).ToList();
					
					CardPickPanel.Instance.GetQuestPick(goalCards);
					DeckManager.Instance.questCardsPool.AddRange(goalCards);
					break;
				
				case 4:
					HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(2038), true);
					break;
					
				case 5:
					// The end-game building comes only from the run's active sets, and its set is
					// stored as the run's end-game set.
					var endGamecards = DeckManager.Instance.FindCards(CardType.EndGameBuilding).Where(c => RunManager.Instance.ActiveSets.Contains(c.cardSet)).ToList();
					var card = endGamecards.PickRandom();
					HandManager.Instance.AddCard(DeckManager.Instance.CreateCard(card.id), true);
					RunManager.Instance.activeEndGameSet = card.cardSet;
					break;
			}
		}

		public void Load(GoalData data)
		{
			// Level 0 is what GetData writes when no goal was active, so loading it schedules the
			// first quest as in a fresh run.
			if (data.level == 0)
			{
				OnDataNull();
				return;
			}
			
			CurrentLevel = data.level;
			// First throws if no created goal has the saved id.
			ActiveGoal = _goals.First(g => g.Id == data.id);
			ActiveGoal.Load(data.value);
			// After the fifth reward the saved goal is the finished one and stays disabled.
			if (CurrentLevel <= 5) ActiveGoal.Activate();
		}
		
		public void OnDataNull()
		{
			// GoalsActive starts false, so quests are scheduled only after SetRule has enabled
			// them.
			if (!GoalsActive) return;
			RunManager.OnTurnStartPermanentEvents.AddListener(StartStarQuests);
		}
		
		public GoalData GetData()
		{
			if (ActiveGoal == null) return new GoalData
			{
				level = 0
			};
			
			return new GoalData
			{
				level = CurrentLevel,
				id = ActiveGoal.Id,
				value = ActiveGoal.GetData()
			};
		}
		
		public void SetRule(StarQuestRules rule)
		{
			GoalsActive = rule.goalsActive;
			_goalsStartDay = rule.goalStartDay;
		}
	}
}
