/*
 * Offers two ways to end a disaster, paying officers or paying resources, and each way costs more
 * every time it is used. SetDisaster must run before the panel opens, because OnOpen reads the
 * disaster's name and description and prices both buttons from the current multipliers. Either
 * button pays, raises its own multiplier, ends the disaster through the city events manager and
 * closes the panel. Both multipliers go through the IHaveData members, so the rising costs carry
 * across saves.
 */
using Classes;
using CityEventSystem;
using CityEventSystem.BadConditions.Disasters;
using DG.Tweening;
using Interfaces;
using SaveSystem.DataTypes;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI.UIPanels {
    public class DisasterHandlePanel : UIPanel, IHaveData<DisasterHandleData> {
        [SerializeField]
        private TMP_Text header;

        [SerializeField]
        private TMP_Text desc;

        [SerializeField]
        private Button officerButton;

        [SerializeField]
        private Button resourceButton;

        private TMP_Text _officerText;
        private TMP_Text _resourceText;

        /// <summary>
        /// Costs start at 1 and grow by 2 after each use: 1, 3, 5 and so on.
        /// </summary>
        private int _officerMultiplier = 1;
        private int _resourceMultiplier = 1;
        private Disaster _disaster;

        public static DisasterHandlePanel Instance { get; private set; }

        private void Awake() {
            if (Instance == null) {
                Instance = this;
            }

            _officerText = officerButton.GetComponentInChildren<TMP_Text>();
            _resourceText = resourceButton.GetComponentInChildren<TMP_Text>();
            this.officerButton.onClick.AddListener(OfficerButton);
            this.resourceButton.onClick.AddListener(ResourceButton);
        }

        public void SetDisaster(Disaster disaster) {
            this._disaster = disaster;
        }

        private void OfficerButton() {
            Managers.ResourceManager.Instance.SpendOfficer(_officerMultiplier);
            // Raised after paying, so the next disaster handled this way costs 2 more.
            _officerMultiplier += 2;
            CityEventSystem.CityEventsManager.Instance.EndEvent(_disaster);
            Managers.UIManager.Instance.ClosePanel(this, false);
        }

        private void ResourceButton() {
            Managers.ResourceManager.Instance.SpendResource(CityResources.One * _resourceMultiplier);
            _resourceMultiplier += 2;
            CityEventSystem.CityEventsManager.Instance.EndEvent(_disaster);
            Managers.UIManager.Instance.ClosePanel(this, false);
        }

        public override void OnOpen() {
            this.header.text = _disaster.Name.ToString();
            desc.text = StringMethods.HandleNames(_disaster.Description.ToString(), Color.black);


            int useOfficer = _officerMultiplier;
            _officerText.text = "<sprite=7>" + useOfficer;
            // The officer button is enabled only when at least useOfficer officers are held; the
            // resource button's interactable state is not changed here.
            this.officerButton.interactable = Managers.ResourceManager.Instance.Officer >= useOfficer;
            CityResources useAmount = CityResources.One * _resourceMultiplier;
            _resourceText.text = StringMethods.HandleIcons(useAmount.ToString());
        }

        public override void OnClose() {
        }

        public void Load(DisasterHandleData data) {
            _officerMultiplier = data.officerMultiplier;
            _resourceMultiplier = data.resMultiplier;
        }

        /// <summary>
        /// With no saved data both multipliers keep their starting value of 1.
        /// </summary>
        public void OnDataNull() {
        }

        public DisasterHandleData GetData() {
            return new DisasterHandleData {
                resMultiplier = _resourceMultiplier,
                officerMultiplier = _officerMultiplier
            };
        }
    }
}
