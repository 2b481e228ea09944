// Stand-in for DOTween: the shortcut extensions on Transform, Image, RectTransform and SpriteRenderer, and the tween settings.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease == Ease.Unset ? DOTween.defaultEaseType : ease;
            t.EaseCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.EaseCurve = animCurve;
            if (animCurve == null)
            {
                t.EaseType = Ease.Linear;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }

        // loops -1 repeats forever; 0 counts as 1.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.Loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.LoopKind = loopType;
            return t.SetLoops(loops);
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.IsRelative = true;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteAction = action;
            return t;
        }

        // Turns the tween around at once: the target jumps to the given value and tweens back to its current one.
        public static T From<T>(this T t) where T : Tweener
        {
            if (!t.Started)
            {
                t.IsFrom = true;
                t.Startup();
            }
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Seeded with a fixed value, so the shake offsets come out the same on every run, whereas
        /// DOTween's shakes differ from run to run.
        /// </summary>
        private static readonly System.Random ShakeRandom = new System.Random(7);

        /// <summary>
        /// The snapping argument is ignored by every method in this file that takes it, whereas
        /// DOTween rounds the tweened values to whole numbers when it is true.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, v => target.position = v, endValue, duration, -1);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, v => target.position = v, new Vector3(endValue, 0f, 0f), duration, 0);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, v => target.position = v, new Vector3(0f, endValue, 0f), duration, 1);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, v => target.position = v, new Vector3(0f, 0f, endValue), duration, 2);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, -1);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, new Vector3(endValue, 0f, 0f), duration, 0);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0f, endValue, 0f), duration, 1);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0f, 0f, endValue), duration, 2);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration, -1);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// DOTween also has DOScaleY, which this stub lacks.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, 0f, 0f), duration, 0);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleZ(this Transform target, float endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, new Vector3(0f, 0f, endValue), duration, 2);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotation(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, mode);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotation(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, mode);
        }

        // Turns the transform's forward axis toward a world point (no roll).
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            // The up argument is ignored here, and of the axis constraints only Y has any effect:
            // it drops the height difference, so the pitch is zero. Roll is always zero.
            Vector3 from = target.position;
            float dx = towards.x - from.x;
            float dy = axisConstraint == AxisConstraint.Y ? 0f : towards.y - from.y;
            float dz = towards.z - from.z;
            float pitch = -MathF.Atan2(dy, MathF.Sqrt(dx * dx + dz * dz)) * 180f / MathF.PI;
            float yaw = MathF.Atan2(dx, dz) * 180f / MathF.PI;
            return target.DORotate(new Vector3(pitch, yaw, 0f), duration);
        }

        /// <summary>
        /// Elasticity is ignored here: the swing always goes back past the start as far as it goes
        /// forward. In DOTween, elasticity sets how far it goes back, and 1, the default, gives
        /// that same full swing.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            return Punch(target, () => target.localPosition, v => target.localPosition = v, punch, duration, vibrato);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Punch(target, () => target.localEulerAngles, v => target.localEulerAngles = v, punch, duration, vibrato);
        }

        /// <summary>
        /// The randomness, randomnessMode and snapping arguments are ignored here. The offsets are
        /// random on all three axes, each up to strength, rather than following DOTween's
        /// randomness angle.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f,
            bool snapping = false, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full)
        {
            return Shake(target, () => target.localPosition, v => target.localPosition = v, duration, strength, vibrato, fadeOut);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f,
            bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full)
        {
            return Shake(target, () => target.localEulerAngles, v => target.localEulerAngles = v, duration, strength, vibrato, fadeOut);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f,
            bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full)
        {
            return Shake(target, () => target.localScale, v => target.localScale = v, duration, strength, vibrato, fadeOut);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DORewind(this Component target, bool includeDelay = true)
        {
            return DOTween.Rewind(target, includeDelay);
        }

        // axis -1 moves the whole vector; 0/1/2 moves only x/y/z and leaves the others as they are then.
        private static TweenerCore<Vector3, Vector3, VectorOptions> Vector(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3 endValue, float duration, int axis)
        {
            if (axis < 0)
            {
                return new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, setter, endValue, duration);
            }
            DOSetter<Vector3> axisSetter = v => setter(WithAxis(getter(), v, axis));
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, axisSetter, endValue, duration)
            {
                Compose = (current, given) => WithAxis(current, given, axis)
            };
        }

        private static Vector3 WithAxis(Vector3 into, Vector3 from, int axis)
        {
            return new Vector3(axis == 0 ? from.x : into.x, axis == 1 ? from.y : into.y, axis == 2 ? from.z : into.z);
        }

        // Euler angles move component-wise; Fast takes the shortest way round on each axis.
        private static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotation(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3 endValue, float duration, RotateMode mode)
        {
            var tween = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, getter, setter, endValue, duration);
            tween.plugOptions.rotateMode = mode;
            if (mode == RotateMode.Fast)
            {
                tween.Compose = (current, given) => new Vector3(current.x + DeltaAngle(current.x, given.x),
                    current.y + DeltaAngle(current.y, given.y), current.z + DeltaAngle(current.z, given.z));
            }
            return tween;
        }

        private static float DeltaAngle(float from, float to)
        {
            float delta = (to - from) % 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }

        // A damped swing around the start value that is back at the start when t = 1.
        private static Tweener Punch(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 punch, float duration, int vibrato)
        {
            float swings = Math.Max(1, vibrato);
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, setter, punch, duration)
            {
                EaseType = Ease.Linear,
                Offset = (start, t) => TweenMath.Add3(start, TweenMath.Scale3(punch, MathF.Sin(t * swings * MathF.PI) * (1f - t)))
            };
        }

        // Random offsets (fixed per tween, from a private generator so the game's Random is untouched),
        // visited in turn and ending at zero.
        private static Tweener Shake(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength, int vibrato, bool fadeOut)
        {
            int steps = Math.Max(2, (int)MathF.Round(vibrato * duration));
            var points = new Vector3[steps + 1];
            for (int i = 1; i < steps; i++)
            {
                float fade = fadeOut ? 1f - (float)i / steps : 1f;
                points[i] = TweenMath.Scale3(new Vector3(RandomUnit(), RandomUnit(), RandomUnit()), strength * fade);
            }
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, setter, Vector3.zero, duration)
            {
                EaseType = Ease.Linear,
                Offset = (start, t) =>
                {
                    float at = Math.Clamp(t, 0f, 1f) * steps;
                    int i = Math.Min((int)at, steps - 1);
                    return TweenMath.Add3(start, TweenMath.Lerp3(points[i], points[i + 1], at - i));
                }
            };
        }

        private static float RandomUnit()
        {
            return (float)(ShakeRandom.NextDouble() * 2.0 - 1.0);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }
}
