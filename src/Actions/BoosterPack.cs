/*
 * City upgrade with a one-time effect: when gained, it generates two cards with id 1003 into the
 * hand and passes 1 as the second argument both times.
 */
using CardSystem;
using Classes;
using ScriptableObjects;

namespace Actions
{
    public class BoosterPack : CityUpgrade
    {
        public BoosterPack(UpgradeInfo upgradeInfo) : base(upgradeInfo)
        {
        }

        public override void OnGainUpgrade()
        {
            var deckManager = DeckManager.Instance;
            for (int i = 0; i < 2; i++)
            {
                deckManager.GenerateCardInHand(1003, 1);
            }
        }
    }
}
