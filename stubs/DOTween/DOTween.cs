// Stand-in for DOTween (Demigiant): the DOTween and DOVirtual entry points, the enums, the callbacks and TweenParams.
// Live tweens are advanced by a hidden "[DOTween]" runner on the loop's clock (UnityEngine.Time).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }

    public enum SpiralMode
    {
        Expand,
        ExpandThenContract
    }

    public enum Ease
    {
        Unset,
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash
    }

    public static class DOTween
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenComponent s_Runner;

        internal const Ease kDefaultEase = Ease.OutQuad;

        /// <summary>Registers a new top-level tween and makes sure the runner exists (FrameLoop.Reset destroys it).</summary>
        internal static void Register(Tween t)
        {
            if (s_Runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<DOTweenComponent>();
            }
            t.m_CreatedFrame = Time.frameCount;
            s_Tweens.Add(t);
        }

        /// <summary>Called by the runner when it is destroyed: every tween dies with it, silently.</summary>
        internal static void Clear()
        {
            foreach (Tween t in s_Tweens)
            {
                t.Deactivate();
            }
            s_Tweens.Clear();
        }

        internal static void Update()
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (!t.active || t.m_CreatedFrame == Time.frameCount)
                {
                    continue;
                }
                UnityEngine.Object unityTarget = t.m_Target as UnityEngine.Object;
                if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
                {
                    // Safe mode: a tween whose target was destroyed is killed without callbacks.
                    t.Deactivate();
                    s_Tweens.Remove(t);
                    continue;
                }
                float dt = t.m_Independent ? Time.unscaledDeltaTime : Time.deltaTime;
                try
                {
                    t.Update(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Deactivate();
                    s_Tweens.Remove(t);
                }
            }
        }

        static List<Tween> Matching(object targetOrId)
        {
            return s_Tweens.FindAll(t => t.active && targetOrId != null && t.Matches(targetOrId));
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Register(s);
            return s;
        }

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Create(getter, setter, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b);
        }

        public static TweenerCore<Vector2> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Tweener.Create(getter, setter, endValue, duration, Vector2.LerpUnclamped, (a, b) => a + b);
        }

        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Tweener.Create(getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b);
        }

        public static TweenerCore<Color> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Tweener.Create(getter, setter, endValue, duration, Color.LerpUnclamped, (a, b) => a + b);
        }

        /// <summary>Tweens only the alpha of a colour; the other channels are read live at each update.</summary>
        public static TweenerCore<float> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return To(() => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValue, duration);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            List<Tween> list = Matching(targetOrId);
            foreach (Tween t in list)
            {
                t.Kill(complete);
            }
            return list.Count;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            // withCallbacks is ignored here, and callbacks crossed on the way are always fired. In
            // DOTween it applies to sequences only, where it decides whether their inner callbacks
            // fire.
            List<Tween> list = Matching(targetOrId);
            foreach (Tween t in list)
            {
                t.Complete();
            }
            return list.Count;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            return Matching(targetOrId).Exists(t => !alsoCheckIfIsPlaying || t.IsPlaying());
        }
    }

    /// <summary>A set of settings that can be given to many tweens with SetAs.</summary>
    public class TweenParams
    {
        /// <summary>
        /// This stub keeps only loops and ease. DOTween's TweenParams also carries id, target,
        /// delay, callbacks and more.
        /// </summary>
        internal int m_Loops = 1;
        internal LoopType m_LoopType = LoopType.Restart;
        internal Ease m_Ease = DOTween.kDefaultEase;
        internal float m_Overshoot = Tween.kDefaultOvershoot;
        internal float m_Period;

        public TweenParams SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            m_Loops = loops < -1 ? -1 : (loops == 0 ? 1 : loops);
            m_LoopType = loopType;
            return this;
        }

        public TweenParams SetEase(Ease ease, float overshootOrAmplitude = Tween.kDefaultOvershoot, float period = 0f)
        {
            m_Ease = ease;
            m_Overshoot = overshootOrAmplitude;
            m_Period = period;
            return this;
        }
    }
}
