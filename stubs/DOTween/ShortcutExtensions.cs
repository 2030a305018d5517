// Stand-in for DOTween's ShortcutExtensions: the Transform shortcuts the scripts call, and DOKill/DOComplete by target.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return DOTween.Complete(target, withCallbacks);
        }

        // ---- move ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.position, v => target.position = Snap(v, snapping), endValue, duration).SetTarget(target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.position.y, y =>
            {
                Vector3 p = target.position;
                p.y = snapping ? Mathf.Round(y) : y;
                target.position = p;
            }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration).SetTarget(target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = snapping ? Mathf.Round(y) : y;
                target.localPosition = p;
            }, endValue, duration).SetTarget(target);
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        // ---- scale ----

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale.x, x =>
            {
                Vector3 s = target.localScale;
                s.x = x;
                target.localScale = s;
            }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale.y, y =>
            {
                Vector3 s = target.localScale;
                s.y = y;
                target.localScale = s;
            }, endValue, duration).SetTarget(target);
        }

        // ---- rotate ----

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, false);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, true);
        }

        /// <summary>Fast takes the shortest way to the given angles; FastBeyond360 turns the full difference; the AxisAdd
        /// modes add the angles to the rotation the tween starts from.</summary>
        static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
            {
                Quaternion startRotation = Quaternion.identity;
                return DOTween.To(() =>
                {
                    startRotation = local ? target.localRotation : target.rotation;
                    return Vector3.zero;
                }, v =>
                {
                    Quaternion r = mode == RotateMode.LocalAxisAdd ? startRotation * Quaternion.Euler(v) : Quaternion.Euler(v) * startRotation;
                    SetRotation(target, r, local);
                }, endValue, duration).SetTarget(target);
            }
            TweenerCore<Vector3> t = DOTween.To(() => local ? target.localEulerAngles : target.eulerAngles,
                v => SetRotation(target, Quaternion.Euler(v), local), endValue, duration);
            if (mode == RotateMode.Fast)
            {
                t.m_AdjustEnd = (s, e) => s + new Vector3(Mathf.DeltaAngle(s.x, e.x), Mathf.DeltaAngle(s.y, e.y), Mathf.DeltaAngle(s.z, e.z));
            }
            return t.SetTarget(target);
        }

        static void SetRotation(Transform target, Quaternion rotation, bool local)
        {
            if (local)
            {
                target.localRotation = rotation;
            }
            else
            {
                target.rotation = rotation;
            }
        }

        // ---- punch and shake (they end where they started) ----

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            TweenerCore<Vector3> t = DOTween.To(() => target.localScale, v => target.localScale = v, punch, duration);
            int halfWaves = Mathf.Max(1, vibrato) + 1;
            t.m_Eval = (s, e, x) =>
            {
                x = Mathf.Clamp01(x);
                float wave = Mathf.Sin(x * Mathf.PI * halfWaves) * (1f - x);
                return s + e * (wave < 0f ? wave * Mathf.Clamp01(elasticity) : wave);
            };
            return t.SetTarget(target);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            return target.DOShakeRotation(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            Quaternion startRotation = Quaternion.identity;
            TweenerCore<Vector3> t = DOTween.To(() =>
            {
                startRotation = target.localRotation;
                return Vector3.zero;
            }, v => target.localRotation = startRotation * Quaternion.Euler(v), Vector3.zero, duration);
            return Shake(t, target, duration, strength, vibrato, randomness, fadeOut);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            TweenerCore<Vector3> t = DOTween.To(() => target.localScale, v => target.localScale = v, Vector3.zero, duration);
            return Shake(t, target, duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        }

        /// <summary>Makes the tweener follow random offsets (vibrato per second, each turned 180° ± randomness from the
        /// last, shrinking to 0 when fadeOut) and come back to its start.</summary>
        static Tweener Shake(TweenerCore<Vector3> t, Transform target, float duration, Vector3 strength, int vibrato, float randomness,
            bool fadeOut)
        {
            int count = Mathf.Max(2, (int)(vibrato * duration));
            Vector3[] points = new Vector3[count + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 1; i < count; i++)
            {
                if (i > 1)
                {
                    angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                }
                float rad = angle * Mathf.Deg2Rad;
                float fade = fadeOut ? 1f - (float)i / count : 1f;
                points[i] = Vector3.Scale(strength, new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), Mathf.Cos(rad))) * fade;
            }
            t.m_Eval = (s, e, x) =>
            {
                float f = Mathf.Clamp01(x) * count;
                int i = Mathf.Min((int)f, count - 1);
                return s + Vector3.LerpUnclamped(points[i], points[i + 1], f - i);
            };
            return t.SetTarget(target);
        }

        // ---- jump and spiral ----

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration,
            bool snapping = false)
        {
            return Jump(target, endValue, jumpPower, numJumps, duration, snapping, false);
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration,
            bool snapping = false)
        {
            return Jump(target, endValue, jumpPower, numJumps, duration, snapping, true);
        }

        /// <summary>Moves straight to the end value while making numJumps parabolic hops of jumpPower height on Y.</summary>
        static Sequence Jump(Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping, bool local)
        {
            int jumps = Mathf.Max(1, numJumps);
            TweenerCore<Vector3> t = DOTween.To(() => local ? target.localPosition : target.position, v =>
            {
                v = Snap(v, snapping);
                if (local)
                {
                    target.localPosition = v;
                }
                else
                {
                    target.position = v;
                }
            }, endValue, duration);
            t.m_Ease = Ease.Linear;
            t.m_Eval = (s, e, x) =>
            {
                float phase = Mathf.Clamp01(x) * jumps;
                phase -= Mathf.Floor(phase);
                return Vector3.LerpUnclamped(s, e, x) + Vector3.up * (jumpPower * 4f * phase * (1f - phase));
            };
            return DOTween.Sequence().SetTarget(target).Append(t);
        }

        /// <summary>Circles around the start in the plane normal to the axis (forward by default), the radius growing with
        /// speed (Expand) or growing then shrinking back (ExpandThenContract), drifting along the axis by depth.</summary>
        public static Tweener DOSpiral(this Transform target, float duration, Vector3? axis = null, SpiralMode mode = SpiralMode.Expand,
            float speed = 1f, float frequency = 10f, float depth = 0f, bool snapping = false)
        {
            Vector3 normal = (axis ?? Vector3.forward).normalized;
            Vector3 u = Vector3.Cross(normal, Mathf.Abs(normal.y) < 0.99f ? Vector3.up : Vector3.right).normalized;
            Vector3 w = Vector3.Cross(normal, u);
            TweenerCore<Vector3> t = DOTween.To(() => target.localPosition, v => target.localPosition = Snap(v, snapping), Vector3.zero, duration);
            t.m_Eval = (s, e, x) =>
            {
                float radius = speed * duration * (mode == SpiralMode.Expand ? x : 1f - Mathf.Abs(2f * x - 1f));
                float angle = frequency * duration * x;
                return s + (u * Mathf.Cos(angle) + w * Mathf.Sin(angle)) * radius + normal * (depth * duration * x);
            };
            return t.SetTarget(target);
        }
    }
}
