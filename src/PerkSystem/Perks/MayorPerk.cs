/*
 * Abstract base for mayor perks. It copies the id and cost from a PerkInfo asset at construction
 * and keeps the asset for display text, leaving OnButtonActivated to each subclass.
 */
using ScriptableObjects;
using UnityEngine;

namespace PerkSystem.Perks
{
    public abstract class MayorPerk
    {
        public int Id;
        public int Cost { get; private set; }

        public readonly PerkInfo Info;

        public MayorPerk(PerkInfo perkInfo)
        {
            Id = perkInfo.id;
            Info = perkInfo;
            Cost = perkInfo.cost;
        }

        public abstract void OnButtonActivated();
    }
}
