// Stand-in for the DOTween tweening library (DG.Tweening, with its UI, Sprite and Audio modules),
// written for this project from the calls the game makes. It is not DOTween itself.
// Tweens run on the stand-in engine loop: EngineLoop.TweenStep is called once per frame with the
// scaled delta, after LateUpdate. A tween made during a frame is stepped in that frame's tween pass.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using V4 = System.Numerics.Vector4;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, InCubic, InBack, InExpo, OutExpo, OutBounce, InOutBounce, Flash }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360 }

    /// <summary>
    /// A tween's timing: delay, duration, loops and ease, stepped by the engine loop. The start value is
    /// taken when the delay is over; completion writes the exact end value and then runs onComplete once.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>Runs once when the tween completes; never on kill or for infinite loops.</summary>
        public TweenCallback onComplete;

        internal UnityEngine.Object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal bool relative, started;

        // Slack for float sums of frame times, so a 0.3 s tween ends after 18 frames of 1/60 s.
        const float Slack = 1e-5f;
        static readonly List<Tween> sActive = new List<Tween>();

        protected Tween(UnityEngine.Object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            // Hook the loop once (removing first keeps a single entry); EngineLoop.Reset drops every tween.
            EngineLoop.TweenStep -= Step;
            EngineLoop.TweenStep += Step;
            EngineLoop.TweenReset -= sActive.Clear;
            EngineLoop.TweenReset += sActive.Clear;
            sActive.Add(this);
        }

        /// <summary>Takes the start value and works out the end value.</summary>
        internal abstract void Begin();
        /// <summary>Writes the value at eased progress p (0 = start, 1 = end exactly).</summary>
        internal abstract void Apply(float p);

        static void Step(float dt)
        {
            foreach (Tween t in sActive.ToArray())
            {
                if (!sActive.Contains(t)) continue;
                // A tween whose target was destroyed is dropped without a word.
                if (t.target == null) { sActive.Remove(t); continue; }
                t.Advance(dt);
            }
        }

        void Advance(float dt)
        {
            if (!started)
            {
                delay -= dt;
                if (delay > Slack) return;
                dt = Math.Max(0f, -delay);
                started = true;
                Begin();
            }
            elapsed += dt;
            while (elapsed >= duration - Slack)
            {
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops)
                {
                    sActive.Remove(this);
                    Apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f);
                    try { onComplete?.Invoke(); }
                    catch (Exception e) { Debug.LogException(e); }
                    return;
                }
                elapsed = Math.Max(0f, elapsed - duration);
                if (duration <= 0f) return;
            }
            float p = elapsed / duration;
            if (loopType == LoopType.Yoyo && loopsDone % 2 == 1) p = 1f - p;
            Apply(Evaluate(ease, p));
        }

        /// <summary>Kills, without completing, every tween on target or its transform / gameObject.</summary>
        internal static int Kill(Component c)
        {
            Transform tr = c.transform;
            GameObject go = c.gameObject;
            return sActive.RemoveAll(t => ReferenceEquals(t.target, c) || ReferenceEquals(t.target, tr) || ReferenceEquals(t.target, go));
        }

        static float Evaluate(Ease e, float x)
        {
            switch (e)
            {
                case Ease.Linear:
                case Ease.Flash: return x;
                case Ease.InCubic: return x * x * x;
                case Ease.InBack: return x * x * (2.70158f * x - 1.70158f);
                case Ease.InExpo: return x <= 0f ? 0f : MathF.Pow(2f, 10f * (x - 1f));
                case Ease.OutExpo: return x >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * x);
                case Ease.OutBounce: return Bounce(x);
                case Ease.InOutBounce: return x < 0.5f ? (1f - Bounce(1f - 2f * x)) / 2f : (1f + Bounce(2f * x - 1f)) / 2f;
                default: return x * (2f - x); // OutQuad, DOTween's default ease
            }
        }

        static float Bounce(float x)
        {
            const float k = 7.5625f, d = 2.75f;
            if (x < 1f / d) return k * x * x;
            if (x < 2f / d) { x -= 1.5f / d; return k * x * x + 0.75f; }
            if (x < 2.5f / d) { x -= 2.25f / d; return k * x * x + 0.9375f; }
            x -= 2.625f / d; return k * x * x + 0.984375f;
        }
    }

    /// <summary>A tween of one value (up to four floats) read and written through the target's property.</summary>
    public class Tweener : Tween
    {
        static readonly System.Random sRandom = new System.Random();

        readonly Func<V4> mGet;
        readonly Action<V4> mSet;
        readonly V4 mValue;                 // the end value, or the change when relative
        readonly Func<V4, V4, V4> mPath;    // turns the end into the end of the path actually travelled
        internal bool snapping;
        internal float shakeStrength, shakeRandomness;
        internal int shakeVibrato;
        internal bool shakeFadeOut;
        V4 mStart, mEnd, mPathEnd;
        V4[] mShake;

        internal Tweener(UnityEngine.Object target, float duration, Func<V4> get, Action<V4> set, V4 value, Func<V4, V4, V4> path = null)
            : base(target, duration)
        {
            mGet = get; mSet = set; mValue = value; mPath = path;
        }

        internal override void Begin()
        {
            mStart = mGet();
            mEnd = relative ? mStart + mValue : mValue;
            mPathEnd = mPath != null ? mPath(mStart, mEnd) : mEnd;
            if (shakeStrength > 0f) MakeShake();
        }

        internal override void Apply(float p)
        {
            V4 v;
            if (mShake != null)
            {
                float f = Math.Clamp(p, 0f, 1f) * (mShake.Length - 1);
                int i = Math.Min((int)f, mShake.Length - 2);
                v = p >= 1f ? mStart : mStart + V4.Lerp(mShake[i], mShake[i + 1], f - i);
            }
            else v = p >= 1f ? mEnd : p <= 0f ? mStart : V4.Lerp(mStart, mPathEnd, p);
            if (snapping) v = new V4(MathF.Round(v.X), MathF.Round(v.Y), MathF.Round(v.Z), MathF.Round(v.W));
            mSet(v);
        }

        /// <summary>
        /// Shake points in the x/y plane, vibrato per second, each turned about 180 degrees (give or take
        /// randomness) from the last, shrinking to nothing when fadeOut; first and last are the start.
        /// </summary>
        void MakeShake()
        {
            int n = Math.Max(2, (int)(shakeVibrato * duration));
            mShake = new V4[n + 1];
            double angle = sRandom.NextDouble() * 360.0;
            for (int i = 1; i < n; i++)
            {
                float size = shakeStrength * (float)sRandom.NextDouble() * (shakeFadeOut ? 1f - (float)i / n : 1f);
                double rad = angle * Math.PI / 180.0;
                mShake[i] = new V4((float)Math.Cos(rad) * size, (float)Math.Sin(rad) * size, 0f, 0f);
                angle += 180.0 + (sRandom.NextDouble() * 2.0 - 1.0) * shakeRandomness;
            }
        }
    }

    /// <summary>The tween settings, chained in any order; each returns the same tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < 0 ? -1 : Math.Max(1, loops); return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { t.relative = isRelative; return t; }
    }

    /// <summary>
    /// The shortcuts: Transform and Component ones, and those of DOTween's UI, Sprite and Audio modules.
    /// </summary>
    public static class ShortcutExtensions
    {
        static V4 V(float f) => new V4(f, 0f, 0f, 0f);
        static V4 V(Vector2 v) => new V4(v.x, v.y, 0f, 0f);
        static V4 V(Vector3 v) => new V4(v.x, v.y, v.z, 0f);
        static V4 V(Color c) => new V4(c.r, c.g, c.b, c.a);
        static Vector3 P(V4 v) => new Vector3(v.X, v.Y, v.Z);
        static Color C(V4 v) => new Color(v.X, v.Y, v.Z, v.W);

        static Tweener To(UnityEngine.Object target, float duration, Func<V4> get, Action<V4> set, V4 end, bool snapping = false)
            => new Tweener(target, duration, get, set, end) { snapping = snapping };

        /// <summary>RotateMode.Fast takes the shorter way round on each axis; FastBeyond360 goes the whole way.</summary>
        static Func<V4, V4, V4> Path(RotateMode mode)
        {
            if (mode != RotateMode.Fast) return null;
            return (s, e) => s + new V4(Turn(e.X - s.X), Turn(e.Y - s.Y), Turn(e.Z - s.Z), 0f);
        }

        static float Turn(float d) { d %= 360f; return d > 180f ? d - 360f : d < -180f ? d + 360f : d; }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => To(target, duration, () => V(target.position), v => target.position = P(v), V(endValue), snapping);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => To(target, duration, () => V(target.position.x), v => { Vector3 p = target.position; p.x = v.X; target.position = p; }, V(endValue), snapping);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => To(target, duration, () => V(target.localPosition), v => target.localPosition = P(v), V(endValue), snapping);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => To(target, duration, () => V(target.localPosition.x), v => { Vector3 p = target.localPosition; p.x = v.X; target.localPosition = p; }, V(endValue), snapping);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => To(target, duration, () => V(target.localPosition.y), v => { Vector3 p = target.localPosition; p.y = v.X; target.localPosition = p; }, V(endValue), snapping);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => new Tweener(target, duration, () => V(target.eulerAngles), v => target.eulerAngles = P(v), V(endValue), Path(mode));

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => new Tweener(target, duration, () => V(target.localEulerAngles), v => target.localEulerAngles = P(v), V(endValue), Path(mode));

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => To(target, duration, () => V(target.localScale), v => target.localScale = P(v), V(endValue));

        /// <summary>Shakes localPosition in x and y and ends back where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Tweener t = To(target, duration, () => V(target.localPosition), v => target.localPosition = P(v), V(0f), snapping);
            t.relative = true;
            t.ease = Ease.Linear;
            t.shakeStrength = strength; t.shakeVibrato = vibrato; t.shakeRandomness = randomness; t.shakeFadeOut = fadeOut;
            return t;
        }

        /// <summary>Kills every tween on this component, its transform or its gameObject, without completing them.</summary>
        public static int DOKill(this Component target) => Tween.Kill(target);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => To(target, duration, () => V(target.sizeDelta), v => target.sizeDelta = new Vector2(v.X, v.Y), V(endValue), snapping);

        // UI module (Image, Text)
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => To(target, duration, () => V(target.color.a), v => { Color c = target.color; c.a = v.X; target.color = c; }, V(endValue));

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => To(target, duration, () => V(target.color), v => target.color = C(v), V(endValue));

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => To(target, duration, () => V(target.alpha), v => target.alpha = v.X, V(endValue));

        // Sprite module
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => To(target, duration, () => V(target.color.a), v => { Color c = target.color; c.a = v.X; target.color = c; }, V(endValue));

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
            => To(target, duration, () => V(target.color), v => target.color = C(v), V(endValue));

        // Audio module
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
            => To(target, duration, () => V(target.volume), v => target.volume = v.X, V(endValue));

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
            => To(target, duration, () => V(target.intensity), v => target.intensity = v.X, V(endValue));
    }
}
