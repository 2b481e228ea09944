// Stand-in for UnityEngine coroutines: Coroutine, yield instructions and the scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal object _wait;
        internal double _resumeAt;
        internal int _yieldFrame;
        internal bool _done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds) => _seconds = seconds;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate) => _predicate = predicate;

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate) => _predicate = predicate;

        public override bool keepWaiting => _predicate();
    }

    // Each frame after LateUpdate every coroutine whose wait is over runs to its next yield.
    internal static class Coroutines
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { _owner = owner, _routine = routine };
            _running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c != null)
            {
                c._done = true;
                _running.Remove(c);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in _running.Where(c => ReferenceEquals(c._owner, owner)).ToList())
            {
                Stop(c);
            }
        }

        internal static void Clear() => _running.Clear();

        internal static void Tick()
        {
            foreach (var c in _running.ToList())
            {
                if (c._done)
                {
                    continue;
                }
                if (!c._owner || !c._owner.gameObject.activeInHierarchy)
                {
                    Stop(c);
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(c);
                }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                    Stop(c);
                    continue;
                }
                if (ready)
                {
                    Step(c);
                }
            }
        }

        private static bool Ready(Coroutine c)
        {
            int frame = Time.frameCount;
            switch (c._wait)
            {
                case Coroutine child:
                    return child._done;
                case WaitForSeconds _:
                    return Time.timeAsDouble + 1e-5 >= c._resumeAt && frame > c._yieldFrame;
                case CustomYieldInstruction custom:
                    return frame > c._yieldFrame && !custom.keepWaiting;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return frame > c._yieldFrame;
            }
        }

        private static void Step(Coroutine c)
        {
            while (!c._done)
            {
                bool moved;
                try
                {
                    moved = c._routine.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                    moved = false;
                }
                if (c._done)
                {
                    return;
                }
                if (!moved)
                {
                    Finish(c);
                    return;
                }
                var y = c._routine.Current;
                c._wait = y;
                c._yieldFrame = Time.frameCount;
                if (y is WaitForSeconds ws)
                {
                    c._resumeAt = Time.timeAsDouble + ws._seconds;
                }
                else if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    var child = Start(c._owner, nested);
                    c._wait = child;
                    if (child == null || child._done)
                    {
                        continue;
                    }
                }
                else if (y is Coroutine done && done._done)
                {
                    continue;
                }
                return;
            }
        }

        // A finished coroutine resumes the ones waiting for it at once, as Unity does.
        private static void Finish(Coroutine c)
        {
            c._done = true;
            _running.Remove(c);
            foreach (var waiting in _running.Where(w => w._wait == c && !w._done).ToList())
            {
                Step(waiting);
            }
        }
    }
}
