/*
 * Disaster that, while active, checks electricity at each turn end and, if it is negative, spends
 * one unit of safety on a 50% roll and notifies listeners. OnStart attaches the check to the
 * permanent turn-end event, OnEnd detaches it, and Load re-attaches it before the base data is
 * restored.
 */
namespace Actions
{
    public class BackAlleys : CityEventSystem.BadConditions.Disasters.Disaster
    {
        public BackAlleys(ScriptableObjects.CityEvents.DisasterInfo disasterInfo) : base(disasterInfo)
        {
        }

        public override void OnStart()
        {
            Managers.RunManager.OnTurnEndPermanentEvents.AddListener(Control);
        }

        public override void OnEnd()
        {
            Managers.RunManager.OnTurnEndPermanentEvents.RemoveListener(Control);
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            OnStart();
            base.Load(data);
        }

        private void Control()
        {
            var resourceManager = Managers.ResourceManager.Instance;
            // With integer bounds, Random.Range excludes the upper bound, so it returns 0 or 1.
            if (resourceManager.Resources.electricity < 0 && UnityEngine.Random.Range(0, 2) == 0)
            {
                resourceManager.SpendResource(Classes.CityResources.Safety);
                Notify();
            }
        }
    }
}
