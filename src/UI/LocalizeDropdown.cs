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

        /// <summary>
        /// Rebuilds every option in the current language while keeping the selection, since
        /// ClearOptions would otherwise lose it.
        /// </summary>
        public void Localize()
        {
            TMP_Dropdown dp = GetComponent<TMP_Dropdown>();
            int val = dp.value;
            dp.ClearOptions();
            
            List<string> options = new();
            foreach (string id in Ids)
            {
                string newStr = LocalizationManager.Instance.GetFromTable(id);
                options.Add(newStr);
            }
            dp.AddOptions(options);
            // Option order follows Ids, so the restored index points at the same entry as before.
            dp.value = val;
        }
    }
}
