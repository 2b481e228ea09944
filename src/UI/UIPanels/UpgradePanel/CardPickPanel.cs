using System;
using System.Collections.Generic;
using System.Linq;
using Actions;
using CardSystem;
using CityEventSystem;
using CityEventSystem.Festivals;
using Interfaces;
using Managers;
using ScriptableObjects.CardInfos;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIPanels.UpgradePanel
{
    /// <summary>
    /// Offers "pick one of these" rewards: cards, quests, festivals or upgrades. It shows the first
    /// few choices of a pick and blocks the hand until one is clicked; picks that arrive while one
    /// is open wait in a queue. At the run's end the open pick closes and the waiting ones are
    /// dropped.
    /// </summary>
    public class CardPickPanel : UIPanel, IActionDisabler, IGameOverEvent
    {
        /// <summary>
        /// One view per choice shown; each needs a Button on its object.
        /// </summary>
        [SerializeField] private UICard[] choices;

        private readonly Queue<Action> _queue = new();
        private Action<int> _take;

        public static CardPickPanel Instance { get; private set; }

        public bool ActionEnabled { get; private set; } = true;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

            for (var i = 0; i < choices.Length; i++)
            {
                var index = i;
                choices[i].GetComponent<Button>().onClick.AddListener(() => Choose(index));
            }
        }

        private void Start()
        {
            HandManager.Instance.AddHandDisabler(this);
            RunManager.Instance.AddGameOverListener(this);
            // A pick re-offered by RunManager.Load opens before this runs.
            if (!ActionEnabled) HandManager.Instance.UpdateHandActive();
        }

        public void GetPick(List<CardInfo> cards, bool questReward = false)
        {
            Offer(cards, (view, card) => view.Set(card),
                card => DeckManager.Instance.GenerateCardInHand(card.id));
        }

        /// <summary>
        /// The picked festival is removed from the given list and started.
        /// </summary>
        public void GetPick(ref List<Festival> festivals, bool questReward)
        {
            var list = festivals;
            Offer(list, (view, fest) => view.Set(fest), fest =>
            {
                list.Remove(fest);
                CityEventsManager.Instance.StartEvent(fest);
            });
        }

        /// <summary>
        /// The picked upgrade is removed from the given list and gained.
        /// </summary>
        public void GetPick(ref List<CityUpgrade> upgrades, bool questReward)
        {
            var list = upgrades;
            Offer(list, (view, upgrade) => view.Set(upgrade), upgrade =>
            {
                list.Remove(upgrade);
                UpgradeManager.Instance.GainUpgrade(upgrade);
            });
        }

        /// <summary>
        /// The picked quest goes into the hand and leaves the quest pool.
        /// </summary>
        public void GetQuestPick(List<CardInfo> cards)
        {
            Offer(cards, (view, card) => view.Set(card), card =>
            {
                DeckManager.Instance.GenerateCardInHand(card.id);
                DeckManager.Instance.DeleteQuestCardFromPool(card.id);
            });
        }

        /// <summary>
        /// Drops the waiting picks and the open one, so the next pick shows at once.
        /// </summary>
        public void ClearQueue()
        {
            _queue.Clear();
            if (!ActionEnabled)
            {
                Close();
            }
        }

        public void OnGameOver() => ClearQueue();

        public override void OnOpen()
        {
        }

        public override void OnClose()
        {
        }

        /// <summary>
        /// Queues the first choices.Length items; an empty offer opens nothing.
        /// </summary>
        private void Offer<T>(List<T> items, Action<UICard, T> show, Action<T> take)
        {
            if (items == null || items.Count < 1) return;
            var offered = items.Take(choices.Length).ToList();
            _queue.Enqueue(() =>
            {
                for (var i = 0; i < choices.Length; i++)
                {
                    var view = choices[i];
                    view.gameObject.SetActive(i < offered.Count);
                    if (i >= offered.Count) continue;
                    // Festival and upgrade views do not set every text, so none is left stale.
                    foreach (var text in view.GetComponentsInChildren<TMP_Text>(true)) text.text = "";
                    show(view, offered[i]);
                }

                _take = index => take(offered[index]);
            });
            if (ActionEnabled) ShowNext();
        }

        private void ShowNext()
        {
            _queue.Dequeue()();
            ActionEnabled = false;
            panel.SetActive(true);
            OnOpen();
            HandManager.Instance.ActiveStateForceOver();
            HandManager.Instance.UpdateHandActive();
        }

        private void Choose(int index)
        {
            if (_take == null) return;
            var take = _take;
            _take = null;
            // Taken while still open, so a pick that the taken item raises waits behind the rest.
            take(index);
            Close();
            if (_queue.Count > 0) ShowNext();
        }

        private void Close()
        {
            _take = null;
            ActionEnabled = true;
            panel.SetActive(false);
            OnClose();
            HandManager.Instance.UpdateHandActive();
        }
    }
}
