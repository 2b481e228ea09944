/*
 * Base for lasting disasters. It copies id, set, icon, sound and settings from its DisasterInfo.
 * SetActive and SetInactive switch the Active flag and call OnStart or OnEnd only on a real
 * change. This way a disaster's effects are never applied or undone twice. GetData and Load save
 * and restore the id and countdown. Load sets Active without calling OnStart, so subclasses that
 * need listeners call OnStart again in their own Load.
 */
using Interfaces;
using DG.Tweening;
using ScriptableObjects.CityEvents;
using UnityEngine;
using SaveSystem.DataTypes;

namespace CityEventSystem.BadConditions.Disasters
{
	public abstract class Disaster :BadCondition, ICountdownInfo, IHaveData<EventData>
	{
		public bool Active { get; private set; }
		/// <summary>
		/// Public and mutable; DoubleTrouble doubles it directly.
		/// </summary>
		public int Countdown;
		public int MinGainLevel;
		private readonly DisasterInfo _disasterInfo;
		/// <summary>
		/// Only disasters with this set to true can be picked by DoubleTrouble.
		/// </summary>
		public bool solvable = true;
		public readonly AudioClip Sound;
		public readonly float VolumeMultiplier = 1;

		protected Disaster(DisasterInfo disasterInfo) : base(disasterInfo)
		{
			customEvent = disasterInfo.customDisaster;
			Id = disasterInfo.id;
			Set = disasterInfo.set;
			MinGainLevel = disasterInfo.minGainLevel;
			_disasterInfo = disasterInfo;
			Icon = disasterInfo.icon;
			
			Sound = disasterInfo.sound;
			VolumeMultiplier = disasterInfo.volumeMultiplier;
		}

		public void SetActive()
		{
			if (Active)
				return;

			// A configured countdown of 0 stays 0; any other value gets the active city level
			// added, e.g. countdown 3 at level 2 gives 5.
			Countdown = _disasterInfo.countdown == 0 ? 0 : _disasterInfo.countdown + Managers.CityLevelManager.Instance.activeLevel;
			
			Active = true;
			OnStart();
		}
		
		public void SetInactive()
		{
			if (!Active)
				return;
			
			Active = false;
			OnEnd();
		}
		
		public int GetCountdown() => Countdown;

		public virtual void Load(EventData data)
		{
			Id = data.id;
			Countdown = data.countdown;
			
			// OnStart is not called here, so effects that only OnStart sets up are not redone on
			// load unless a subclass does it.
			Active = true;
		}

		public void OnDataNull()
		{
			
		}

		public virtual EventData GetData()
		{
			return new EventData
			{
				countdown = Countdown,
				id = Id
			};
		}
	}
}
