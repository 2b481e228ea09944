/*
 * Raises the money cap by one and adds one money on start. OnEnd lowers the cap again but leaves
 * the added money.
 */
using Managers;
using ScriptableObjects.CityEvents;

namespace CityEventSystem.Festivals
{
    public class ShoppingFestival : Festival
    {
        public ShoppingFestival(FestivalInfo titleAndText) : base(titleAndText)
        {
        }

        public override void OnStart()
        {
            ResourceManager.Instance.ChangeMaxMoneyBy(1);
            ResourceManager.Instance.AddMoney(1);
        }

        public override void OnEnd()
        {
            ResourceManager.Instance.ChangeMaxMoneyBy(-1);
        }
    }
}
