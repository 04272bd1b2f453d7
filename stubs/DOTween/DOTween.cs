// Stand-in for DOTween (DG.Tweening): tweens and sequences that change their value over game time
// (linearly) and call OnComplete at the end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float delay;
        internal TweenCallback onComplete;
        float waited;

        /// <summary>Advances the tween; true once it has ended.</summary>
        internal bool Tick(float dt)
        {
            if (waited < delay) { waited += dt; if (waited < delay) return false; dt = waited - delay; }
            if (!Run(dt)) return false;
            if (onComplete != null) onComplete();
            return true;
        }

        internal abstract bool Run(float dt);
    }

    public sealed class Tweener : Tween
    {
        readonly Action start;
        readonly Action<float> set;
        readonly float duration;
        float elapsed;
        bool started;

        /// <summary>start reads the value the tween begins from, once its delay is over; set
        /// applies progress t from 0 to 1.</summary>
        internal Tweener(Action start, Action<float> set, float duration) { this.start = start; this.set = set; this.duration = duration; }

        internal override bool Run(float dt)
        {
            if (!started) { started = true; start(); }
            elapsed += dt;
            float t = duration <= 0 ? 1f : Mathf.Clamp01(elapsed / duration);
            set(t);
            return t >= 1f;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        int current;

        public Sequence Append(Tween t) { DOTween.tweens.Remove(t); items.Add(t); return this; }

        internal override bool Run(float dt)
        {
            while (current < items.Count)
            {
                if (!items[current].Tick(dt)) return false;
                current++;
                dt = 0;
            }
            return true;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static T Add<T>(T t) where T : Tween
        {
            if (!hooked) { hooked = true; Engine.FrameTick += Update; }
            tweens.Add(t);
            return t;
        }

        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
                if (t.Tick(Time.deltaTime)) tweens.Remove(t);
        }

        internal static void Reset() { tweens.Clear(); hooked = false; }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0f;
            return Add(new Tweener(() => from = getter(), t => setter(from + (endValue - from) * t), duration));
        }

        public static Sequence Sequence() { return Add(new Sequence()); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(() => from = target.localScale,
                t => { if (target != null) target.localScale = Vector3.Lerp(from, Vector3.one * endValue, t); }, duration));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = Vector2.zero;
            return DOTween.Add(new Tweener(() => from = target.anchoredPosition,
                t => { if (target != null) target.anchoredPosition = Vector2.Lerp(from, endValue, t); }, duration));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Add(new Tweener(() => from = target.anchoredPosition.x,
                t => { if (target != null) target.anchoredPosition = new Vector2(from + (endValue - from) * t, target.anchoredPosition.y); }, duration));
        }
    }
}
