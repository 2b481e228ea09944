/*
 * Shows, as a scrollable grid, every card the deck manager finds for five card types, and in
 * gamepad mode scrolls the grid so the selected card's row is in view. Awake builds one pool per
 * card family. Start fills the grid through SetCards and then measures the row height. OnUpdate
 * reads the row table that SetCards filled. Cards stay in the library for the panel's whole life,
 * and opening or closing only turns their navigation on or off.
 */
using System.Collections.Generic;
using Classes;
using Managers;
using ScriptableObjects.CardInfos;
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIPanels {
    public class CardLibraryPanel : UIPanel {
        protected Pool<UICard> _actions;
        protected Pool<UICard> _buildings;
        protected Pool<UICard> _roads;

        [SerializeField]
        private UICard action;

        [SerializeField]
        private UICard building;

        [SerializeField]
        private UICard road;

        [SerializeField]
        private GameObject cardsPanel;

        [SerializeField]
        private Scrollbar bar;

        [SerializeField]
        private GridLayoutGroup _gridLayout;

        private readonly List<UICard> _uiCards = new();
        /// <summary>
        /// Maps a card's index in _uiCards to its grid row; both are filled in the same step, so
        /// the keys match list indices.
        /// </summary>
        private readonly Dictionary<int, int> _lines = new();

        private float _yStartPos = -1820.574f;
        private float _yLength;

        public static CardLibraryPanel Instance { get; private set; }

        private void Awake() {
            if (Instance == null) {
                Instance = this;
            }
            _actions = new Pool<UICard>(this.action, this.cardsPanel.transform, 5);
            _roads = new Pool<UICard>(this.road, this.cardsPanel.transform, 5);
            _buildings = new Pool<UICard>(this.building, this.cardsPanel.transform,5);
        }

        private void Start() {
            List<CardInfo> cards = CardSystem.DeckManager.Instance.FindCards(Enums.CardType.Demolition);
            cards.AddRange(CardSystem.DeckManager.Instance.FindCards(Enums.CardType.Road));
            cards.AddRange(CardSystem.DeckManager.Instance.FindCards(Enums.CardType.Building));
            cards.AddRange(CardSystem.DeckManager.Instance.FindCards(Enums.CardType.QBuilding));
            cards.AddRange(CardSystem.DeckManager.Instance.FindCards(Enums.CardType.Quest));
            this.SetCards(cards);
            // Row pitch is one cell height plus vertical spacing; it stays zero until Start has
            // run.
            _yLength = _gridLayout.cellSize.y + _gridLayout.spacing.y;
        }

        private void SetCards(List<CardInfo> cards) {
            int iteration = 0;
            foreach (CardInfo c in cards) {
                // Cards are matched on their info class, not on the CardType they were found by;
                // info of any other class gets no UI card and uses no grid index.
                UICard card = c switch {
                    ActionCardInfo => this._actions.Get(),
                    BuildingCardInfo => this._buildings.Get(),
                    RoadCardInfo => this._roads.Get(),
                    _ => null
                    };
                if (card != null) {
                    // Five cards per row: index 7 gives floor(7 / 5f) = 1, the second row.
                    _lines.Add(iteration, Mathf.FloorToInt(iteration / 5f));
                    iteration++;
                    card.Set(c);
                    _uiCards.Add(card);
                    card.DrawOnClick = true;
                    card.transform.localScale = Vector3.one;
                    card.gameObject.SetActive(true);
                }
            }
        }

        public override void OnUpdate() {
            if (!InputManager.GamepadModeActive)
                return;
            GameObject selected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            if (selected != null && selected.TryGetComponent(out UICard uiCard)) {
                if (_uiCards.Contains(uiCard)) {
                    int line = _lines[_uiCards.IndexOf(uiCard)];
                    Vector3 pos = cardsPanel.transform.localPosition;
                    // Example: row 2 with a 300 cell height and 20 spacing gives y = -1820.574 + 2
                    // * 320 = -1180.574.
                    cardsPanel.transform.localPosition = new Vector3(pos.x, _yStartPos + line * _yLength, 0);
                }
            }
        }

        public override void OnOpen() {
            this.bar.value = 1f;

            foreach (var card in _uiCards) {
                var nav = card.navigation;
                // Automatic navigation lets the gamepad move between cards while the panel is
                // open; OnClose sets None so closed cards cannot be reached.
                nav.mode = Navigation.Mode.Automatic;
                card.navigation = nav;
            }
        }

        public override void OnClose() {
            foreach (var card in _uiCards) {
                var nav = card.navigation;
                nav.mode = Navigation.Mode.None;
                card.navigation = nav;
            }
        }
    }
}
