/*
 * Common base for upgrades and events. It holds the identifier, icons and localized texts shown
 * for them, and a listener list that subclasses fire through Notify.
 */
using Classes;
using Interfaces;
using Managers;
using SaveSystem.DataTypes;
using ScriptableObjects;
using UnityEngine;
using UnityEngine.Events;

namespace Actions
{
    public abstract class BaseEvent
    {
        public int Id;
        public Sprite Icon;
        public Sprite SmallIcon;
        public LocalizedTitle Name;
        public LocalizedText Description;
        public UnityEvent NotifyListeners = new UnityEvent();
        protected void Notify() => NotifyListeners.Invoke();
    }
}
