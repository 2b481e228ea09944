// Stand-in engine driver: object registry, messages, frames, destroys, timers and scene loads.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        public static float FrameStep = 1f / 60f;
        public static Action<int> SceneBuilder;
        public static bool QuitRequested;
        public static string Version = "1.0.0";

        // Read by Input.mousePosition and the Input System's Mouse.current; frames are Time.frameCount values.
        public static Vector2 MousePosition;
        public static int MouseLeftPressedFrame = -1;
        public static int MouseLeftReleasedFrame = -1;

        public static event Action Quit;

        public static int ActiveSceneIndex { get; private set; }

        private sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
        }

        private static readonly Dictionary<Type, Messages> _messages = new Dictionary<Type, Messages>();
        private static readonly Dictionary<Type, int> _order = new Dictionary<Type, int>();
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        private static readonly List<ScriptableObject> _scriptables = new List<ScriptableObject>();
        private static readonly List<Camera> _cameras = new List<Camera>();
        private static readonly List<Collider> _colliders = new List<Collider>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<(Object obj, double time)> _destroyTimers = new List<(Object, double)>();
        private static readonly List<(MonoBehaviour owner, string method, double time)> _invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<(AsyncOperation op, int index, int frame)> _asyncLoads = new List<(AsyncOperation, int, int)>();
        private static Behaviour[] _sorted;
        private static int? _pendingLoad;
        private static int _building;

        internal static bool Building => _building > 0;

        // ---- driver API ----

        public static void SetExecutionOrder(Type type, int order)
        {
            _order[type] = order;
            _sorted = null;
        }

        public static void BeginBuild() => _building++;

        public static void EndBuild()
        {
            if (_building == 0 || --_building > 0)
            {
                return;
            }
            foreach (var b in Sorted())
            {
                Refresh(b);
            }
            // Like a scene load, a build ends its frame: duplicates destroyed in Awake go now.
            ProcessDestroys();
        }

        public static GameObject CreateAsset(string name)
        {
            var go = new GameObject(name);
            go._isAsset = true;
            return go;
        }

        public static IEnumerable<GameObject> Roots => RootsAndAssets.Where(g => !g._isAsset).ToList();

        // Scene roots and prefab assets.
        private static List<GameObject> RootsAndAssets =>
            _objects.Where(g => !g._destroyed && g._transform._parent == null).ToList();

        public static void LoadScene(int index) => _pendingLoad = index;

        public static void RequestQuit()
        {
            QuitRequested = true;
            Quit?.Invoke();
        }

        public static AudioClip BlankClip(string name, float length) => new AudioClip(name, length);

        public static void RunFor(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4));
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            // Time moves on by the fixed FrameStep passed here each frame, not by the real time
            // between frames that Unity measures, so runs repeat exactly.
            Time.Advance(FrameStep);
            var list = Sorted();
            foreach (var b in list)
            {
                if (!b._destroyed && !b._started && b._awoken && b._enabledCalled)
                {
                    b._started = true;
                    Send(b, MessagesOf(b.GetType()).Start);
                }
            }
            // Trigger enters are sent once per frame, after Start and before Update. Unity sends
            // them from its fixed-timestep physics step, which can run zero, one or several times
            // in a frame.
            Physics.SendTriggerEnters();
            foreach (var b in list)
            {
                if (!b._destroyed && b._started && b._enabledCalled)
                {
                    Send(b, MessagesOf(b.GetType()).Update);
                }
            }
            foreach (var b in list)
            {
                if (!b._destroyed && b._started && b._enabledCalled)
                {
                    Send(b, MessagesOf(b.GetType()).LateUpdate);
                }
            }
            // Coroutines are ticked here, after LateUpdate. In Unity, a coroutine waiting on yield
            // return null resumes after Update and before LateUpdate, so code that counts on that
            // order behaves differently here.
            Coroutines.Tick();
            RunTimers();
            ProcessDestroys();
            ProcessLoads();
        }

        public static void Reset()
        {
            _building = 0;
            foreach (var go in RootsAndAssets)
            {
                DestroyNow(go);
            }
            foreach (var so in _scriptables.ToList())
            {
                DestroyNow(so);
            }
            _objects.Clear();
            _behaviours.Clear();
            _scriptables.Clear();
            _cameras.Clear();
            _colliders.Clear();
            _sorted = null;
            _pendingDestroy.Clear();
            _destroyTimers.Clear();
            _invokes.Clear();
            _asyncLoads.Clear();
            _pendingLoad = null;
            Coroutines.Clear();
            Time.ResetClock();
            QuitRequested = false;
            ActiveSceneIndex = 0;
            MousePosition = Vector2.zero;
            MouseLeftPressedFrame = -1;
            MouseLeftReleasedFrame = -1;
            PlayerPrefs.DropCache();
            SceneManager.ClearListeners();
        }

        // ---- registry ----

        internal static void RegisterGameObject(GameObject go) => _objects.Add(go);

        internal static void RegisterComponent(Component c)
        {
            if (c is Camera camera)
            {
                _cameras.RemoveAll(x => x._destroyed);
                _cameras.Add(camera);
            }
            if (c is Collider collider)
            {
                _colliders.RemoveAll(x => x._destroyed);
                _colliders.Add(collider);
            }
            if (c is Behaviour b)
            {
                _behaviours.Add(b);
                _sorted = null;
            }
        }

        internal static void RegisterScriptable(ScriptableObject so)
        {
            _scriptables.Add(so);
            var m = MessagesOf(so.GetType());
            Send(so, m.Awake);
            Send(so, m.OnEnable);
        }

        // Live scene cameras / colliders on active objects, in creation order.
        internal static IEnumerable<Camera> Cameras => _cameras.Where(c => !c._destroyed && c._gameObject.IsLive).ToList();

        internal static IEnumerable<Collider> Colliders => _colliders.Where(c => !c._destroyed && c._gameObject.IsLive).ToList();

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b)
            {
                Refresh(b);
            }
        }

        private static Behaviour[] Sorted()
        {
            if (_sorted == null)
            {
                _behaviours.RemoveAll(b => b._destroyed);
                // Behaviours with the same execution order run in creation order, by id, where
                // Unity leaves their order undefined.
                _sorted = _behaviours.OrderBy(b => OrderOf(b.GetType())).ThenBy(b => b._id).ToArray();
            }
            return _sorted;
        }

        private static int OrderOf(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (_order.TryGetValue(t, out int o))
                {
                    return o;
                }
            }
            return 0;
        }

        // Depth-first from the roots in creation order; scene objects, and prefab assets if asked.
        internal static IEnumerable<GameObject> AllGameObjects(bool includeInactive, bool includeAssets = false)
        {
            var result = new List<GameObject>();
            foreach (var root in includeAssets ? RootsAndAssets : Roots)
            {
                Collect(root, result, includeInactive);
            }
            return result;
        }

        private static void Collect(GameObject go, List<GameObject> result, bool includeInactive)
        {
            if (!includeInactive && !go._activeSelf)
            {
                return;
            }
            result.Add(go);
            foreach (var child in go._transform._children.ToList())
            {
                Collect(child._gameObject, result, includeInactive);
            }
        }

        internal static IEnumerable<T> FindAll<T>(bool includeInactive, bool includeAssets = false) where T : Object
        {
            foreach (var go in AllGameObjects(includeInactive, includeAssets))
            {
                if (go is T g)
                {
                    yield return g;
                }
                foreach (var c in go._components.ToList())
                {
                    if (c is T t && !c._destroyed)
                    {
                        yield return t;
                    }
                }
            }
            foreach (var so in _scriptables.ToList())
            {
                if (so is T s && !so._destroyed)
                {
                    yield return s;
                }
            }
        }

        // ---- messages ----

        private static Messages MessagesOf(Type type)
        {
            if (!_messages.TryGetValue(type, out var m))
            {
                m = new Messages
                {
                    Awake = Find(type, "Awake"),
                    OnEnable = Find(type, "OnEnable"),
                    Start = Find(type, "Start"),
                    Update = Find(type, "Update"),
                    LateUpdate = Find(type, "LateUpdate"),
                    OnDisable = Find(type, "OnDisable"),
                    OnDestroy = Find(type, "OnDestroy")
                };
                _messages[type] = m;
            }
            return m;
        }

        internal static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                var m = t.GetMethod(name, flags, null, parameters, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        // Calls a message with its arguments; an IEnumerator result (Start as a coroutine) is started
        // as a coroutine.
        internal static void Send(Object target, MethodInfo method, params object[] args)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                // Exceptions from a message are reported and the frame goes on, as in Unity. Here
                // any message that returns an IEnumerator is started as a coroutine, while Unity
                // runs Start this way but not Awake, Update or LateUpdate.
                var r = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is System.Collections.IEnumerator e && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(e);
                }
            }
            catch (Exception e)
            {
                ReportException(e);
            }
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable in line with its object's state.
        internal static void Refresh(Behaviour b)
        {
            if (Building || b._destroyed || b._gameObject == null)
            {
                return;
            }
            var go = b._gameObject;
            var m = MessagesOf(b.GetType());
            if (!go.IsLive)
            {
                if (b._enabledCalled)
                {
                    b._enabledCalled = false;
                    Send(b, m.OnDisable);
                }
                if (b is MonoBehaviour mb && !go.activeInHierarchy)
                {
                    Coroutines.StopAll(mb);
                }
                return;
            }
            if (!b._awoken)
            {
                b._awoken = true;
                Send(b, m.Awake);
            }
            bool should = !b._destroyed && go.IsLive && b._enabled;
            if (should && !b._enabledCalled)
            {
                b._enabledCalled = true;
                Send(b, m.OnEnable);
            }
            else if (!should && b._enabledCalled)
            {
                b._enabledCalled = false;
                Send(b, m.OnDisable);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (Building || go == null)
            {
                return;
            }
            var behaviours = new List<Behaviour>();
            CollectBehaviours(go, behaviours);
            foreach (var b in behaviours)
            {
                Refresh(b);
            }
        }

        private static void CollectBehaviours(GameObject go, List<Behaviour> result)
        {
            result.AddRange(go._components.OfType<Behaviour>());
            foreach (var child in go._transform._children.ToList())
            {
                CollectBehaviours(child._gameObject, result);
            }
        }

        public static void ReportException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            string where = FirstGameFrame(e);
            Console.Out.WriteLine($"exception: {e.GetType().Name}: {OneLine(e.Message)}" + (where != null ? " at " + where : ""));
            Application.RaiseLog($"{e.GetType().Name}: {e.Message}", e.StackTrace ?? "", LogType.Exception);
        }

        internal static string OneLine(string s) => (s ?? "").Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');

        // The first stack frame that belongs to game code (not the stand-ins or the framework).
        private static string FirstGameFrame(Exception e)
        {
            foreach (var frame in new StackTrace(e, false).GetFrames())
            {
                var m = frame.GetMethod();
                var t = m?.DeclaringType;
                if (t == null || t.Assembly == typeof(Engine).Assembly)
                {
                    continue;
                }
                string asm = t.Assembly.GetName().Name ?? "";
                if (asm.StartsWith("System") || asm.StartsWith("Microsoft") || asm == "mscorlib" || asm == "netstandard")
                {
                    continue;
                }
                string method = m.Name;
                while (t.Name.StartsWith("<") && t.DeclaringType != null)
                {
                    if (t.Name.IndexOf('>') > 1 && !t.Name.StartsWith("<>"))
                    {
                        method = t.Name.Substring(1, t.Name.IndexOf('>') - 1);
                    }
                    t = t.DeclaringType;
                }
                if (method.StartsWith("<") && method.IndexOf('>') > 1)
                {
                    method = method.Substring(1, method.IndexOf('>') - 1);
                }
                return $"{t.FullName}.{method}";
            }
            return null;
        }

        // ---- destroy, timers, scene loads ----

        internal static void DestroyLater(Object obj, float t)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (t > 0f)
            {
                _destroyTimers.Add((obj, Time.timeAsDouble + t));
            }
            else if (!_pendingDestroy.Contains(obj))
            {
                _pendingDestroy.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    DestroyGameObject(t._gameObject);
                    break;
                case Component c:
                    DestroyComponents(new List<Component> { c });
                    c._gameObject._components.Remove(c);
                    break;
                case ScriptableObject so:
                    var m = MessagesOf(so.GetType());
                    Send(so, m.OnDisable);
                    Send(so, m.OnDestroy);
                    so._destroyed = true;
                    _scriptables.Remove(so);
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all, true);
            var components = all.SelectMany(g => g._components).ToList();
            DestroyComponents(components);
            go._transform._parent?._children.Remove(go._transform);
            go._transform._parent = null;
            foreach (var g in all)
            {
                g._destroyed = true;
                _objects.Remove(g);
            }
        }

        private static void DestroyComponents(List<Component> components)
        {
            var behaviours = components.OfType<Behaviour>().Where(b => !b._destroyed).ToList();
            foreach (var b in behaviours.Where(b => b._enabledCalled))
            {
                b._enabledCalled = false;
                Send(b, MessagesOf(b.GetType()).OnDisable);
            }
            foreach (var b in behaviours.Where(b => b._awoken))
            {
                Send(b, MessagesOf(b.GetType()).OnDestroy);
            }
            foreach (var c in components)
            {
                c._destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
            }
            _sorted = null;
        }

        private static void ProcessDestroys()
        {
            while (_pendingDestroy.Count > 0)
            {
                var batch = _pendingDestroy.ToList();
                _pendingDestroy.Clear();
                foreach (var obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time) => _invokes.Add((owner, method, Time.timeAsDouble + time));

        private static void RunTimers()
        {
            double now = Time.timeAsDouble + 1e-6;
            foreach (var inv in _invokes.Where(i => i.time <= now).ToList())
            {
                _invokes.Remove(inv);
                if (inv.owner)
                {
                    Send(inv.owner, Find(inv.owner.GetType(), inv.method));
                }
            }
            foreach (var d in _destroyTimers.Where(d => d.time <= now).ToList())
            {
                _destroyTimers.Remove(d);
                DestroyLater(d.obj, 0f);
            }
        }

        internal static AsyncOperation LoadSceneAsync(int index)
        {
            var op = new AsyncOperation();
            _asyncLoads.Add((op, index, Time.frameCount));
            return op;
        }

        private static void ProcessLoads()
        {
            if (_pendingLoad.HasValue)
            {
                int index = _pendingLoad.Value;
                _pendingLoad = null;
                DoLoad(index);
            }
            foreach (var load in _asyncLoads.ToList())
            {
                // An async load finishes on the first frame after its request, or on the first
                // frame after allowSceneActivation becomes true. Unity's loading time instead
                // depends on the scene and the platform.
                if (Time.frameCount <= load.frame)
                {
                    continue;
                }
                if (!load.op.allowSceneActivation)
                {
                    load.op._progress = 0.9f;
                    continue;
                }
                _asyncLoads.Remove(load);
                DoLoad(load.index);
                load.op.Finish();
            }
        }

        private static void DoLoad(int index)
        {
            var old = SceneManager.GetActiveScene();
            foreach (var root in Roots.Where(r => !r._dontDestroyOnLoad))
            {
                DestroyNow(root);
            }
            ActiveSceneIndex = index;
            BeginBuild();
            try
            {
                SceneBuilder?.Invoke(index);
            }
            catch (Exception e)
            {
                ReportException(e);
            }
            finally
            {
                EndBuild();
            }
            SceneManager.RaiseLoaded(old, SceneManager.GetActiveScene());
        }

        internal static string DefaultDataPath()
        {
            string env = System.Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
            string path = !string.IsNullOrEmpty(env)
                ? env
                : Path.Combine(LocalAppData(), "city-builder");
            Directory.CreateDirectory(path);
            return path;
        }

        private static string LocalAppData()
        {
            string local = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(local))
            {
                local = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".local", "share");
            }
            return local;
        }
    }
}
