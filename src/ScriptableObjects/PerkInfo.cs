/*
 * Asset for one perk: the inherited title and text plus an id and a cost.
 */
using Classes;
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "PerkInfo", menuName = "ScriptableObjects/PerkInfo", order = 7)]
    public class PerkInfo : TitleAndText
    {
        public int id;
        public int cost;
    }
}
