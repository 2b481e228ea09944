/*
 * City upgrade that, at each turn end, destroys the cheapest card in hand when the hand holds more
 * than five cards. The check is hooked on gain and again on load.
 */
using CardSystem;
using ScriptableObjects;
using UnityEngine.Events;

namespace Actions
{
    public class GarbageManagement : CityUpgrade
    {
        public GarbageManagement(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            Managers.RunManager.OnTurnEndPermanentEvents.AddListener(OnTurnEnd);
        }

        private static void OnTurnEnd()
        {
            // Only one card is destroyed per turn end, so a hand of seven ends at six.
            if (HandManager.Instance.CardCount <= 5) return;
            HandManager.Instance.DestroyCard(HandManager.Instance.FindMostCheapestCard(false));
        }

        public override void Load(SaveSystem.DataTypes.EventData data)
        {
            base.Load(data);
            OnGainUpgrade();
        }
    }
}
