/*
 * Asset holding a list of meta progression unlocks, created from the MetaProgression section of
 * the asset menu.
 */
using System.Collections.Generic;
using Classes;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "MetaUnlockList", menuName = "ScriptableObjects/MetaProgression/MetaUnlockList", order = 1)]
    public class MetaUnlockList : ScriptableObject
    {
        public List<MetaUnlock> list;
    }
}
