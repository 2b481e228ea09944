/*
 * Serializable save record of city event state. It holds active and pooled disasters and active
 * and free festivals, each as EventData, plus two integer counters.
 */
using System.Collections.Generic;

namespace SaveSystem.DataTypes
{
    [System.Serializable]
    public class CityEventsData : SaveData
    {
        public List<EventData> activeDisasters;
        public List<EventData> disasterPool;
        public List<EventData> activeFestivals;
        public List<EventData> freeFestivals;
        public int troubleMeter;
        public int badConditionBlocker;
    }
}
