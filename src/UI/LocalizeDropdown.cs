/*
 * Rebuilds a TMP_Dropdown's options from localization ids on each Localize call and keeps the
 * chosen index.
 */
using System.Collections.Generic;
using Interfaces;
using Managers;
using TMPro;
using UnityEngine;

namespace UI
{
    [RequireComponent(typeof(TMP_Dropdown))]
    public class LocalizeDropdown : MonoBehaviour, ILocalize
    {
        public List<string> Ids;

        public void Localize()
        {
            TMP_Dropdown dropdown = GetComponent<TMP_Dropdown>();
            // ClearOptions drops the current list, so the index is saved first and restored after
            // the new options are added.
            int selectedIndex = dropdown.value;
            dropdown.ClearOptions();
            
            List<string> options = new();
            foreach (string id in Ids)
            {
                // Options follow the order of Ids, so option index n always matches Ids[n].
                string localized = LocalizationManager.Instance.GetFromTable(id);
                options.Add(localized);
            }
            dropdown.AddOptions(options);
            dropdown.value = selectedIndex;
        }
    }
}
