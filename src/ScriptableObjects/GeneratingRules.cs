/*
 * Asset holding the structure array used for map generation. The editor warns that changing this
 * array changes what existing seeds produce.
 */
using GridSystem;
using NaughtyAttributes;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "GeneratingRules", menuName = "ScriptableObjects/Map/GeneratingRules", order = 1)]
    public class GeneratingRules : ScriptableObject
    {
        [InfoBox("Seeds generates different results if rules are changed!", EInfoBoxType.Warning)]
        public GeneratingStructure[] structures;
    }
}
