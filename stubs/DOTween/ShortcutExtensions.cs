// Stands in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions and DOTweenModuleUI): the
// Transform and Image tweens the game's scripts start.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static float Lerp(float a, float b, float p) { return a + (b - a) * p; }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return a + (b - a) * p; }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Make(target, () => target.position, v => target.position = v, endValue, duration, Lerp);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(x, p.y, p.z);
            }, endValue, duration, Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, y, p.z);
            }, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, mode);
        }

        /// <summary>Fast takes the shortest way to the end angles, FastBeyond360 turns through the exact
        /// difference (a full turn for 360), LocalAxisAdd turns by endValue.</summary>
        static Tweener Rotate(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            return Tweener.Make(target, getter, setter, endValue, duration, Lerp, start =>
                mode == RotateMode.FastBeyond360 ? endValue
                : mode == RotateMode.LocalAxisAdd ? start + endValue
                : start + new Vector3(Shortest(start.x, endValue.x), Shortest(start.y, endValue.y), Shortest(start.z, endValue.z)));
        }

        static float Shortest(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        /// <summary>From the current position through the waypoints (world space) at an even speed.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration)
        {
            return Tweener.Custom(target, duration, () =>
            {
                var points = new List<Vector3> { target.position };
                points.AddRange(path);
                var at = new float[points.Count];
                for (int i = 1; i < points.Count; i++) at[i] = at[i - 1] + (points[i] - points[i - 1]).magnitude;
                float total = at[points.Count - 1];
                return p =>
                {
                    float d = p * total;
                    int i = 1;
                    while (i < points.Count - 1 && at[i] < d) i++;
                    float seg = at[i] - at[i - 1];
                    target.position = seg <= 0 ? points[i] : Lerp(points[i - 1], points[i], (d - at[i - 1]) / seg);
                };
            });
        }

        /// <summary>Moves to endValue in numJumps hops of jumpPower height.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            numJumps = Math.Max(1, numJumps);
            var hops = Tweener.Custom(target, duration, () =>
            {
                Vector3 start = target.position;
                return p =>
                {
                    float f = p * numJumps % 1f;
                    target.position = Lerp(start, endValue, p) + Vector3.up * (jumpPower * 4f * f * (1f - f));
                };
            }).SetEase(Ease.Linear);
            var s = DOTween.Sequence().SetEase(Ease.OutQuad).Append(hops);
            s.target = target;
            return s;
        }

        /// <summary>Shakes the local rotation by up to strength, about vibrato times a second (less and less with
        /// fadeOut; randomness in degrees weakens single shakes), and returns to the start.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Tweener.Custom(target, duration, () =>
            {
                Vector3 start = target.localEulerAngles;
                int n = Math.Max(2, (int)(vibrato * duration));
                var points = new Vector3[n + 1];
                points[0] = points[n] = start;
                for (int i = 1; i < n; i++)
                {
                    float size = (fadeOut ? (float)(n - i) / n : 1f) * (1f - UnityEngine.Random.value * Math.Clamp(randomness, 0f, 180f) / 180f);
                    // Each shake here points along strength itself, alternating in sign, and
                    // randomness only makes single shakes smaller; DOTween instead turns the
                    // direction of each shake by a random angle of up to randomness degrees.
                    points[i] = start + strength * (i % 2 == 1 ? size : -size);
                }
                return p =>
                {
                    float x = p * n;
                    int i = Math.Min((int)x, n - 1);
                    target.localEulerAngles = Lerp(points[i], points[i + 1], x - i);
                };
            });
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return Tweener.Make(target, () => target.color, c => target.color = c, endValue, duration,
                (a, b, p) => new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p));
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.color.a, a =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, a);
            }, endValue, duration, ShortcutExtensions.Lerp);
        }
    }
}
