/*
 * Fills an unlock card with a header, an icon and a short description chosen by the unlock's type.
 */
using System;
using System.Linq;
using Classes;
using Enums;
using ModeSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIParticles
{
    public class IconUnlockInfo : UnlockInfoPanel
    {
        [SerializeField]
        private TMP_Text desc;
        [SerializeField]
        private Image image;
        [SerializeField] private Sprite resource;
        [SerializeField] private Sprite deskObject;
        [SerializeField] private Sprite set;
        [SerializeField] private Sprite map;
        [SerializeField] private Sprite officer;
        [SerializeField] private Sprite mainB;

        public override void Set(MetaUnlock unlock)
        {
            header.text = unlock.description.ToString();
            // Unlock types not listed here get a null sprite. A GameMode unlock looks up the mode
            // whose id equals unlock.value, and First throws if none matches.
            image.sprite = unlock.type switch
            {
                UnlockType.StartingResource => resource,
                UnlockType.GameMode => GameManager.Instance.gameModes.First(m => m.id == unlock.value).image,
                UnlockType.DeskObject => deskObject,
                UnlockType.SetUnlock => set,
                UnlockType.MainBuilding => mainB,
                UnlockType.StartingOfficer => officer,
                _ => null
            };
            
            // Only starting resources, game modes and starting officers get description text;
            // every other type gets an empty string.
            desc.text = unlock.type switch
            {
                UnlockType.StartingResource => unlock.resources.ToString(),
                UnlockType.GameMode => GameManager.Instance.gameModes.First(m => m.id == unlock.value).title.ToString(),
                UnlockType.StartingOfficer => unlock.value.ToString(),
                _ => ""
            };
        }
    }
}
