/*
 * A disaster that spends the Education quest score once on every mayor button press and notifies,
 * for as long as it runs. It registers with the mayor perk manager in OnStart, which Load repeats,
 * and removes itself in OnEnd.
 */
using CardSystem;
using CardSystem.Cards;
using CityEventSystem.BadConditions.Disasters;
using Interfaces;
using Managers;
using PerkSystem;
using SaveSystem.DataTypes;
using ScriptableObjects.CityEvents;

namespace Actions
{
    public class StupidButton : Disaster, IMayorButtonEvent
    {
        public StupidButton(DisasterInfo disasterInfo) : base(disasterInfo)
        {
        }

        public override void OnStart()
        {
            MayorPerkManager.Instance.AddMayorButtonEvent(this);
        }

        public void OnMayorButton()
        {
            ResourceManager.Instance.SpendScore(Classes.QuestScores.Education);
            Notify();
        }

        public override void OnEnd()
        {
            MayorPerkManager.Instance.RemoveMayorButtonEvent(this);
        }

        public override void Load(EventData data)
        {
            base.Load(data);
            OnStart();
        }
    }
}
