/*
 * Base for city goals: holds the id, star rank and description from GoalInfo, plus a progress
 * counter that subclasses raise and that Load and GetData save and restore.
 */
using Classes;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.CityGoals
{
    public abstract class CityGoal
    {
        public readonly int Id;
        public readonly int Star;
        public readonly LocalizedText Description;

        protected int Counter;
        public bool counterUp;
        public bool messageShowed;

        public abstract string GetProgress();
        public abstract bool Control();
        public abstract void Activate();
        public abstract void Disable();

        protected CityGoal(GoalInfo goalInfo)
        {
            Description = goalInfo.text;
            Id = goalInfo.id;
            // The star rank comes from the id's hundreds band: 350 gives 3, 250 gives 2, 700 gives
            // 6, and anything below 200 gives 1.
            Star = Id switch
            {
                >= 300 and < 400 => 3,
                >= 400 and < 500 => 4,
                >= 500 and < 600 => 5,
                >= 600 => 6,
                >= 200 and < 300 => 2,
                _ => 1
            };
        }

        public void Load(int value)
        {
            Counter = value;
        }

        public int GetData()
        {
            return Counter;
        }
    }
}
