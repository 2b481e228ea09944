/*
 * Turns the JSON files under a data folder into ScriptableObject instances, caching each one by
 * its relative path, and builds named prefabs lazily from registered builders. Load parses a file
 * and picks the class. It caches the new instance before filling it, then Fill sets each property
 * onto the field of the same name through Convert. Convert chooses a conversion by the field's
 * type and recurses into lists and nested objects. Reference resolves strings into other assets,
 * prefabs or their components, sprites, clips or named placeholders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// Loads the assets in data/ (one JSON file an asset) the way the editor's serializer fills
    /// them: fields by name over the class defaults, references to other assets by path.
    /// </summary>
    public static class Assets
    {
        /// <summary>
        /// Keyed by the path relative to Root without ".json"; an entry Unity has destroyed
        /// compares equal to null and is loaded again.
        /// </summary>
        private static readonly Dictionary<string, Object> _loaded = new();
        /// <summary>
        /// Builders survive Clear, so any prefab dropped by Clear can be rebuilt on its next
        /// request.
        /// </summary>
        private static readonly Dictionary<string, Func<GameObject>> _prefabBuilders = new();
        private static readonly Dictionary<string, GameObject> _prefabs = new();
        private static string _root;

        public static string Root => _root ??= FindRoot();

        private static string FindRoot()
        {
            var fromEnv = System.Environment.GetEnvironmentVariable("DATA_PATH");
            if (!string.IsNullOrEmpty(fromEnv))
            {
                return fromEnv;
            }

            // Walks up from the base directory and accepts the first folder holding both data and
            // src, so running from a build output inside the source tree finds its data folder.
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var data = Path.Combine(dir.FullName, "data");
                if (Directory.Exists(data) && Directory.Exists(Path.Combine(dir.FullName, "src")))
                {
                    return data;
                }
            }

            // The fallback is returned even if it does not exist; reads under it then fail.
            return Path.Combine(Directory.GetCurrentDirectory(), "data");
        }

        /// <summary>
        /// Root and the registered builders are kept.
        /// </summary>
        public static void Clear()
        {
            _loaded.Clear();
            _prefabs.Clear();
        }

        public static void RegisterPrefab(string name, Func<GameObject> build)
        {
            _prefabBuilders[name] = build;
        }

        public static GameObject Prefab(string name)
        {
            // Unity's overloaded == makes a destroyed prefab count as missing, so it is rebuilt.
            if (!_prefabs.TryGetValue(name, out var prefab) || prefab == null)
            {
                if (!_prefabBuilders.TryGetValue(name, out var build))
                {
                    throw new KeyNotFoundException("no prefab " + name);
                }

                prefab = build();
                _prefabs[name] = prefab;
            }

            return prefab;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static List<T> LoadAll<T>(string folder) where T : Object
        {
            // Ordinal sorting gives the same order on every platform, with "B" before "a".
            // Building the path as folder + "/" + name makes the cache key match a direct Load of
            // the same asset.
            return Directory.GetFiles(Path.Combine(Root, folder), "*.json")
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load<T>(folder + "/" + Path.GetFileNameWithoutExtension(f)))
                .ToList();
        }

        private static Object Load(string path, Type expected)
        {
            if (_loaded.TryGetValue(path, out var cached) && cached != null)
            {
                return cached;
            }

            // Throws if the file is absent or is not valid JSON.
            using var doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(Root, path + ".json")));
            var json = doc.RootElement;
            // A top-level "type" naming a class is the asset's class (a card list holds CardInfo
            // subclasses); otherwise "type" is a field of the asset like any other.
            var marker = json.TryGetProperty("type", out var typeName) && typeName.ValueKind == JsonValueKind.String
                ? TryFindType(typeName.GetString())
                : null;
            // A marker that names a class outside the expected hierarchy is ignored, and the
            // expected type is created instead.
            var type = marker != null && expected.IsAssignableFrom(marker) ? marker : expected;
            var asset = ScriptableObject.CreateInstance(type);
            asset.name = Path.GetFileName(path);
            // Caching before Fill lets an asset that refers to itself, directly or through others,
            // get this same instance instead of recursing without end.
            _loaded[path] = asset;
            // Once the marker names a class, "type" is skipped even when that class was rejected
            // above.
            Fill(asset, json, marker != null);
            return asset;
        }

        private static Type TryFindType(string name)
        {
            // Assembly.GetType needs the namespace-qualified name; the first loaded assembly that
            // defines it wins.
            return name == null ? null : AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
        }

        public static Type FindType(string name)
        {
            return TryFindType(name) ?? throw new TypeLoadException("no type " + name);
        }

        private static void Fill(object target, JsonElement json, bool skipType = false)
        {
            foreach (var property in json.EnumerateObject())
            {
                if (skipType && property.Name == "type")
                {
                    continue;
                }

                var field = Kit.FindField(target.GetType(), property.Name);
                // The field's current value is passed so that events and nested objects already on
                // the asset are extended in place, not replaced.
                field.SetValue(target, Convert(property.Value, field.FieldType, field.GetValue(target)));
            }
        }

        private static object Convert(JsonElement json, Type type, object current = null)
        {
            if (json.ValueKind == JsonValueKind.Null)
            {
                return null;
            }

            if (type == typeof(string))
            {
                return json.GetString();
            }

            if (type == typeof(bool))
            {
                return json.GetBoolean();
            }

            if (type.IsEnum)
            {
                // Accepts an enum either by member name or by its integer value.
                return json.ValueKind == JsonValueKind.String
                    ? Enum.Parse(type, json.GetString())
                    : Enum.ToObject(type, json.GetInt32());
            }

            if (type.IsPrimitive)
            {
                // Every number is read as a double and then narrowed, so 3.7 into an int field
                // becomes 4 and 2.5 becomes 2.
                return System.Convert.ChangeType(json.GetDouble(), type);
            }

            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector2Int) || type == typeof(Color))
            {
                // A Color with three components gets an alpha of 1, so [1,0,0] is opaque red.
                var n = json.EnumerateArray().Select(e => e.GetSingle()).ToArray();
                if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
                if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
                // Vector2Int truncates each component, so 2.9 becomes 2.
                if (type == typeof(Vector2Int)) return new Vector2Int((int)n[0], (int)n[1]);
                return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
            }

            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                // Listeners are added to any event the field already holds.
                var unityEvent = (UnityEventBase)(current ?? Activator.CreateInstance(type));
                foreach (var call in json.EnumerateArray())
                {
                    AddCall(unityEvent, call);
                }

                return unityEvent;
            }

            if (typeof(Object).IsAssignableFrom(type))
            {
                return Reference(json.GetString(), type);
            }

            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                // Elements are collected in a List even for arrays, then copied; each element is
                // converted without a current value.
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (var item in json.EnumerateArray())
                {
                    list.Add(Convert(item, element));
                }

                if (!type.IsArray)
                {
                    return list;
                }

                var array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }

            if (json.ValueKind == JsonValueKind.String)
            {
                // LocalizedText and LocalizedTitle take their English text through their constructor.
                var ctor = type.GetConstructors().First(c => c.GetParameters().FirstOrDefault()?.ParameterType == typeof(string));
                var args = ctor.GetParameters().Select((p, i) => i == 0 ? json.GetString() : p.DefaultValue).ToArray();
                return ctor.Invoke(args);
            }

            // Types with neither a parameterless constructor nor value semantics are made
            // uninitialized, so none of their constructors or field initializers run.
            var value = current ?? (type.GetConstructor(Type.EmptyTypes) != null || type.IsValueType
                ? Activator.CreateInstance(type)
                : RuntimeHelpers.GetUninitializedObject(type));
            // The serializer never leaves a string null: a language an entry lacks reads "".
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                         .Where(f => f.FieldType == typeof(string) && f.GetValue(value) == null))
            {
                // Fields that already hold a string keep it; the JSON below can still overwrite
                // them.
                field.SetValue(value, "");
            }

            Fill(value, json);
            return value;
        }

        private static Object Reference(string value, Type type)
        {
            if (value.StartsWith("@"))
            {
                // For example, "@cards/Foo" loads data/cards/Foo.json as the field's type, sharing
                // the cached instance.
                return Load(value.Substring(1), type);
            }

            if (value.StartsWith("prefab:"))
            {
                // 7 is the length of "prefab:".
                var prefab = Prefab(value.Substring(7));
                // Yields null when the prefab lacks a component of the field's type.
                return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            }

            if (type == typeof(Sprite)) return Kit.Sprite(value);
            if (type == typeof(AudioClip)) return Kit.Clip(value);
            // Any other string becomes a new instance of the field's type, created even through a
            // non-public constructor and named after the string.
            var placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = value;
            return placeholder;
        }

        private static void AddCall(UnityEventBase unityEvent, JsonElement call)
        {
            var full = call.GetProperty("call").GetString();
            // "A.B.Run" splits at its last dot into type A.B and method Run.
            var lastDot = full.LastIndexOf('.');
            var type = FindType(full.Substring(0, lastDot));
            var methodName = full.Substring(lastDot + 1);
            object argument = null;
            if (call.TryGetProperty("arg", out var arg))
            {
                // The argument type comes from the first one-parameter method with that name,
                // whether public static or public instance.
                var method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
                    .First(m => m.Name == methodName && m.GetParameters().Length == 1);
                argument = Convert(arg, method.GetParameters()[0].ParameterType);
            }

            // "target": "prefab:Name" is the object an instance method runs on, as a card asset's
            // event targets a component on a prefab asset.
            var target = call.TryGetProperty("target", out var targetName) ? Reference(targetName.GetString(), type) : null;
            // Without "target" the listener has a null target, which suits a static method.
            unityEvent.AddPersistentListener(type, target, methodName, argument);
        }
    }
}
