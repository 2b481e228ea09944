/*
 * Costs one Environment when it starts and one more each turn, counting every cost in _stack. When
 * it ends, it refunds Environment times _stack, which returns all it took. DecreaseStack refunds
 * part early and ends the event once the stack falls below 1. For example, start plus two turns
 * gives stack 3 and costs 3 Environment, and ending then refunds 3.
 */
using Interfaces;
using Classes;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Disasters
{
	public class Disease : Disaster, IEventStringInfo
	{
		/// <summary>
		/// Number of Environment points taken so far that have not been refunded; saved and loaded
		/// with the event data.
		/// </summary>
		private int _stack;
		
		public Disease(DisasterInfo titleAndText) : base(titleAndText) { }

		public override void OnStart()
		{
			ResourceManager.Instance.SpendResource(CityResources.Environment);
			_stack = 1;
		}

		public override void OnEnd()
		{
			ResourceManager.Instance.AddResource(CityResources.Environment * _stack);
		}

		public override void OnEveryTurn()
		{
			_stack++;
			ResourceManager.Instance.SpendResource(CityResources.Environment);
			Notify();
		}

		public void DecreaseStack(int value)
		{
			// Refunds exactly the amount removed from the stack, so the OnEnd refund still matches
			// the rest, e.g. stack 3 minus 2 refunds 2 and leaves 1.
			_stack -= value;
			ResourceManager.Instance.AddResource(CityResources.Environment * value);

			if (_stack < 1)
			{
				// Returns after ending, so no Notify follows on an event that is no longer
				// running.
				CityEventsManager.Instance.EndEvent(this);
				return;
			}
			
			Notify();
		}

		public string GetInfo() => _stack.ToString();

		public override EventData GetData()
		{
			return new EventData
			{
				id = Id,
				countdown = Countdown,
				stack = _stack
			};
		}

		public override void Load(EventData data)
		{
			// Restores the stack without calling OnStart, so loading neither charges Environment
			// again nor resets the stack to 1.
			_stack = data.stack;
			base.Load(data);
		}
	}
}
