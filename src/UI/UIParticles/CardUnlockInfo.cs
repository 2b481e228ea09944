/*
 * Shows the reward of one unlock. Set chooses a UICard slot by unlock type, looks up the
 * definition by id with First, fills and shows that slot, and writes the unlock description to the
 * header.
 */
using System.Linq;
using CardSystem;
using CityEventSystem;
using Classes;
using ScriptableObjects.CardInfos;
using UnityEngine;

namespace UI.UIParticles
{
    public class CardUnlockInfo : UnlockInfoPanel
    {
        [SerializeField] private UICard building;
        [SerializeField] private UICard action;
        [SerializeField] private UICard road;
        [SerializeField] private UICard festival;
        [SerializeField] private UICard upgrade;
    
        public override void Set(MetaUnlock unlock)
        {
            switch (unlock.type)
            {
                case Enums.UnlockType.CardToDeck:
                case Enums.UnlockType.CardToHand:
                    // First throws InvalidOperationException when no card has this id, and the
                    // festival and upgrade lookups below do the same.
                    CardInfo info = DeckManager.Instance.AllCards.First(c => c.id == unlock.value);
                    // A card of any other type fills no slot. Set only ever shows slots and never
                    // hides one.
                    switch (info)
                    {
                        case BuildingCardInfo:
                            building.Set(info);
                            building.gameObject.SetActive(true);
                            break;
                        case ActionCardInfo:
                            action.Set(info);
                            action.gameObject.SetActive(true);
                            break;
                        case RoadCardInfo:
                            road.Set(info);
                            road.gameObject.SetActive(true);
                            break;
                    }
                    break;
                case Enums.UnlockType.Festival:
                    festival.Set(CityEventsManager.Instance.Festivals.First(f => f.Id == unlock.value));
                    festival.gameObject.SetActive(true);
                    break;
                case Enums.UnlockType.Upgrade:
                    upgrade.Set(Managers.UpgradeManager.Instance.AllUpgrades.First(u => u.Id == unlock.value));
                    upgrade.gameObject.SetActive(true);
                    break;
            }

            // The header is written for every unlock type, even when no slot was shown.
            header.text = unlock.description.ToString();
        }
    }
}
