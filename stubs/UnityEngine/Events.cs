// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and persistent (serialized) calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // One call wired "in the editor": a method on a target object (or a static one on targetType).
    [Serializable]
    public sealed class PersistentCall
    {
        public Type targetType;
        public Object target;
        public string methodName;
        public object argument;

        internal void Invoke(object[] eventArgs)
        {
            if (!ReferenceEquals(target, null) && !target)
            {
                return;
            }
            var type = !ReferenceEquals(target, null) ? target.GetType() : targetType;
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            object[] args = argument != null ? new[] { argument } : eventArgs;
            var method = type?.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && Fits(m, args))
                ?? type?.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == 0);
            if (method == null)
            {
                throw new MissingMethodException($"{type?.Name ?? "?"}.{methodName} not found for a persistent call");
            }
            var ps = method.GetParameters();
            var callArgs = ps.Length == 0 ? null : args.Select((a, i) => Convert(a, ps[i].ParameterType)).ToArray();
            method.Invoke(method.IsStatic ? null : target, BindingFlags.DoNotWrapExceptions, null, callArgs, null);
        }

        private static bool Fits(MethodInfo m, object[] args)
        {
            var ps = m.GetParameters();
            if (ps.Length != args.Length)
            {
                return false;
            }
            for (int i = 0; i < ps.Length; i++)
            {
                var t = ps[i].ParameterType;
                bool ok = args[i] == null ? !t.IsValueType : t.IsInstanceOfType(args[i]) || (IsNumber(t) && IsNumber(args[i].GetType()));
                if (!ok)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IsNumber(Type t) => t == typeof(int) || t == typeof(float) || t == typeof(double) || t == typeof(long);

        private static object Convert(object value, Type type) =>
            value != null && IsNumber(type) && !type.IsInstanceOfType(value) ? System.Convert.ChangeType(value, type) : value;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> _persistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> _listeners = new List<Delegate>();

        public int GetPersistentEventCount() => _persistentCalls.Count;

        public string GetPersistentMethodName(int index) => _persistentCalls[index].methodName;

        /// <summary>
        /// Unity's UnityEventBase has no public way to add a persistent call; persistent calls are
        /// set up in the editor. This stub adds one at runtime, and RemoveAllListeners leaves it in
        /// place.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName) => AddPersistentListener(null, target, methodName, null);

        // targetType is used when target is null (a static method); argument null means "no argument".
        public void AddPersistentListener(Type targetType, Object target, string methodName, object argument)
        {
            _persistentCalls.Add(new PersistentCall
            {
                targetType = targetType ?? target?.GetType(),
                target = target,
                methodName = methodName,
                argument = argument
            });
        }

        public void RemoveAllListeners() => _listeners.Clear();

        protected void AddDelegate(Delegate d)
        {
            if (d != null)
            {
                _listeners.Add(d);
            }
        }

        protected void RemoveDelegate(Delegate d) => _listeners.Remove(d);

        // Persistent calls first (in order), then a snapshot of the runtime listeners.
        protected IEnumerable<TDelegate> Calls<TDelegate>(params object[] args) where TDelegate : Delegate
        {
            foreach (var call in _persistentCalls.ToList())
            {
                call.Invoke(args);
            }
            return _listeners.OfType<TDelegate>().ToList();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);

        public void RemoveListener(UnityAction call) => RemoveDelegate(call);

        public void Invoke()
        {
            foreach (var call in Calls<UnityAction>())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls<UnityAction<T0>>(new object[] { arg0 }))
            {
                call(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);

        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in Calls<UnityAction<T0, T1>>(new object[] { arg0, arg1 }))
            {
                call(arg0, arg1);
            }
        }
    }
}
