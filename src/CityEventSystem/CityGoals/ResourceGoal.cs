/*
 * Goal met when enough resources and quest scores reach a threshold: value1 is the threshold and
 * value2 the number needed. While active, it listens for resource and score changes and asks the
 * goal manager to check again. Control counts the entries in both lists that are at or above the
 * threshold. Activate and Disable must pair up, since each adds or removes both listeners.
 */
using System.Linq;
using Interfaces;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
	public class ResourceGoal : CityGoal, IResourcesChangedEvent, IQuestScoreChangedEvent
	{
		private readonly int _threshold, _amount;

		public ResourceGoal(GoalInfo goalInfo) : base(goalInfo)
		{
			_threshold = goalInfo.value1;
			_amount = goalInfo.value2;
		}

		public override string GetProgress()
		{
			// Counts every resource and every score at or above _threshold, so progress reads "how
			// many entries reached the threshold" out of _amount; e.g. resources 5,2,7 and score 6
			// with _threshold 5 gives "3/4".
			return (Managers.ResourceManager.Instance.Resources.GetAsList().Count(r => r >= _threshold) + 
			         Managers.ResourceManager.Instance.Scores.GetAsList().Count(r => r >= _threshold)).ToString()
			       + "/" + _amount;
		}

		public override bool Control()
		{
			// Met when the count reaches _amount, e.g. threshold 5 and amount 2 with resources 5,1
			// and score 8 count 2, so the goal is met.
			return Managers.ResourceManager.Instance.Resources.GetAsList().Count(r => r >= _threshold) + 
			       Managers.ResourceManager.Instance.Scores.GetAsList().Count(r => r >= _threshold) >= _amount;
		}

		public override void Activate()
		{
			Managers.ResourceManager.Instance.AddResourceChangedListener(this);
			Managers.ResourceManager.Instance.AddScoreChangedListener(this);
			// Checks at once, since current values may already meet the goal before any change
			// event fires.
			Managers.GoalManager.Instance.Control();
		}

		public override void Disable()
		{
			// Removes both listeners added in Activate, so the goal stops checking again after it
			// is disabled.
			Managers.ResourceManager.Instance.RemoveResourceChangedListener(this);
			Managers.ResourceManager.Instance.RemoveScoreChangedListener(this);
		}

		public void OnResourcesChanged(Classes.CityResources resources)
		{
			Managers.GoalManager.Instance.Control();
		}

		public void OnQuestScoreChanged(Classes.QuestScores scores)
		{
			Managers.GoalManager.Instance.Control();
		}
	}
}
