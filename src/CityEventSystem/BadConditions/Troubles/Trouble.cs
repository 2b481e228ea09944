/*
 * Base for troubles; it keeps the sound and volume multiplier from its TroubleInfo for later
 * playback.
 */
using UnityEngine;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.BadConditions.Troubles
{
	public abstract class Trouble :BadCondition
	{
		public readonly AudioClip Sound;
		public readonly float VolumeMultiplier = 1;
		public Trouble(TroubleInfo troubleInfo) : base(troubleInfo)
		{
			Sound = troubleInfo.sound;
			VolumeMultiplier = troubleInfo.volumeMultiplier;
		}
	}
}
