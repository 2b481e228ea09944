/*
 * While active, sets the coin flip panel's cursed flag and listens for coin flips, notifying on
 * each flip. OnEnd clears the flag and removes the listener.
 */
using Interfaces;
using Classes;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects.CityEvents;
using UI;

namespace CityEventSystem.BadConditions.Disasters
{
	public class Cursed : Disaster, ICoinFlipEvent
	{
		public Cursed(DisasterInfo disasterInfo) : base(disasterInfo)
		{
		}

		public override void OnStart()
		{
			CoinFlipPanel.Instance.cursed = true;
			CoinFlipPanel.Instance.AddCoinFlipListener(this);
		}

		public override void OnEnd()
		{
			CoinFlipPanel.Instance.cursed = false;
			CoinFlipPanel.Instance.RemoveCoinFlipListener(this);
		}

		public override void Load(EventData data)
		{
			base.Load(data);
			// Disaster.Load marks the event active but does not call OnStart, so OnStart runs here
			// to set the flag and listener again.
			OnStart();
		}

		public void OnFlip(bool head)
		{
			Notify();
		}
	}
}
