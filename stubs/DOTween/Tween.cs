// Stand-in for DOTween: tweens (Tween, Tweener, TweenerCore), the DOTween manager and its hidden frame runner.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using StandIn;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object Target;
        internal float Duration;
        internal float Delay;
        internal float DelayElapsed;
        internal float Position;
        internal int Loops = 1;
        internal LoopType LoopKind;
        internal Ease EaseType = DOTween.defaultEaseType;
        internal AnimationCurve EaseCurve;
        internal bool IsFrom;
        internal bool IsRelative;
        internal bool Started;
        internal bool Killed;
        internal bool Paused;
        internal int CreatedFrame;
        internal TweenCallback OnCompleteAction;

        public bool IsActive()
        {
            return !Killed;
        }

        public void Kill(bool complete = false)
        {
            if (Killed)
            {
                return;
            }
            if (complete)
            {
                Finish();
            }
            Killed = true;
        }

        // The target was a UnityEngine.Object that has been destroyed since.
        internal bool TargetGone => Target is UnityEngine.Object o && o == null;

        internal abstract void Startup();

        internal abstract void ApplyAt(float easedT);

        internal abstract void ApplyEnd(bool atStart);

        internal abstract void RewindValue();

        internal float EaseAt(float t)
        {
            return EaseCurve != null ? EaseCurve.Evaluate(t) : EaseCurves.Evaluate(EaseType, t);
        }

        // Runs one frame of dt seconds: the delay first, then the loops.
        internal void Advance(float dt)
        {
            if (DelayElapsed < Delay)
            {
                DelayElapsed += dt;
                if (DelayElapsed < Delay)
                {
                    return;
                }
                dt = DelayElapsed - Delay;
            }
            if (!Started)
            {
                Startup();
            }
            Position += dt;
            if (Duration <= 0f)
            {
                Finish();
                return;
            }
            int loopsDone = (int)(Position / Duration);
            if (Loops > 0 && loopsDone >= Loops)
            {
                Finish();
                return;
            }
            float t = (Position - loopsDone * Duration) / Duration;
            bool backwards = LoopKind == LoopType.Yoyo && (loopsDone & 1) == 1;
            ApplyAt(EaseAt(backwards ? 1f - t : t));
        }

        // Sets the exact final value, then calls OnComplete.
        internal void Finish()
        {
            if (!Started)
            {
                Startup();
            }
            Killed = true;
            ApplyEnd(LoopKind == LoopType.Yoyo && Loops > 0 && Loops % 2 == 0);
            OnCompleteAction?.Invoke();
        }

        internal void Rewind(bool includeDelay)
        {
            if (Started)
            {
                RewindValue();
            }
            Position = 0f;
            if (includeDelay)
            {
                DelayElapsed = 0f;
            }
            Paused = true;
        }
    }

    public abstract class Tweener : Tween
    {
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);

    // T1 is the property's type, T2 the type the tween moves (e.g. Quaternion moved as Euler Vector3).
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue;
        public T2 endValue;
        public TPlugOptions plugOptions;

        internal DOGetter<T2> Getter;
        internal DOSetter<T2> Setter;
        internal T2 GivenValue;
        // (current, given) -> end value; null means the given value is the end value.
        internal Func<T2, T2, T2> Compose;
        // Punch and shake: (start, t) -> value; such tweens move around the start and end on it.
        internal Func<T2, float, T2> Offset;

        internal TweenerCore(object target, DOGetter<T2> getter, DOSetter<T2> setter, T2 endValue, float duration)
        {
            Target = target;
            Getter = getter;
            Setter = setter;
            GivenValue = endValue;
            this.endValue = endValue;
            Duration = duration;
            DOTween.Add(this);
        }

        internal override void Startup()
        {
            Started = true;
            T2 current = Getter();
            T2 target = IsRelative ? TweenMath.Add(current, GivenValue) : Compose != null ? Compose(current, GivenValue) : GivenValue;
            if (IsFrom && Offset == null)
            {
                startValue = target;
                endValue = current;
                Setter(startValue);
            }
            else
            {
                startValue = current;
                endValue = target;
            }
        }

        internal override void ApplyAt(float easedT)
        {
            Setter(Offset != null ? Offset(startValue, easedT) : TweenMath.Lerp(startValue, endValue, easedT));
        }

        internal override void ApplyEnd(bool atStart)
        {
            Setter(Offset != null || atStart ? startValue : endValue);
        }

        internal override void RewindValue()
        {
            Setter(startValue);
        }
    }

    // Unclamped component-wise arithmetic on the value types tweens move.
    internal static class TweenMath
    {
        public static T Lerp<T>(T a, T b, float t)
        {
            switch (a)
            {
                case float f:
                    return (T)(object)(f + ((float)(object)b - f) * t);
                case Vector2 v:
                    Vector2 w = (Vector2)(object)b;
                    return (T)(object)new Vector2(v.x + (w.x - v.x) * t, v.y + (w.y - v.y) * t);
                case Vector3 v:
                    return (T)(object)Lerp3(v, (Vector3)(object)b, t);
                case Color c:
                    Color d = (Color)(object)b;
                    return (T)(object)new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t);
                // Types other than float, Vector2, Vector3 and Color are not interpolated: the
                // start value holds until t reaches 1, then jumps to the end value. DOTween has
                // plugins that tween more types, such as Rect and string.
                default:
                    return t < 1f ? a : b;
            }
        }

        public static T Add<T>(T a, T b)
        {
            switch (a)
            {
                case float f:
                    return (T)(object)(f + (float)(object)b);
                case Vector2 v:
                    Vector2 w = (Vector2)(object)b;
                    return (T)(object)new Vector2(v.x + w.x, v.y + w.y);
                case Vector3 v:
                    return (T)(object)Add3(v, (Vector3)(object)b);
                case Color c:
                    Color d = (Color)(object)b;
                    return (T)(object)new Color(c.r + d.r, c.g + d.g, c.b + d.b, c.a + d.a);
                default:
                    // For those other types, SetRelative adds nothing: the given value is used as
                    // it stands.
                    return b;
            }
        }

        public static Vector3 Lerp3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 Add3(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 Scale3(Vector3 a, float k)
        {
            return new Vector3(a.x * k, a.y * k, a.z * k);
        }
    }

    // Hidden DontDestroyOnLoad object whose Update advances every live tween.
    public class TweenRunner : MonoBehaviour
    {
        private void Update()
        {
            // Every tween advances here in Update by the scaled Time.deltaTime. DOTween's late,
            // fixed, manual and timescale-independent update modes are not available in this stub.
            DOTween.Step(Time.deltaTime);
        }

        private void OnDestroy()
        {
            DOTween.RunnerDestroyed(this);
        }
    }
}

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        private static readonly List<Tween> Tweens = new List<Tween>();
        private static TweenRunner _runner;

        internal static void Add(Tween tween)
        {
            if (_runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<TweenRunner>();
            }
            tween.CreatedFrame = Time.frameCount;
            Tweens.Add(tween);
        }

        internal static void RunnerDestroyed(TweenRunner runner)
        {
            if (ReferenceEquals(runner, _runner))
            {
                Tweens.Clear();
            }
        }

        // A tween starts on the frame after the one that created it. An exception from an
        // OnComplete callback is reported like any game exception, and the other tweens go on.
        internal static void Step(float dt)
        {
            int frame = Time.frameCount;
            foreach (Tween tween in Tweens.ToArray())
            {
                if (tween.Killed)
                {
                    continue;
                }
                if (tween.TargetGone)
                {
                    tween.Killed = true;
                    continue;
                }
                if (tween.Paused || tween.CreatedFrame == frame)
                {
                    continue;
                }
                try
                {
                    tween.Advance(dt);
                }
                catch (Exception e)
                {
                    tween.Killed = true;
                    Engine.ReportException(e);
                }
            }
            Tweens.RemoveAll(t => t.Killed);
        }

        public static int KillAll(bool complete = false)
        {
            return Kill(null, complete);
        }

        // Kills the tweens of target (all tweens when target is null); returns how many.
        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (Tween tween in Tweens.ToArray())
            {
                if (!tween.Killed && (target == null || ReferenceEquals(tween.Target, target)))
                {
                    tween.Kill(complete && !tween.TargetGone);
                    count++;
                }
            }
            Tweens.RemoveAll(t => t.Killed);
            return count;
        }

        // Puts the target's tweens back to their start values (newest first) and pauses them.
        internal static int Rewind(object target, bool includeDelay)
        {
            int count = 0;
            for (int i = Tweens.Count - 1; i >= 0; i--)
            {
                Tween tween = Tweens[i];
                if (!tween.Killed && ReferenceEquals(tween.Target, target))
                {
                    tween.Rewind(includeDelay);
                    count++;
                }
            }
            return count;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
        public AxisConstraint axisConstraint;
        public bool snapping;
    }

    public struct ColorOptions
    {
        public bool alphaOnly;
    }

    public struct QuaternionOptions
    {
        public RotateMode rotateMode;
        public AxisConstraint axisConstraint;
    }
}
