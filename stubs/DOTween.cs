// Stand-in for the DOTween plug-in (DG.Tweening): the DO... shortcuts that the game calls,
// Sequence, SetEase, SetDelay, OnComplete and Kill. Each tween moves its value over its duration
// on the engine's frames, taking its start value when it starts, and runs OnComplete at its end.
// A tween whose target is destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only three eases exist here, whereas DOTween offers dozens.
    /// </summary>
    public enum Ease { OutQuad, Linear, InOutSine }

    public delegate void TweenCallback();

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Func<Action<float>> begin;
        internal TweenCallback onComplete;
        internal bool killed;
        private Action<float> apply;

        /// <summary>
        /// Moves the tween by a frame; true once it has ended.
        /// </summary>
        internal virtual bool Advance(float dt)
        {
            if (killed || (!(target is null) && target == null))
                return true;
            elapsed += dt;
            if (elapsed < delay)
                return false;
            apply = apply ?? begin();
            float t = duration <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / duration);
            apply(Eased(t));
            if (t < 1)
                return false;
            onComplete?.Invoke();
            return true;
        }

        private float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return (float)(1 - Math.Cos(Math.PI * t)) / 2;
                default: return t * (2 - t);
            }
        }

        /// <summary>
        /// Kill here only flags the tween, which stops at its next Advance and never completes;
        /// DOTween's Kill also takes a complete argument that can jump the tween to its end first.
        /// </summary>
        public void Kill() => killed = true;
    }

    public class Tweener : Tween
    {
    }

    public class Sequence : Tween
    {
        private readonly List<Tween> items = new List<Tween>();

        public Sequence Append(Tween tween)
        {
            DOTween.active.Remove(tween);
            items.Add(tween);
            return this;
        }

        internal override bool Advance(float dt)
        {
            while (!killed && items.Count > 0)
            {
                if (!items[0].Advance(dt))
                    return false;
                items.RemoveAt(0);
                // Time left over when an item ends is dropped here rather than carried into the
                // next item, so a sequence can run slightly longer than its parts, unlike DOTween,
                // which lays a sequence out on one timeline.
                dt = 0;
            }
            if (!killed)
                onComplete?.Invoke();
            return true;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T tween) where T : Tween
        {
            active.Add(tween);
            return tween;
        }

        internal static void Step()
        {
            foreach (Tween tween in active.ToArray())
            {
                try
                {
                    if (tween.Advance(Time.deltaTime))
                        active.Remove(tween);
                }
                catch (Exception e)
                {
                    active.Remove(tween);
                    Engine.LogException(e);
                }
            }
        }

        internal static Tweener To<T>(UnityEngine.Object target, Func<T> get, Func<T, T, float, T> lerp, Action<T> set, T end, float duration)
        {
            return Add(new Tweener
            {
                target = target,
                duration = duration,
                begin = () =>
                {
                    T start = get();
                    return t => set(lerp(start, end, t));
                }
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        /// <summary>
        /// Play returns the tween unchanged here; in DOTween it starts a paused tween, but tweens
        /// in this stub cannot be paused.
        /// </summary>
        public static T Play<T>(this T tween) where T : Tween => tween;
    }

    public static class ShortcutExtensions
    {
        private static float Lerp(float a, float b, float t) => a + (b - a) * t;

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) =>
            DOTween.To(t, () => t.position, Vector3.LerpUnclamped, v => t.position = v, end, duration);

        public static Tweener DOMoveX(this Transform t, float end, float duration) =>
            DOTween.To(t, () => t.position.x, Lerp, x => t.position = new Vector3(x, t.position.y, t.position.z), end, duration);

        public static Tweener DOMoveY(this Transform t, float end, float duration) =>
            DOTween.To(t, () => t.position.y, Lerp, y => t.position = new Vector3(t.position.x, y, t.position.z), end, duration);

        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            DOTween.To(t, () => t.localScale, Vector3.LerpUnclamped, v => t.localScale = v, end, duration);

        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(Vector3.one * end, duration);

        /// <summary>
        /// Moves to the end point while hopping numJumps times, jumpPower high.
        /// </summary>
        public static Tweener DOJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float duration) =>
            DOTween.To(t, () => t.position,
                (a, b, k) => Vector3.LerpUnclamped(a, b, k) + Vector3.up * (jumpPower * (float)Math.Abs(Math.Sin(Math.PI * numJumps * k))),
                v => t.position = v, end, duration);

        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            DOTween.To(g, () => g.color.a, Lerp, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), end, duration);

        public static Tweener DOColor(this Graphic g, Color end, float duration) =>
            DOTween.To(g, () => g.color, Color.LerpUnclamped, c => g.color = c, end, duration);

        public static Tweener DOFillAmount(this Image image, float end, float duration) =>
            DOTween.To(image, () => image.fillAmount, Lerp, v => image.fillAmount = v, end, duration);

        public static Tweener DOFieldOfView(this Camera camera, float end, float duration) =>
            DOTween.To(camera, () => camera.fieldOfView, Lerp, v => camera.fieldOfView = v, end, duration);
    }
}
