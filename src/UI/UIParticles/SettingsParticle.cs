/*
 * The base class for settings controls. Subclasses call OnValueChanged from their widget's change
 * callback, and listeners subscribe to ValueChanged.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace UI.UIParticles
{
    public abstract class SettingsParticle : MonoBehaviour
    {
        [SerializeField] private TMP_Text header;
        /// <summary>
        /// Excluded from serialization so listeners are only added from code, and readonly so the
        /// event object itself is never replaced.
        /// </summary>
        [NonSerialized] public readonly UnityEvent ValueChanged = new();

        protected void OnValueChanged()
        {
            ValueChanged?.Invoke();
        }
    }
}
