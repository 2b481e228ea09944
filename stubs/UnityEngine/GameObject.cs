// Stand-in for UnityEngine.GameObject: components, activation, lookup.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal Transform _transform;
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] internal bool _isAsset;
        [NonSerialized] internal bool _dontDestroyOnLoad;

        /// <summary>
        /// Any int is accepted here. Unity accepts only layers 0 to 31 and reports an error for any
        /// other value.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string can be set here. Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            _name = name;
            bool rect = components != null && components.Contains(typeof(RectTransform));
            AttachTransform(rect ? new RectTransform() : new Transform());
            Engine.RegisterGameObject(this);
            foreach (var type in components ?? Type.EmptyTypes)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        internal void AttachTransform(Transform t)
        {
            t._gameObject = this;
            _transform = t;
            _components.Insert(0, t);
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (_transform._parent == null || _transform._parent._gameObject.activeInHierarchy);

        // A prefab asset (StandIn.Engine.CreateAsset) and everything under it.
        internal bool IsAsset => _transform.root._gameObject._isAsset;

        internal bool IsLive => !_destroyed && activeInHierarchy && !IsAsset;

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Engine.RefreshTree(this);
        }

        /// <summary>
        /// This stub only compares the strings. Unity also reports an error when value is not a
        /// defined tag.
        /// </summary>
        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    _transform.ReplaceWith(new RectTransform());
                }
                return _transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            var c = CreateComponent(type);
            Engine.ComponentAdded(c);
            return c;
        }

        // Adds without any message (used by AddComponent and Instantiate).
        internal Component CreateComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            Engine.RegisterComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t && !c._destroyed)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        // The object searched from is always searched; below it, inactive children are skipped.
        private void CollectInChildren<T>(List<T> result, bool includeInactive, bool self = true)
        {
            if (_destroyed || (!self && !includeInactive && !_activeSelf))
            {
                return;
            }
            result.AddRange(_components.Where(c => !c._destroyed).OfType<T>());
            foreach (var child in _transform._children.ToList())
            {
                child._gameObject.CollectInChildren(result, includeInactive, false);
            }
        }

        /// <summary>
        /// This stub also returns components on inactive objects. Unity's overload without
        /// arguments returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                var c = t._gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        // Active scene objects only; a name with '/' is a path from a root.
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split('/', 2);
                foreach (var root in Engine.Roots.Where(r => r.name == parts[0] && r.activeInHierarchy))
                {
                    var t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
                return null;
            }
            return Engine.AllGameObjects(false).FirstOrDefault(g => g.name == name);
        }
    }
}
