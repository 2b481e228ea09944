/*
 * A quest building card with a countdown taken from its info, shown on the card and lowered
 * through DecreaseCountdown. Playing it runs the base play, which adds the scores, then draws a
 * random pick from the city events manager and plays a done sound. Destroying it plays a separate
 * sound, and its vote counts double.
 */
using Classes;
using Enums;
using DG.Tweening;
using Managers;
using ScriptableObjects.CardInfos;
using TMPro;
using UnityEngine;

namespace CardSystem.Cards
{
    public class QuestCard : QBuildingCard
    {
        private QuestCardInfo _questCardInfo;


        [SerializeField] private TMP_Text countdownText;

        private int _countdown;

        [SerializeField]
        private AudioClip done, destroy;

        public override void InitializeCard(CardInfo cInfo)
        {
            base.InitializeCard(cInfo);
            // Reads cardInfo, which the base setup has just assigned.
            _questCardInfo = (QuestCardInfo) cardInfo;

            _countdown = _questCardInfo.countdown;
            UpdateCardUI();
        }

        public override void OnDestroyed()
        {
            base.OnDestroyed();
            SoundManager.Instance.PlayClip(destroy);
        }

        public override void UpdateCardUI()
        {
            // Counts above 100 are drawn blank, so a very large countdown shows no number.
            countdownText.text = _countdown > 100 ? "" : _countdown.ToString();
            base.UpdateCardUI();
        }

        public override void OnPlay()
        {
            base.OnPlay();
            CityEventSystem.CityEventsManager.GetRandomPick(true);
            SoundManager.Instance.PlayClip(done);
        }

        public int GetCountdown()
        {
            return _countdown;
        }

        public void SetCountdown(int value)
        {
            _countdown = value;
            UpdateCardUI();
        }


        public CardSet GetQuestType()
        {
            return _questCardInfo.cardSet;
        }

        public override int GetVote()
        {
            return base.GetVote() * 2;
        }

        public void DecreaseCountdown(int value = 1)
        {
            // Each call redraws the card; the count is not clamped.
            _countdown -= value;
            UpdateCardUI();
        }
    }
}
