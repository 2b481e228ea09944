/*
 * Base for festivals. The constructor copies the id, set, icons, sound and default countdown from
 * FestivalInfo into the event. Only the id and the remaining Countdown are saved and restored, as
 * EventData.
 */
using Classes;
using Interfaces;
using SaveSystem.DataTypes;
using ScriptableObjects.CityEvents;
using UnityEngine;

namespace CityEventSystem.Festivals
{
    public abstract class Festival : CityEvent, ICountdownInfo, IHaveData<EventData>
    {
        /// <summary>
        /// Countdown starts at 0. ResetCountDown sets it from the info's default, and Load sets it
        /// from save data.
        /// </summary>
        public int Countdown;
        private readonly int _defCountdown;
        public readonly AudioClip Sound;
        public readonly float VolumeMultiplier = 1f;
        
        protected Festival(FestivalInfo festivalInfo) : base(festivalInfo)
        {
            customEvent = festivalInfo.customFest;
            Id = festivalInfo.id;
            _defCountdown = festivalInfo.countdown;
            Set = festivalInfo.set;
            Icon = festivalInfo.icon;
            SmallIcon = festivalInfo.smallIcon;
            Sound = festivalInfo.sound;
            VolumeMultiplier = festivalInfo.volumeMultiplier;
        }
        
        public void ResetCountDown()
        {
            Countdown = _defCountdown;
        }
        
        public int GetCountdown()
        {
            return Countdown;
        }
        
        public virtual void Load(EventData data)
        {
            Countdown = data.countdown;
        }
        
        /// <summary>
        /// With no saved data there is nothing to restore, so Countdown keeps its current value.
        /// </summary>
        public void OnDataNull()
        {
        }
        public EventData GetData()
        {
            return new EventData
            {
                id = Id,
                countdown = Countdown
            };
        }
    }
}
