/*
 * Describes one unlock as a ScriptableObject asset, with a localized description, an xp amount and
 * an unlock type. The inspector, through NaughtyAttributes, shows only the field that the chosen
 * type uses: value for the seven types IdBool lists, resources for StartingResource, and set for
 * SetUnlock.
 */
using NaughtyAttributes;
using UnityEngine;

namespace Classes
{
    [System.Serializable]
    public class MetaUnlock : ScriptableObject
    {
        /// <summary>
        /// NonSerialized, so it is not saved in the asset and is only set at runtime.
        /// </summary>
        [System.NonSerialized] public int Level;
        public LocalizedText description;
        public int xp;
        public Enums.UnlockType type;

        /// <summary>
        /// Used only as the ShowIf condition for value; it is true for seven unlock types and false
        /// for every other type.
        /// </summary>
        private bool IdBool
        {
            get
            {
                switch (type)
                {
                    case Enums.UnlockType.Festival:
                    case Enums.UnlockType.Upgrade:
                    case Enums.UnlockType.StartingProject:
                    case Enums.UnlockType.CardToHand:
                    case Enums.UnlockType.StartingOfficer:
                    case Enums.UnlockType.DeskObject:
                    case Enums.UnlockType.GameMode:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// AllowNesting lets the ShowIf condition work when this class appears nested inside
        /// another serialized object.
        /// </summary>
        [ShowIf(nameof(IdBool)), AllowNesting] public int value;
        [ShowIf("type", Enums.UnlockType.StartingResource), AllowNesting] public CityResources resources;
        [ShowIf("type", Enums.UnlockType.SetUnlock), AllowNesting] public Enums.CardSet set;
    }
}
