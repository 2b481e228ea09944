/*
 * Mayor perk chosen by the sandbox mode rule. When activated, it destroys the hand and opens the
 * card library panel.
 */
using CardSystem;
using Managers;
using UI.UIPanels;
using UnityEngine;

namespace PerkSystem.Perks
{
    public class SandboxPerk : MayorPerk
    {
        public SandboxPerk(ScriptableObjects.PerkInfo perkInfo) : base(perkInfo){ }

        public override void OnButtonActivated()
        {
            HandManager.Instance.DestroyHand(true);
            UIManager.Instance.OpenPanel(CardLibraryPanel.Instance);
        }
    }
}
