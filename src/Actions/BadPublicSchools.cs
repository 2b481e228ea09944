/*
 * Disaster that lowers the education quest score at each turn end while water or electricity is
 * negative, then notifies listeners. OnStart attaches its turn-end check, OnEnd detaches it, and
 * Load re-attaches it before the base data is restored.
 */
namespace Actions
{
    public class BadPublicSchools : CityEventSystem.BadConditions.Disasters.Disaster
    {
        public BadPublicSchools(ScriptableObjects.CityEvents.DisasterInfo disasterInfo) : base(disasterInfo)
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
            var resources = resourceManager.Resources;
            // Either shortage alone is enough, and there is no random roll, so the score drops on
            // every turn the condition holds.
            if (resources.water < 0 || resources.electricity < 0)
            {
                resourceManager.SpendScore(Classes.QuestScores.Education);
                Notify();
            }
        }
    }
}
