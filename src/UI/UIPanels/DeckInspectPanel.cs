/*
 * Shows a given list of run cards by drawing a UI card for each from the pool that matches its
 * class, and gives them all back when the panel closes. SetCards records every drawn card in a
 * per-class list. OnClose uses those lists to hand each card back to the pool it came from, then
 * empties them. Cards from several SetCards calls with no OnClose between them are all shown
 * together.
 */
using System.Collections.Generic;
using CardSystem.Cards;
using Classes;
using DG.Tweening;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI.UIPanels {
    public class DeckInspectPanel : UIPanel {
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

        public static DeckInspectPanel Instance { get; private set; }

        /// <summary>
        /// Each list must hold only cards drawn from its matching pool, since OnClose returns them
        /// list by list.
        /// </summary>
        private readonly List<UICard> _activeActionCards = new();
        private readonly List<UICard> _activeBuildingCards = new();
        private readonly List<UICard> _activeRoadCards = new();

        private void Awake() {
            if (Instance == null) {
                Instance = this;
            }
            _actions = new Pool<UICard>(this.action, this.cardsPanel.transform, 5);
            _buildings = new Pool<UICard>(this.building, this.cardsPanel.transform,5);
            _roads = new Pool<UICard>(this.road, this.cardsPanel.transform, 5);
        }

        public void SetCards(List<Card> cards) {
            foreach (Card c in cards) {
                UICard card = c switch {
                    ActionCard => this._actions.Get(),
                    BuildingCard => this._buildings.Get(),
                    RoadCard => this._roads.Get(),
                    _ => null
                };

                // Cards of any other class are skipped and never shown.
                if (card != null) {
                    switch (c) {
                        case ActionCard:
                            _activeActionCards.Add(card);
                            break;
                        case BuildingCard:
                            _activeBuildingCards.Add(card);
                            break;
                        case RoadCard:
                            _activeRoadCards.Add(card);
                            break;
                    }
                    card.Set(c);
                    card.transform.localScale = Vector3.one;
                    card.gameObject.SetActive(true);
                }
            }
        }

        public override void OnOpen() {
            // Resets the scroll position each time the panel opens.
            this.bar.value = 1f;
        }

        public override void OnClose() {
            foreach (var card in _activeActionCards) {
                this._actions.Set(card);
            }
            foreach (var card in _activeBuildingCards) {
                this._buildings.Set(card);
            }
            foreach (var card in _activeRoadCards) {
                this._roads.Set(card);
            }
            // Clearing after the returns keeps a later close from handing the same cards back
            // twice.
            _activeActionCards.Clear();
            _activeBuildingCards.Clear();
            _activeRoadCards.Clear();
        }
    }
}
