/*
 * While running, adds two population at each turn end and ends itself as soon as a reported city
 * event is an active Disaster.
 */
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class HippieFest : Festival, ICityEventHandler
    {
        public HippieFest(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            CityEventsManager.Instance.AddCityEventListener(this);
            RunManager.OnTurnEndPermanentEvents.AddListener(GainPop);
        }

        public override void OnEnd()
        {
            CityEventsManager.Instance.RemoveCityEventListener(this);
            RunManager.OnTurnEndPermanentEvents.RemoveListener(GainPop);
        }

        private void GainPop()
        {
            ResourceManager.Instance.AddPopulation(2);
            Notify();
        }

        /// <summary>
        /// Every city event notification passes through here. Only one that is a Disaster with
        /// Active set ends this festival, via CityEventsManager.
        /// </summary>
        public void OnCityEventAction(CityEvent cityEvent)
        {
            if (cityEvent is CityEventSystem.BadConditions.Disasters.Disaster disaster)
                if (disaster.Active)
                    CityEventsManager.Instance.EndEvent(this);
        }
        
        /// <summary>
        /// Loading restores the countdown, then adds both listeners again through OnStart.
        /// </summary>
        public override void Load(EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
