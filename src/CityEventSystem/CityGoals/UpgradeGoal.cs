using Interfaces;
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
	/// <summary>
	/// Counts upgrades: each upgrade event adds one to the counter. Activate only adds the listener
	/// with no immediate check, so upgrades made before activation are not counted.
	/// </summary>
	public class UpgradeGoal : CounterGoal, IUpgradeEvent
	{
		public UpgradeGoal(GoalInfo goalInfo) : base(goalInfo)
		{
		}

		public void OnUpgrade()
		{
			IncreaseCounter();
		}

		public override void Activate()
		{
			UpgradeManager.Instance.AddUpgradeEventListener(this);
		}

		public override void Disable()
		{
			UpgradeManager.Instance.RemoveUpgradeEventListener(this);
		}
	}
}
