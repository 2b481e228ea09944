// Stand-in for UnityEngine core: Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?._transform;

        internal override string GetName() => _gameObject != null ? _gameObject.name : _name;

        internal override void SetName(string value)
        {
            if (_gameObject != null)
            {
                _gameObject.name = value;
            }
        }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public bool CompareTag(string value) => _gameObject.CompareTag(value);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);

        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool _enabled = true;
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _enabledCalled;
        [NonSerialized] internal bool _started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                Engine.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
            _name = "";
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.RegisterScriptable(so);
            return so;
        }
    }
}
