/*
 * Goal met once any card set is unlocked. It shows no progress text and asks the goal manager to
 * check again on each set unlock.
 */
using Interfaces;
using Enums;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
	public class UnlockResourceGoal : CityGoal, ISetUnlockEvent
	{
		public UnlockResourceGoal(GoalInfo goalInfo) : base(goalInfo)
		{
		}

		public override string GetProgress()
		{
			// An empty string, because this goal has no count to show.
			return "";
		}

		public override bool Control()
		{
			return RunManager.Instance.AnySetUnlocked();
		}

		public override void Activate()
		{
			RunManager.Instance.AddSetUnlockListener(this);
			// Checks at once, since a set may already have been unlocked before activation.
			GoalManager.Instance.Control();
		}

		public override void Disable()
		{
			RunManager.Instance.RemoveSetUnlockListener(this);
		}

		public void OnSetUnlocked(CardSet set)
		{
			GoalManager.Instance.Control();
		}
	}
}
