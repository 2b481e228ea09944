// Stand-in for UnityEngine.Transform and RectTransform: hierarchy and local/world TRS.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        // AddComponent<RectTransform>() on a plain object: the new transform takes this one's place.
        internal void ReplaceWith(Transform t)
        {
            var go = _gameObject;
            t._localPosition = _localPosition;
            t._localRotation = _localRotation;
            t._localScale = _localScale;
            t._parent = _parent;
            if (_parent != null)
            {
                _parent._children[_parent._children.IndexOf(this)] = t;
            }
            foreach (var child in _children)
            {
                child._parent = t;
                t._children.Add(child);
            }
            go._components.Remove(this);
            _destroyed = true;
            go.AttachTransform(t);
            Engine.RegisterComponent(t);
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent || IsAncestorOf(p))
            {
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p != null ? p.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.RefreshTree(_gameObject);
        }

        private bool IsAncestorOf(Transform t)
        {
            for (; t != null; t = t._parent)
            {
                if (t == this)
                {
                    return true;
                }
            }
            return false;
        }

        // A direct child by name, or a path "a/b".
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t._children.FirstOrDefault(c => c.name == part && !c._destroyed);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        /// <summary>
        /// A root transform gives 0 here, unlike Unity, which gives its place among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() => _parent != null ? _parent._children.IndexOf(this) : 0;

        /// <summary>
        /// On a root transform this returns without moving anything, unlike Unity, which reorders
        /// it among the scene's root objects.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (_parent == null)
            {
                return;
            }
            _parent._children.Remove(this);
            _parent._children.Insert(Math.Clamp(index, 0, _parent._children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = Quaternion.Normalize(value);
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => _localRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => _parent != null ? _parent.TransformPoint(_localPosition) : _localPosition;
            set => _localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => _parent != null ? _parent.rotation * _localRotation : _localRotation;
            set => localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => _parent != null ? Vector3.Scale(_parent.lossyScale, _localScale) : _localScale;

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent != null ? _parent.TransformPoint(local) : local;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = _parent != null ? _parent.InverseTransformPoint(p) : p;
            var v = Quaternion.Inverse(_localRotation) * (q - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }

        private static float Div(float a, float b) => Math.Abs(b) < 1e-12f ? 0f : a / b;

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f)
            {
                rotation = Quaternion.LookRotation(dir, worldUp);
            }
        }

        public void Rotate(float x, float y, float z) => localRotation = _localRotation * Quaternion.Euler(x, y, z);
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 _sizeDelta = new Vector2(100f, 100f);

        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        // Anchors are not laid out: the anchored position is the local x/y.
        public Vector2 anchoredPosition
        {
            get => new Vector2(_localPosition.x, _localPosition.y);
            set => _localPosition = new Vector3(value.x, value.y, _localPosition.z);
        }

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => _sizeDelta = value;
        }

        /// <summary>
        /// The rect comes from sizeDelta and pivot alone, unlike Unity, where stretched anchors add
        /// a share of the parent's size.
        /// </summary>
        public Rect rect => new Rect(-_sizeDelta.x * pivot.x, -_sizeDelta.y * pivot.y, _sizeDelta.x, _sizeDelta.y);
    }
}
