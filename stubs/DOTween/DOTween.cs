// Stand-in for DOTween (DG.Tweening): only the members this project and its example scenes call.
// Tweens advance with the engine's frames, take their start value when they start (after the delay)
// unless From gave one, call OnComplete once, and die when done unless SetAutoKill(false).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutQuad,
        OutExpo
    }

    public delegate void TweenCallback();

    public class Tween
    {
        internal Object target;
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Vector3 endValue;
        internal float duration;
        internal bool xOnly;
        internal float jumpPower;
        internal int numJumps;
        internal object id;

        private Vector3 startValue;
        private bool hasStartValue;
        private float delay;
        private float elapsed;
        private Ease ease = Ease.OutQuad;
        private bool started;
        private bool playing = true;
        private bool autoKill = true;
        private TweenCallback onComplete;

        public Tween SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween SetId(object id)
        {
            this.id = id;
            return this;
        }

        public Tween SetAutoKill(bool autoKill)
        {
            this.autoKill = autoKill;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public Tween From(Vector3 fromValue, bool setImmediately = true)
        {
            startValue = fromValue;
            hasStartValue = true;
            if (setImmediately)
            {
                Apply(0);
            }
            return this;
        }

        public Tween From(float fromValue, bool setImmediately = true, bool isRelative = false)
        {
            float value = isRelative ? getter().x + fromValue : fromValue;
            return From(new Vector3(value, value, value), setImmediately);
        }

        public Tween Play()
        {
            playing = true;
            return this;
        }

        public Tween PlayForward()
        {
            return Play();
        }

        public Tween Pause()
        {
            playing = false;
            return this;
        }

        // Back to the start value, paused, ready to play and complete again.
        public void Rewind()
        {
            if (started || hasStartValue)
            {
                Apply(0);
            }
            started = false;
            elapsed = 0;
            playing = false;
        }

        /// <summary>
        /// The wait is fixed from the time left when this is called, so pausing, rewinding or
        /// killing the tween afterwards does not change it; DOTween's own instruction waits until
        /// the tween completes or is killed.
        /// </summary>
        public YieldInstruction WaitForCompletion()
        {
            return new WaitForSeconds(Math.Max(0, delay + duration - elapsed));
        }

        internal void Kill(bool complete)
        {
            playing = false;
            DOTween.tweens.Remove(this);
            if (complete)
            {
                Apply(1);
                onComplete?.Invoke();
            }
        }

        internal void Update()
        {
            if (!playing)
            {
                return;
            }
            if (!(target is null) && target == null)
            {
                Kill(false);
                return;
            }
            elapsed += Time.deltaTime;
            if (elapsed < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                if (!hasStartValue)
                {
                    startValue = getter();
                }
            }
            float progress = duration <= 0 ? 1 : Math.Min(1, (elapsed - delay) / duration);
            Apply(progress);
            if (progress >= 1)
            {
                playing = false;
                if (autoKill)
                {
                    DOTween.tweens.Remove(this);
                }
                onComplete?.Invoke();
            }
        }

        private void Apply(float progress)
        {
            float t = Evaluate(progress);
            Vector3 value = startValue + (endValue - startValue) * t;
            value.y += jumpPower * Math.Abs(MathF.Sin(MathF.PI * numJumps * t));
            if (xOnly)
            {
                value = getter() with { x = value.x };
            }
            setter(value);
        }

        private float Evaluate(float progress)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return progress;
                case Ease.OutExpo:
                    return progress >= 1 ? 1 : 1 - MathF.Pow(2, -10 * progress);
                default:
                    return 1 - (1 - progress) * (1 - progress);
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.Frame += () =>
            {
                foreach (Tween tween in tweens.ToArray())
                {
                    tween.Update();
                }
            };
            Engine.Cleared += tweens.Clear;
        }

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Add(null, () => new Vector3(getter(), 0, 0), v => setter(v.x), new Vector3(endValue, 0, 0), duration);
        }

        /// <summary>
        /// With no matching tween this gives an empty list, while DOTween gives null in that case.
        /// </summary>
        public static List<Tween> TweensById(object id)
        {
            return tweens.Where(x => Equals(x.id, id)).ToList();
        }

        internal static Tween Add(Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            Tween tween = new Tween { target = target, getter = getter, setter = setter, endValue = endValue, duration = duration };
            tweens.Add(tween);
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored here and in the other moves below, so values are never
        /// rounded to whole numbers as DOTween rounds them when it is true.
        /// </summary>
        public static Tween DOMove(this Transform transform, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(transform, () => transform.position, v => transform.position = v, endValue, duration);
        }

        public static Tween DOMoveX(this Transform transform, float endValue, float duration, bool snapping = false)
        {
            Tween tween = transform.DOMove(new Vector3(endValue, 0, 0), duration);
            tween.xOnly = true;
            return tween;
        }

        public static Tween DOLocalMoveX(this Transform transform, float endValue, float duration, bool snapping = false)
        {
            Tween tween = DOTween.Add(transform, () => transform.localPosition, v => transform.localPosition = v, new Vector3(endValue, 0, 0), duration);
            tween.xOnly = true;
            return tween;
        }

        public static Tween DOScale(this Transform transform, float endValue, float duration)
        {
            return DOTween.Add(transform, () => transform.localScale, v => transform.localScale = v, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tween DOJump(this Transform transform, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Tween tween = transform.DOMove(endValue, duration);
            tween.jumpPower = jumpPower;
            tween.numJumps = numJumps;
            return tween;
        }

        public static Tween DOFade(this SpriteRenderer renderer, float endValue, float duration)
        {
            return DOTween.Add(renderer, () => new Vector3(renderer.color.a, 0, 0), v => renderer.color = renderer.color with { a = v.x }, new Vector3(endValue, 0, 0), duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            Tween[] killed = DOTween.tweens.Where(x => ReferenceEquals(x.target, target)).ToArray();
            foreach (Tween tween in killed)
            {
                tween.Kill(complete);
            }
            return killed.Length;
        }
    }
}
