// Stand-in for UnityEngine.Object: fake null, Instantiate, Destroy, DontDestroyOnLoad, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;

        [NonSerialized] internal readonly int _id = ++_nextId;
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] internal string _name = "";

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;

        internal virtual void SetName(string value) => _name = value;

        public int GetInstanceID() => _id;

        // Unity's fake null: a destroyed object compares equal to null.
        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>
        /// Equals here is plain reference identity, so a destroyed object's Equals(null) is false,
        /// while Unity's Equals uses the same fake-null comparison as ==.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => _id;

        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, null, null);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Instantiate(original, null, true, position, rotation);

        public static void Destroy(Object obj) => Engine.DestroyLater(obj, 0f);

        public static void Destroy(Object obj, float t) => Engine.DestroyLater(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsNull(go))
            {
                go.transform.root.gameObject._dontDestroyOnLoad = true;
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll<T>(false).ToArray();
    }

    public static class Resources
    {
        // Includes inactive scene objects and prefab assets, so what is made from a prefab later
        // carries what was done to it.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindAll<T>(true, true).ToArray();
    }
}
