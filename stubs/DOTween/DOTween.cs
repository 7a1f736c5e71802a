// Stands in for the DOTween library (DG.Tweening): the tweens, sequences and settings the game's scripts
// use. Tweens advance on the engine's frame loop through an updater object, as DOTween does; a tween
// whose target was destroyed is killed.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    /// <summary>Flash is played as Linear (the blinking of the curve is not modelled).</summary>
    public enum Ease { Linear, OutQuad, OutBounce, Flash }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenComponent s_Updater;

        internal static void Add(Tween t)
        {
            // The updater is an ordinary scene object: made again after a reset destroyed it.
            if (s_Updater == null) s_Updater = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            s_Tweens.Add(t);
        }

        internal static void Remove(Tween t) { s_Tweens.Remove(t); }

        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Make(null, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Tweener.Make(null, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p);
        }

        /// <summary>Kills the tweens with that id or target, first completing them if complete; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int n = 0;
            foreach (var t in s_Tweens.ToArray())
                if (Equals(t.id, targetOrId) || Equals(t.target, targetOrId)) { t.Kill(complete); n++; }
            return n;
        }

        public static int KillAll()
        {
            var all = s_Tweens.ToArray();
            foreach (var t in all) t.Kill();
            return all.Length;
        }

        /// <summary>One frame: every playing tween moves on by deltaTime. An error in a tween or its callbacks
        /// is logged and kills that tween (DOTween's safe mode).</summary>
        internal static void Update(float deltaTime)
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.target is Object o && o == null) { t.Kill(); continue; }
                try { t.Advance(deltaTime); }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween failed and was killed: " + e);
                    t.Kill();
                }
            }
        }
    }

    sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime); }
    }

    public abstract class Tween
    {
        public object id;
        public object target;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onUpdate, onComplete;
        internal bool active = true, started;
        float elapsed;

        protected Tween(float duration)
        {
            this.duration = duration;
            DOTween.Add(this);
        }

        /// <summary>Delay plus all loops; endless loops never end.</summary>
        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; } }

        internal void Advance(float deltaTime)
        {
            elapsed += deltaTime;
            Goto(elapsed);
            if (started && onUpdate != null) onUpdate();
            if (elapsed >= FullDuration) Complete();
        }

        void Complete()
        {
            Kill();
            if (onComplete != null) onComplete();
        }

        /// <summary>Shows the tween as it is `time` seconds after it began (delay included).</summary>
        internal void Goto(float time)
        {
            if (time < delay) return;
            if (!started) { started = true; Startup(); }
            float t = time - delay;
            int loop = duration > 0 ? (int)(t / duration) : Math.Max(loops, 1) - 1;
            float p;
            if (duration <= 0) p = 1f;
            else if (loops >= 0 && loop >= loops) { loop = loops - 1; p = 1f; }
            else p = (t - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1f - p;
            Apply(Evaluate(ease, p));
        }

        internal void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && loops >= 0)
            {
                Goto(FullDuration);
                Complete();
                return;
            }
            active = false;
            DOTween.Remove(this);
        }

        protected abstract void Startup();
        protected abstract void Apply(float easedPosition);

        static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.OutQuad: return -p * (p - 2f);
                case Ease.OutBounce:
                    if (p < 1f / 2.75f) return 7.5625f * p * p;
                    if (p < 2f / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
                    if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
                    p -= 2.625f / 2.75f;
                    return 7.5625f * p * p + 0.984375f;
                default: return p;
            }
        }
    }

    /// <summary>A tween of one value: at startup it reads the start and, for From(), swaps start and end.</summary>
    public class Tweener : Tween
    {
        readonly Func<bool, Action<float>> setup;
        Action<float> apply;
        internal bool isFrom;

        Tweener(object target, float duration, Func<bool, Action<float>> setup) : base(duration)
        {
            this.target = target;
            this.setup = setup;
        }

        /// <summary>A tween from the getter's value at startup to end (to the value that `resolveEnd` makes of the
        /// start, if given), set through the setter.</summary>
        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T> resolveEnd = null)
        {
            return new Tweener(target, duration, from =>
            {
                T a = getter(), b = resolveEnd != null ? resolveEnd(a) : end;
                if (from) { T swap = a; a = b; b = swap; }
                return p => setter(lerp(a, b, p));
            });
        }

        /// <summary>A tween that computes its own values from the progress.</summary>
        internal static Tweener Custom(object target, float duration, Func<Action<float>> setup)
        {
            return new Tweener(target, duration, from => setup());
        }

        /// <summary>From(): the target jumps to the end value now and tweens back to where it was.</summary>
        internal void StartFrom()
        {
            isFrom = true;
            started = true;
            Startup();
            Apply(0f);
        }

        protected override void Startup() { apply = setup(isFrom); }
        protected override void Apply(float easedPosition) { apply(easedPosition); }
    }

    /// <summary>Tweens played one after another; its own ease (Linear unless set) maps its time.</summary>
    public class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();
        float shown;

        internal Sequence() : base(0f) { ease = Ease.Linear; }

        internal void Add(Tween t)
        {
            DOTween.Remove(t);
            if (t.loops < 0) t.loops = 1;
            items.Add((duration, t));
            duration += t.FullDuration;
        }

        protected override void Startup() { }

        protected override void Apply(float easedPosition)
        {
            float time = easedPosition * duration;
            // Going back (a new loop): the tweens return to their start, last first.
            if (time < shown)
                for (int i = items.Count - 1; i >= 0; i--)
                    if (items[i].tween.started) items[i].tween.Goto(0f);
            shown = time;
            foreach (var (start, tween) in items)
                if (time >= start) tween.Goto(Math.Min(time - start, tween.FullDuration));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { s.Add(t); return s; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T From<T>(this T t) where T : Tweener { t.StartFrom(); return t; }
    }
}
