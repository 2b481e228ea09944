// Stand-in for Unity's Instantiate: copies objects the way Unity's serializer would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using StandIn;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly _stubs = typeof(Cloner).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            switch (original)
            {
                case GameObject go:
                    return CloneTree(go, parent, worldStays, pos, rot, map);
                case Component c:
                    CloneTree(c.gameObject, parent, worldStays, pos, rot, map);
                    return (Object)map[c];
                case ScriptableObject so:
                    var copy = (ScriptableObject)New(so.GetType());
                    map[so] = copy;
                    CopyFields(so, copy, map, 0);
                    copy._name = so.name + "(Clone)";
                    Engine.RegisterScriptable(copy);
                    return copy;
                default:
                    var other = (Object)New(original.GetType());
                    map[original] = other;
                    CopyFields(original, other, map, 0);
                    other._name = original.name + "(Clone)";
                    return other;
            }
        }

        private static GameObject CloneTree(GameObject original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot, Dictionary<object, object> map)
        {
            var pairs = new List<(Component from, Component to)>();
            var clone = CloneObject(original, map, pairs);
            foreach (var (from, to) in pairs)
            {
                CopyFields(from, to, map, 0);
                if (from is Behaviour b)
                {
                    ((Behaviour)to)._enabled = b._enabled;
                }
            }
            clone._name = original.name + "(Clone)";
            var t = clone.transform;
            var source = original.transform;
            if (parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            if (pos.HasValue)
            {
                t.position = pos.Value;
                t.rotation = rot ?? Quaternion.identity;
            }
            else if (parent == null || worldStays)
            {
                t.position = source.position;
                t.rotation = source.rotation;
            }
            Engine.RefreshTree(clone);
            return clone;
        }

        private static GameObject CloneObject(GameObject original, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go._activeSelf = original._activeSelf;
            go.layer = original.layer;
            go.tag = original.tag;
            map[original] = go;
            map[original.transform] = go.transform;
            pairs.Add((original.transform, go.transform));
            foreach (var c in original._components.Where(c => !(c is Transform) && !c._destroyed).ToList())
            {
                var copy = go.CreateComponent(c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in original.transform._children.ToList())
            {
                var childCopy = CloneObject(child.gameObject, map, pairs);
                childCopy.transform._parent = go.transform;
                go.transform._children.Add(childCopy.transform);
            }
            return go;
        }

        private static object New(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        private static bool IsStub(Type t) => t.Assembly == _stubs;

        private static bool IsEngineBase(Type t) =>
            t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(ValueType);

        // Stand-in types keep all their state (Unity serializes built-in components fully); game
        // types keep public or [SerializeField] fields that are not [NonSerialized] or readonly.
        private static FieldInfo[] FieldsOf(Type type)
        {
            if (_fields.TryGetValue(type, out var cached))
            {
                return cached;
            }
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (IsStub(t) || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && IsSerializable(f.FieldType)))
                    {
                        list.Add(f);
                    }
                }
            }
            return _fields[type] = list.ToArray();
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            if (t.IsInterface || t.IsAbstract || t == typeof(object) || (t.Namespace ?? "").StartsWith("System"))
            {
                return false;
            }
            return IsStub(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (var f in FieldsOf(from.GetType()))
            {
                var value = f.GetValue(from);
                f.SetValue(to, value == null && !IsStub(f.DeclaringType) ? DefaultFor(f.FieldType, depth) : CopyValue(value, map, depth));
            }
        }

        // Unity never leaves serialized strings, lists, arrays or plain serializable classes null.
        private static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (depth < MaxDepth && !typeof(Object).IsAssignableFrom(t) && IsSerializable(t) && t.IsClass)
            {
                var value = New(t);
                CopyFields(value, value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), depth + 1);
                return value;
            }
            return null;
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    var elementType = array.GetType().GetElementType();
                    var arrayCopy = Array.CreateInstance(elementType, array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                    }
                    return arrayCopy;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is decimal)
            {
                return value;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var listCopy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    listCopy.Add(CopyValue(item, map, depth));
                }
                return listCopy;
            }
            if (depth < MaxDepth && IsSerializable(type))
            {
                var copy = New(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}
