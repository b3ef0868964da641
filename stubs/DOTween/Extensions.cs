// Stand-in for DOTween's entry points (DG.Tweening): DOTween, the shortcut extensions on Transform, Camera and the UI,
// and the settings chained on tweens.
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var s = new Sequence();
            DOTweenComponent.Add(s);
            return s;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return ShortcutExtensions.To(null, () => getter(), v => setter(v), endValue, duration);
        }

        // Sends every playing tween to its end, with its callbacks; returns how many were completed.
        public static int CompleteAll()
        {
            int count = 0;
            foreach (Tween t in DOTweenComponent.s_Active.ToArray())
            {
                try
                {
                    if (t.Complete()) count++;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.m_Killed = true;
                }
            }
            return count;
        }
    }

    public static class ShortcutExtensions
    {
        static readonly System.Random s_Random = new System.Random();

        internal static Tweener To(Object target, Func<float> get, Action<float> set, float endValue, float duration)
        {
            return new Tweener(target, duration, relative =>
            {
                float from = get(), to = relative ? from + endValue : endValue;
                return p => set(from + (to - from) * p);
            });
        }

        internal static Tweener To(Object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, relative =>
            {
                Vector3 from = get(), to = relative ? from + endValue : endValue;
                return p => set(Vector3.LerpUnclamped(from, to, p));
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return To(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return To(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, Vector3.one * endValue, duration);
        }

        /// <summary>
        /// Takes no rotate mode, unlike DOTween's DORotate, whose optional mode argument defaults
        /// to Fast, so DORotate here always goes through Quaternion.Slerp.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rotate(target, true, endValue, duration, RotateMode.Fast);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, false, endValue, duration, mode);
        }

        // Fast takes the shortest way to the end rotation; FastBeyond360 turns through the Euler angles as given.
        static Tweener Rotate(Transform target, bool world, Vector3 endValue, float duration, RotateMode mode)
        {
            Action<Quaternion> set = q => { if (world) target.rotation = q; else target.localRotation = q; };
            return new Tweener(target, duration, relative =>
            {
                if (mode == RotateMode.FastBeyond360)
                {
                    Vector3 from = world ? target.eulerAngles : target.localEulerAngles, to = relative ? from + endValue : endValue;
                    return p => set(Quaternion.Euler(Vector3.LerpUnclamped(from, to, p)));
                }
                Quaternion a = world ? target.rotation : target.localRotation;
                Quaternion b = relative ? a * Quaternion.Euler(endValue) : Quaternion.Euler(endValue);
                return p => set(Quaternion.Slerp(a, b, p));
            });
        }

        // The scale swings vibrato times around its start, dying away, and ends where it started; elasticity scales
        // the swings below the start.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return new Tweener(target, duration, relative =>
            {
                Vector3 from = target.localScale;
                return p =>
                {
                    float s = Mathf.Sin(p * Mathf.PI * vibrato) * (1f - p);
                    if (s < 0f) s *= elasticity;
                    target.localScale = from + punch * s;
                };
            });
        }

        // The scale jumps between random offsets (about vibrato a second, each turned back from the last within
        // randomness degrees), shrinking from strength to nothing, and ends where it started.
        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness = 90f)
        {
            return new Tweener(target, duration, relative =>
            {
                Vector3 from = target.localScale;
                int n = Math.Max(1, (int)Math.Round(vibrato * duration));
                var points = new Vector3[n + 2];
                Vector3 dir = RandomDirection();
                for (int i = 1; i <= n; i++)
                {
                    points[i] = dir * strength * (1f - (i - 1f) / n);
                    dir = (-dir + RandomDirection() * (randomness / 90f)).normalized;
                }
                return p =>
                {
                    float f = Mathf.Clamp01(p) * (n + 1);
                    int k = Math.Min((int)f, n);
                    target.localScale = from + Vector3.LerpUnclamped(points[k], points[k + 1], f - k);
                };
            });
        }

        static Vector3 RandomDirection()
        {
            var v = new Vector3((float)s_Random.NextDouble() * 2f - 1f, (float)s_Random.NextDouble() * 2f - 1f, (float)s_Random.NextDouble() * 2f - 1f);
            return v.sqrMagnitude > 1e-4f ? v.normalized : Vector3.up;
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return To(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration);
        }

        // Kills the tweens playing on this target (complete: sends them to their end first); returns how many.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTweenComponent.KillTarget(target, complete);
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.To(target, () => target.anchoredPosition.x, x =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = snapping ? Mathf.Round(x) : x;
                target.anchoredPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.To(target, () => target.anchoredPosition.y, y =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = snapping ? Mathf.Round(y) : y;
                target.anchoredPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.To(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.To(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.To(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // A null tween throws here, while DOTween's own setting methods return a null or
            // inactive tween unchanged.
            t.m_Ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.m_Delay = delay;
            return t;
        }

        // loops -1: forever.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            // Values below -1 are kept as given in this stub, while DOTween turns any of them into
            // -1.
            t.m_Loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.m_LoopType = loopType;
            return SetLoops(t, loops);
        }

        // The end value is taken as an offset from the start value.
        public static T SetRelative<T>(this T t) where T : Tweener
        {
            t.m_Relative = true;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }
    }
}
