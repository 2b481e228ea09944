/*
 * City upgrade that grants one random city resource at each turn end: always when electricity is
 * above 20, and otherwise on a 50% roll. It notifies listeners when it pays, and the check is
 * hooked on gain and on load.
 */
using CardSystem;
using Classes;
using Interfaces;
using ScriptableObjects;
using Random = UnityEngine.Random;

namespace Actions
{
    public class EffectiveFactories : CityUpgrade
    {
        public EffectiveFactories(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            Managers.RunManager.OnTurnEndPermanentEvents.AddListener(Control);
        }

        private void Control()
        {
            var resourceManager = Managers.ResourceManager.Instance;
            // The early return needs both low electricity and a roll of 0. For example,
            // electricity of 15 with a roll of 1 still pays out.
            if (resourceManager.Resources.electricity <= 20 && Random.Range(0, 2) == 0) return;
            resourceManager.AddResource(CityResources.RandomOne());
            Notify();
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
