using Classes;
using Enums;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

namespace ScriptableObjects.CardInfos
{
    /// <summary>
    /// Abstract base asset for every card kind. It holds the id, set, stickiness flags, localized
    /// name and description, cost, icon, play requirements, inspector-wired play, discard and
    /// destroy events and a destroy type. Each subclass overrides CardType() to report its kind.
    /// </summary>
    public abstract class CardInfo : ScriptableObject
    {
        public int id;
        public CardSet cardSet;

        public bool sticky;
        public bool discardableSticky;

        public LocalizedTitle cardName;
        public LocalizedText description;

        public int cost;
        [ShowAssetPreview(64, 64)] public Sprite cardIcon;
        public PlayRequirements[] playRequirements;

        public UnityEvent onPlay;
        public UnityEvent onDiscard;
        public UnityEvent onDestroy;
        public DestroyType destroyType;

        public abstract CardType CardType();
    }
}
