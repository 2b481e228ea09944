/*
 * Replaces the attached TMP_Text with the localized string for id.
 */
using Interfaces;
using Managers;
using Steamworks;
using TMPro;
using UnityEngine;

namespace UI
{
    [RequireComponent(typeof(TMP_Text))]
    public class LocalizeUI : MonoBehaviour, ILocalize
    {
        public string id;
        public void Localize()
        {
            string localized = LocalizationManager.Instance.GetFromTable(id);
            // An empty lookup result leaves the current text in place.
            if (localized != string.Empty)
                GetComponent<TMP_Text>().text = localized;
        }
    }
}
