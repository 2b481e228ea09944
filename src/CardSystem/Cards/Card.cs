/*
 * Card is the base for every card object. It keeps the card info, a base cost plus a stacked
 * extra, the sticky flags and the play, discard and destroy events, and it draws the cost, name,
 * icon and description. Initialization reads feature switches once. The resource manager decides
 * whether money is shown, and the deck manager decides whether card events and custom play
 * requirements are on. These switches control the cost label, the description, and whether the
 * info's events replace the empty defaults. Subclasses supply play, select and unselect. Playable
 * checks the info's requirements against the run, hand, deck and resources. DestroyAnim hides the
 * card one second later and removes it from the hand.
 */
using System;
using System.Linq;
using CardSystem.HandStates;
using Classes;
using Enums;
using Interfaces;
using Managers;
using NaughtyAttributes;
using ScriptableObjects.CardInfos;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardSystem.Cards
{
    public abstract class Card : MonoBehaviour, ILocalize
    {
        [SerializeField] protected CardInfo cardInfo;
        /// <summary>
        /// NonSerialized keeps Unity from saving this field, so it is empty until the hand assigns
        /// a slot.
        /// </summary>
        [NonSerialized] public CardSlot Slot;

        /// <summary>
        /// Copied from the info at initialization. PlayState destroys sticky cards after play, and
        /// picking states refuse them unless a subclass allows it.
        /// </summary>
        public bool Sticky { get; private set; }

        public bool DiscardableSticky { get; private set; }

        /// <summary>
        /// These start as empty events, so invoking them is harmless when card events are off and
        /// InitializeCard leaves them in place.
        /// </summary>
        private UnityEvent _onPlay = new UnityEvent();
        private UnityEvent _onDiscard = new UnityEvent();
        private UnityEvent _onDestroy = new UnityEvent();

        private int _cost;
        /// <summary>
        /// _additionalCost accumulates ChangeCostBy changes; GetCost adds it to _cost, and
        /// ResetCost sets it back to zero.
        /// </summary>
        private int _additionalCost;

        [Header("highlight")]
        [SerializeField] private Renderer highlight;
        [SerializeField] private float highlightStrength = 1f;
        [SerializeField] private Color playable = Color.green;
        [SerializeField] private Color notPlayable = Color.red;

        public Color advantage = Color.green;
        public Color disadvantage = Color.red;

        [Space(10)]
        [SerializeField] protected Color cardInfoColor;

        [BoxGroup("UI Particles")]
        [SerializeField] protected TMP_Text costText;
        [BoxGroup("UI Particles")]
        [SerializeField] protected TMP_Text nameText;
        [BoxGroup("UI Particles")]
        [SerializeField] protected TMP_Text descriptionText;
        [BoxGroup("UI Particles")]
        public SpriteRenderer image;

        private bool _moneyActive;
        private bool _descActive;

        public virtual void InitializeCard(CardInfo cInfo)
        {
            cardInfo = cInfo;
            Sticky = cInfo.sticky;
            DiscardableSticky = cInfo.discardableSticky;
            _cost = cInfo.cost;
            // The switches are read only here, so a card keeps the settings that were active when
            // it was initialized.
            _moneyActive = ResourceManager.Instance.MoneyActive;
            _descActive = DeckManager.Instance.CardEventsActive || DeckManager.Instance.CustomReqsActive;

            if (!_descActive)
            {
                descriptionText.gameObject.SetActive(false);
            }

            // The cost label is visible only when money is active, and UpdateCardUI writes it only
            // in that case too.
            costText.gameObject.SetActive(_moneyActive);
            if (DeckManager.Instance.CardEventsActive)
            {
                // UnityEvent is a reference type, so these assignments make the card share the
                // info's event objects rather than hold its own.
                _onPlay = cInfo.onPlay;
                _onDiscard = cInfo.onDiscard;
                _onDestroy = cInfo.onDestroy;
            }
        }

        public abstract void OnPlay();

        public virtual void OnDiscard()
        {
            GetOnDiscardEvents()?.Invoke();
        }

        public virtual void OnDestroyed()
        {
            GetOnDestroyEvents()?.Invoke();
        }

        public abstract void OnSelect();
        public abstract void OnUnSelect();

        public bool Playable()
        {
            // With custom requirements off every card passes this check; PlayState checks money
            // separately.
            if (!DeckManager.Instance.CustomReqsActive)
            {
                return true;
            }

            // Every requirement must hold: the first failing one returns false, and an empty list
            // returns true.
            foreach (var playReq in cardInfo.playRequirements)
            {
                switch (playReq.type)
                {
                    case PlayRequirementsType.PlayedCardInTurn:
                        if (playReq.count > RunManager.Instance.PlayedCardInTurn)
                        {
                            return false;
                        }

                        break;
                    case PlayRequirementsType.PlayedBuildingCardInTurn:
                        if (playReq.count > RunManager.Instance.PlayedBuildingCardInTurn)
                        {
                            return false;
                        }

                        break;
                    case PlayRequirementsType.MaxCardInHand:
                        // MaxCardInHand compares with the full hand count, while MinCardInHand
                        // counts only non-quest cards. With count 5, a hand of 6 fails the max
                        // check.
                        if (playReq.count < HandManager.Instance.CardCount)
                        {
                            return false;
                        }

                        break;
                    case PlayRequirementsType.MinCardInHand:
                        if (playReq.count > HandManager.Instance.NonQuestCardCount)
                        {
                            return false;
                        }

                        break;
                    case PlayRequirementsType.CountOfResourceOwned:
                        // As ResourceManager.HaveResource: every resource must reach the requirement.
                        if (!(ResourceManager.Instance.Resources >= playReq.resource))
                        {
                            return false;
                        }

                        break;
                    case PlayRequirementsType.CountOfCardsInDiscardPile:
                        if (playReq.count > DeckManager.Instance.CardCountInPile)
                        {
                            return false;
                        }

                        break;
                    case PlayRequirementsType.OfficerCount:
                        if (playReq.count > ResourceManager.Instance.Officer)
                        {
                            return false;
                        }

                        break;
                    default:
                        // Any other requirement type counts discard-pile cards of the
                        // requirement's card type; count 2 needs at least two such cards there.
                        if (playReq.count > DeckManager.Instance.DiscardPile.FindCards(playReq.cardType).Count)
                        {
                            return false;
                        }

                        break;
                }
            }

            return true;
        }

        public void UpdateHighlight(CardHighlightState state)
        {
            if (highlight == null)
            {
                return;
            }

            // Renderer.material gives this renderer its own material instance, so the tint affects
            // only this card. Default shares its branch with unknown states and resets the amount
            // to 1 with white; Playable and Blocked use highlightStrength with their own colours.
            switch (state)
            {
                case CardHighlightState.Playable:
                    highlight.material.SetFloat("_AddAmount", highlightStrength);
                    highlight.material.SetColor("_AddColor", playable);
                    break;
                case CardHighlightState.Default:
                default:
                    highlight.material.SetFloat("_AddAmount", 1f);
                    highlight.material.SetColor("_AddColor", Color.white);
                    break;
                case CardHighlightState.Blocked:
                    highlight.material.SetFloat("_AddAmount", highlightStrength);
                    highlight.material.SetColor("_AddColor", notPlayable);
                    break;
            }
        }

        public string GetName()
        {
            return cardInfo.cardName.ToString();
        }

        protected UnityEvent GetOnPlayEvents()
        {
            return _onPlay;
        }

        private UnityEvent GetOnDiscardEvents()
        {
            return _onDiscard;
        }


        private UnityEvent GetOnDestroyEvents()
        {
            return _onDestroy;
        }

        public CardSet GetCardSet()
        {
            return cardInfo.cardSet;
        }

        public int GetId()
        {
            return cardInfo.id;
        }

        public DestroyType GetDestroyType()
        {
            return cardInfo.destroyType;
        }

        public void DestroyAnim()
        {
            // The animator needs a state with this exact name. Invoke finds Hide by name one
            // second later, and nameof keeps that name in step with the method.
            GetComponent<Animator>().Play("Card-Destroyed");
            Invoke(nameof(Hide), 1);
        }

        private void Hide()
        {
            gameObject.SetActive(false);

            // Removal is skipped if the card already left the hand, so Hide can follow another
            // removal safely.
            if (HandManager.Instance.Hand.Contains(this))
            {
                HandManager.Instance.RemoveCard(this);
            }
        }

        public int GetCost()
        {
            // The cost is the base plus the extra, clamped to 0..1000; base 3 with an extra of -5
            // gives 0 rather than -2.
            return Mathf.Clamp(_cost + _additionalCost, 0, 1000);
        }

        public int GetDefaultCost()
        {
            return cardInfo.cost;
        }

        public void ChangeCostBy(int value, int min = 0, int max = 15)
        {
            // The extra stacks across calls, and clamping happens only when GetCost reads it.
            _additionalCost += value;
            UpdateCardUI();
        }

        public void ChangeCostBy(int value, int min, CardColor color) => ChangeCostBy(value, min);

        public void ResetCost()
        {
            // Restores the base from the info and drops the extra, then redraws.
            _cost = cardInfo.cost;
            _additionalCost = 0;
            UpdateCardUI();
        }

        public virtual string GetDescription()
        {
            return cardInfo.description.ToString();
        }

        public Sprite GetIcon()
        {
            return cardInfo.cardIcon;
        }

        public CardType GetCardType()
        {
            return cardInfo.CardType();
        }

        public virtual void UpdateCardUI()
        {
            if (_moneyActive)
            {
                costText.text = $"${GetCost().ToString()}";

                // The clamped cost is compared with the info's base cost: higher shows the
                // disadvantage colour, lower shows the advantage colour, and equal shows white.
                if (GetCost() > cardInfo.cost)
                {
                    costText.color = disadvantage;
                }
                else if (GetCost() < cardInfo.cost)
                {
                    costText.color = advantage;
                }
                else
                {
                    costText.color = Color.white;
                }
            }

            nameText.text = GetName();
            image.sprite = GetIcon();
            // Subclasses such as BuildingCard call this method first and then overwrite the
            // description text.
            descriptionText.text = StringMethods.HandleNames(GetDescription(), cardInfoColor);
        }

        public void Localize()
        {
            // Redrawing is enough to localize, since the name and description are turned into
            // strings on every UI update.
            UpdateCardUI();
        }
    }
}
