/*
 * On start, builds two UnityEvents, one adding 15 money and one setting a random disaster, and
 * hands both to CoinFlipPanel's SpinCoin, which decides which outcome runs.
 */
using UnityEngine.Events;
using Managers;
using ScriptableObjects.CityEvents;
using UI;

namespace CityEventSystem.Festivals
{
    public class FlipCoinDay : Festival
    {
        public FlipCoinDay(FestivalInfo festivalInfo) : base(festivalInfo)
        {
        }

        public override void OnStart()
        {
            UnityEvent money = new UnityEvent();
            money.AddListener(delegate { ResourceManager.Instance.AddMoney(15); });
            UnityEvent trouble = new UnityEvent();
            trouble.AddListener(delegate { CityEventsManager.Instance.SetRandomDisaster(); });
            CoinFlipPanel.Instance.SpinCoin(money, trouble);
        }
    }
}
