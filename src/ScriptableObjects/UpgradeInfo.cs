/*
 * Asset for one upgrade: the inherited title and text plus a card set, an id, large and small
 * icons and an upgrade type.
 */
using Classes;
using UnityEngine;
using Enums;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "UpgradeInfo", menuName = "ScriptableObjects/UpgradeInfo", order = 5)]
    public class UpgradeInfo : TitleAndText
    {
        public CardSet set;
        public int id;
        public Sprite icon;
        public Sprite smallIcon;
        public UpgradeType upgradeType;
    }
}
