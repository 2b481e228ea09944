/*
 * A card that stands for a festival. Selecting it starts that festival through the city events
 * manager, and playing it does nothing. Its name, text and icon come from the festival instead of
 * card info.
 */
using Classes;
using ScriptableObjects;

namespace CardSystem.Cards
{
    public class FestivalCard : Card
    {
        public CityEventSystem.Festivals.Festival Fest;

        public override void OnPlay()
        {
        }

        public override void OnSelect()
        {
            CityEventSystem.CityEventsManager.Instance.StartEvent(Fest);
        }

        public override string GetDescription()
        {
            return Fest.Description.ToString();
        }

        public override void OnUnSelect()
        {
        }

        /// <summary>
        /// Fest must be assigned before this runs.
        /// </summary>
        public override void UpdateCardUI()
        {
            nameText.text = Fest.Name.ToString();
            descriptionText.text = StringMethods.HandleNames(GetDescription(), cardInfoColor);
            image.sprite = Fest.Icon;
        }
    }
}
