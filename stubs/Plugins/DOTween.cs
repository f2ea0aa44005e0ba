// Stand-in for the DOTween plug-in: tweens that run over game time in the engine stand-in's frame loop and set their value every frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core { /// <summary>Only the using lines need this namespace.</summary>
    public static class DOTweenComponent { } }
namespace DG.Tweening.Plugins.Options { /// <summary>Only the using lines need this namespace.</summary>
    public struct NoOptions { } }
namespace DG.DOTweenPro.Core { /// <summary>Only the using lines need this namespace.</summary>
    public static class DOTweenProCore { } }

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, InBack, OutBack, OutBounce }
    public enum LoopType { Restart, Yoyo }
    public delegate void TweenCallback();

    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool relative, started, killed, done;
        internal TweenCallback onComplete;
    }

    /// <summary>Any tweened value is kept as up to four floats.</summary>
    public class Tweener : Tween
    {
        internal Func<Vector4> get;
        internal Action<Vector4> set;
        internal Vector4 start, end;
        internal Func<float, Vector4> shape;   // shakes and punches: an offset from the start for each point of time

        public Tweener SetDelay(float seconds) { delay = seconds; return this; }
        public Tweener SetEase(Ease e) { ease = e; return this; }
        public Tweener SetLoops(int count, LoopType type) { loops = count; loopType = type; return this; }
        public Tweener SetRelative() { relative = true; return this; }
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }

        /// <summary>The value starts at the given one and ends at the present one.</summary>
        public Tweener From()
        {
            Vector4 from = end;
            end = get();
            if (relative) from = end + from;
            set(from);
            start = from;
            started = true;
            return this;
        }

        internal void Apply()
        {
            float total = duration * loops;
            bool finished = loops >= 0 && elapsed >= total;
            float cycleTime = finished ? duration : elapsed % duration;
            int cycle = finished ? loops - 1 : (int)(elapsed / duration);
            float t = cycleTime / duration;
            if (loopType == LoopType.Yoyo && cycle % 2 == 1) t = 1 - t;
            if (finished && loopType == LoopType.Yoyo && loops % 2 == 0) t = 0;
            set(shape != null ? start + shape(t) : Vector4.LerpUnclamped(start, end, Eased(ease, t)));
        }

        static float Eased(Ease e, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) / 2;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1 + c3 * (t - 1) * (t - 1) * (t - 1) + c1 * (t - 1) * (t - 1);
                case Ease.OutBounce:
                    const float n = 7.5625f, d = 2.75f;
                    if (t < 1 / d) return n * t * t;
                    if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                    if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                    t -= 2.625f / d; return n * t * t + 0.984375f;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();

        internal static Tweener To(object target, Func<Vector4> get, Action<Vector4> set, Vector4 end, float duration)
        {
            var t = new Tweener { target = target, get = get, set = set, end = end, duration = duration };
            tweens.Add(t);
            if (duration <= 0)
            {
                set(end);      // a tween of no length takes its end value at once; OnComplete follows on the next update
                t.started = t.done = true;
            }
            return t;
        }

        internal static int Kill(object target)
        {
            int n = 0;
            foreach (Tweener t in tweens.Where(t => t.target == target && !t.killed)) { t.killed = true; n++; }
            return n;
        }

        internal static void Update(float dt)
        {
            foreach (Tweener t in tweens.ToList())
            {
                if (t.killed || (t.target is UnityEngine.Object o && !o)) { t.killed = true; continue; }
                if (!t.done)
                {
                    if (t.delay > 0) { t.delay -= dt; if (t.delay > 0) continue; dt = -t.delay; t.delay = 0; }
                    if (!t.started)
                    {
                        t.started = true;
                        t.start = t.get();
                        if (t.relative) t.end = t.start + t.end;
                    }
                    t.elapsed += dt;
                    t.Apply();
                    t.done = t.loops >= 0 && t.elapsed >= t.duration * t.loops;
                }
                if (t.done)
                {
                    t.killed = true;
                    t.onComplete?.Invoke();
                }
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Clear() => tweens.Clear();
    }

    public static class ShortcutExtensions
    {
        static Vector4 V(float f) => new Vector4(f, 0, 0, 0);
        static Vector4 V(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
        static Vector3 P(Vector4 v) => new Vector3(v.x, v.y, v.z);
        static Vector4 C(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        static Color K(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

        /// <summary>
        /// The complete argument is ignored in this stub: the tweens are only marked killed, their
        /// values stay where they are and OnComplete never fires. In DOTween, passing true jumps
        /// them to their end values and runs their completion callbacks.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            DOTween.To(g, () => V(g.color.a), v => { Color c = g.color; c.a = v.x; g.color = c; }, V(endValue), duration);
        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) =>
            DOTween.To(r, () => V(r.color.a), v => { Color c = r.color; c.a = v.x; r.color = c; }, V(endValue), duration);
        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            DOTween.To(g, () => C(g.color), v => g.color = K(v), C(endValue), duration);
        public static Tweener DOFillAmount(this Image i, float endValue, float duration) =>
            DOTween.To(i, () => V(i.fillAmount), v => i.fillAmount = Mathf.Clamp01(v.x), V(endValue), duration);

        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            DOTween.To(t, () => V(t.localScale), v => t.localScale = P(v), V(endValue), duration);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) =>
            DOTween.To(t, () => V(t.localScale.x), v => { Vector3 s = t.localScale; s.x = v.x; t.localScale = s; }, V(endValue), duration);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            DOTween.To(t, () => V(t.position), v => t.position = P(v), V(endValue), duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            DOTween.To(t, () => V(t.localPosition), v => t.localPosition = P(v), V(endValue), duration);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) =>
            DOTween.To(t, () => V(t.localPosition.x), v => { Vector3 p = t.localPosition; p.x = v.x; t.localPosition = p; }, V(endValue), duration);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            DOTween.To(t, () => V(t.localPosition.y), v => { Vector3 p = t.localPosition; p.y = v.x; t.localPosition = p; }, V(endValue), duration);
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration) =>
            DOTween.To(t, () => V(t.anchoredPosition.x), v => { Vector2 p = t.anchoredPosition; p.x = v.x; t.anchoredPosition = p; }, V(endValue), duration);
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration) =>
            DOTween.To(t, () => V(t.anchoredPosition.y), v => { Vector2 p = t.anchoredPosition; p.y = v.x; t.anchoredPosition = p; }, V(endValue), duration);

        /// <summary>Random offsets around the start, shrinking to nothing when fadeOut is set.</summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            Tweener tw = DOTween.To(t, () => V(t.localPosition), v => t.localPosition = P(v), V(t.localPosition), duration);
            // The vibrato, randomness and snapping arguments are ignored in this stub. Each update
            // picks a fresh random direction at a distance of strength, or less as fadeOut shrinks
            // it. In DOTween, vibrato sets how many shakes happen and randomness limits how far
            // each new direction may turn.
            tw.shape = x =>
            {
                if (x >= 1) return Vector4.zero;
                float s = strength * (fadeOut ? 1 - x : 1);
                float a = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
                return new Vector4(Mathf.Cos(a) * s, Mathf.Sin(a) * s, 0, 0);
            };
            return tw;
        }

        /// <summary>A push in the punch's direction that springs back vibrato times and ends where it started.</summary>
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato, float elasticity, bool snapping)
        {
            Tweener tw = DOTween.To(t, () => V(t.localPosition), v => t.localPosition = P(v), V(t.localPosition), duration);
            // Elasticity and snapping are ignored in this stub, unlike DOTween, where elasticity
            // sets how far the punch swings back past its start. The offset follows (1 - x) times
            // sin(x * vibrato * π): with vibrato 10 it crosses zero ten times and is back to zero
            // at x = 1.
            tw.shape = x => V(punch) * ((1 - x) * Mathf.Sin(x * vibrato * Mathf.PI));
            return tw;
        }
    }
}

namespace UnityEngine
{
    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Vector4 zero => new Vector4(0, 0, 0, 0);
        public static Vector4 LerpUnclamped(Vector4 a, Vector4 b, float t) => a + (b - a) * t;
        public static Vector4 operator +(Vector4 a, Vector4 b) => new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
        public static Vector4 operator -(Vector4 a, Vector4 b) => new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
        public static Vector4 operator *(Vector4 a, float d) => new Vector4(a.x * d, a.y * d, a.z * d, a.w * d);
    }
}
