/*
 * A card that stands for a city upgrade. Selecting it hands the upgrade to the upgrade manager,
 * and playing it does nothing. Its name, text and icon come from the upgrade.
 */
using Actions;
using Classes;
using Enums;
using Managers;
using ScriptableObjects;

namespace CardSystem.Cards
{
    public class UpgradeCard : Card
    {
        public CityUpgrade Upgrade;

        public override void OnPlay()
        {
        }

        public override void OnSelect()
        {
            UpgradeManager.Instance.GainUpgrade(Upgrade);
        }


        public override void OnUnSelect()
        {
        }

        public override string GetDescription()
        {
            return Upgrade.Description.ToString();
        }

        /// <summary>
        /// Upgrade must be assigned before this runs.
        /// </summary>
        public override void UpdateCardUI()
        {
            nameText.text = Upgrade.Name.ToString();
            descriptionText.text = StringMethods.HandleNames(GetDescription(), cardInfoColor);
            image.sprite = Upgrade.Icon;
        }
    }
}
