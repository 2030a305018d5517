// Stand-in for DOTween's Tween, Tweener and Sequence: timing (delay, loops, ease), callbacks and control, played on the
// loop's clock; DG.Tweening.Core holds the getter/setter tweener, the runner component and the ease formulas.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal const float kDefaultOvershoot = 1.70158f;
        internal const float kEpsilon = 0.0001f;

        internal object m_Id;
        internal object m_Target;
        internal TweenCallback m_OnStart;
        internal TweenCallback m_OnPlay;
        internal TweenCallback m_OnUpdate;
        internal TweenCallback m_OnStepComplete;
        internal TweenCallback m_OnComplete;
        internal TweenCallback m_OnKill;

        internal float m_Duration;
        internal float m_Delay;
        internal int m_Loops = 1;
        internal LoopType m_LoopType = LoopType.Restart;
        internal Ease m_Ease = DOTween.kDefaultEase;
        internal float m_Overshoot = kDefaultOvershoot;
        internal float m_Period;
        internal bool m_AutoKill = true;
        internal bool m_Independent;
        internal bool m_Relative;
        internal bool m_IsFrom;
        internal bool m_Playing = true;
        internal bool m_StartupDone;
        internal bool m_PlayedOnce;
        internal bool m_PlayFired;
        internal bool m_Complete;
        internal float m_DelayElapsed;
        internal float m_Position;
        internal int m_CompletedLoops;
        internal int m_CreatedFrame;
        internal Sequence m_Sequence;

        protected Tween()
        {
            active = true;
        }

        public bool active { get; internal set; }

        internal float FullDuration
        {
            get
            {
                if (m_Duration <= 0f)
                {
                    return 0f;
                }
                return m_Loops < 0 ? float.PositiveInfinity : m_Duration * m_Loops;
            }
        }

        internal bool Matches(object targetOrId)
        {
            return ReferenceEquals(m_Target, targetOrId) || ReferenceEquals(m_Id, targetOrId)
                || (m_Id != null && !(m_Id is UnityEngine.Object) && m_Id.Equals(targetOrId));
        }

        /// <summary>Reads the start values (once, when the tween first starts after its delay).</summary>
        internal abstract void Startup();

        /// <summary>Shows the tween at the given loop and fraction of that loop.</summary>
        internal abstract void Render(int loop, float t);

        internal virtual void RenderRewind()
        {
            Render(0, 0f);
        }

        internal virtual void Deactivate()
        {
            active = false;
            m_Playing = false;
        }

        internal bool Fire(TweenCallback callback)
        {
            if (callback != null)
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return active;
        }

        internal void DoStartup()
        {
            if (!m_StartupDone)
            {
                m_StartupDone = true;
                Startup();
            }
        }

        bool EnsureStarted()
        {
            DoStartup();
            if (!m_PlayedOnce)
            {
                m_PlayedOnce = true;
                return Fire(m_OnStart);
            }
            return active;
        }

        /// <summary>Advances a top-level tween by dt seconds of its clock.</summary>
        internal void Update(float dt)
        {
            if (!m_Playing || m_Complete)
            {
                return;
            }
            if (m_DelayElapsed < m_Delay)
            {
                m_DelayElapsed += dt;
                if (m_DelayElapsed < m_Delay - kEpsilon)
                {
                    return;
                }
                dt = Mathf.Max(0f, m_DelayElapsed - m_Delay);
                m_DelayElapsed = m_Delay;
            }
            if (!EnsureStarted())
            {
                return;
            }
            if (!m_PlayFired)
            {
                m_PlayFired = true;
                if (!Fire(m_OnPlay))
                {
                    return;
                }
            }
            Goto(m_Position + dt);
        }

        /// <summary>Goes to a position (seconds after the delay, across loops), firing the callbacks met on the way.</summary>
        internal void Goto(float position)
        {
            if (!EnsureStarted())
            {
                return;
            }
            float full = FullDuration;
            bool complete = position >= full - kEpsilon;
            int loop;
            float t;
            if (complete)
            {
                position = full;
                loop = Mathf.Max(0, m_Loops - 1);
                t = 1f;
            }
            else
            {
                position = Mathf.Max(0f, position);
                loop = (int)(position / m_Duration);
                t = (position - loop * m_Duration) / m_Duration;
            }
            m_Position = position;
            if (loop < m_CompletedLoops)
            {
                m_CompletedLoops = loop;
            }
            while (m_CompletedLoops < loop)
            {
                m_CompletedLoops++;
                if (!Fire(m_OnStepComplete))
                {
                    return;
                }
            }
            Render(loop, t);
            if (!Fire(m_OnUpdate))
            {
                return;
            }
            if (!complete)
            {
                m_Complete = false;
                return;
            }
            if (m_Complete)
            {
                return;
            }
            m_Complete = true;
            m_CompletedLoops = Mathf.Max(1, m_Loops);
            if (!Fire(m_OnStepComplete) || !Fire(m_OnComplete))
            {
                return;
            }
            if (m_AutoKill && m_Sequence == null)
            {
                Kill();
            }
        }

        public void Kill(bool complete = false)
        {
            if (!active || m_Sequence != null)
            {
                return;
            }
            if (complete)
            {
                Complete();
                if (!active)
                {
                    return;
                }
            }
            Deactivate();
            DOTween.s_Tweens.Remove(this);
            Fire(m_OnKill);
        }

        /// <summary>Sends the tween to its end and fires OnComplete (no effect with infinite loops).</summary>
        public void Complete()
        {
            if (!active || m_Loops < 0 || m_Sequence != null)
            {
                return;
            }
            m_DelayElapsed = m_Delay;
            Goto(FullDuration);
        }

        public void Rewind(bool includeDelay = true)
        {
            if (!active)
            {
                return;
            }
            m_Playing = false;
            m_Complete = false;
            m_PlayFired = false;
            if (includeDelay)
            {
                m_DelayElapsed = 0f;
            }
            if (m_StartupDone)
            {
                RenderRewind();
            }
            m_Position = 0f;
            m_CompletedLoops = 0;
        }

        internal void SetPlaying(bool playing)
        {
            if (!active || playing == m_Playing)
            {
                return;
            }
            if (playing)
            {
                if (!m_Complete)
                {
                    m_Playing = true;
                    m_PlayFired = false;
                }
            }
            else
            {
                m_Playing = false;
            }
        }

        public bool IsComplete()
        {
            return m_Complete;
        }

        public bool IsPlaying()
        {
            return active && m_Playing && !m_Complete;
        }
    }

    public abstract class Tweener : Tween
    {
        internal static TweenerCore<T> Create<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> eval, Func<T, T, T> add)
        {
            TweenerCore<T> t = new TweenerCore<T>(getter, setter, endValue, duration, eval, add);
            DOTween.Register(t);
            return t;
        }
    }

    /// <summary>Tweens and callbacks placed on one timeline; nested tweens keep their own delay, ease and loops.</summary>
    public sealed class Sequence : Tween
    {
        class Item
        {
            public float position;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> m_Items = new List<Item>();
        float m_LastInsert;
        float m_LastTime = -1f;
        int m_LastLoop;

        internal Sequence()
        {
            m_Ease = Ease.Linear;
        }

        Sequence DoInsert(float position, Tween t)
        {
            if (t == null || !t.active || t.m_Sequence != null || m_PlayedOnce)
            {
                return this;
            }
            DOTween.s_Tweens.Remove(t);
            t.m_Sequence = this;
            if (t.m_Loops < 0)
            {
                t.m_Loops = 1;
            }
            m_Items.Add(new Item { position = position, tween = t });
            m_LastInsert = position;
            m_Duration = Mathf.Max(m_Duration, position + t.m_Delay + t.FullDuration);
            return this;
        }

        public Sequence Append(Tween t)
        {
            return DoInsert(m_Duration, t);
        }

        public Sequence Join(Tween t)
        {
            return DoInsert(m_LastInsert, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            return DoInsert(atPosition, t);
        }

        internal override void Startup()
        {
        }

        internal override void Render(int loop, float t)
        {
            bool back = m_LoopType == LoopType.Yoyo && loop % 2 == 1;
            if (loop != m_LastLoop)
            {
                bool lastBack = m_LoopType == LoopType.Yoyo && m_LastLoop % 2 == 1;
                RenderTo(lastBack ? 0f : m_Duration);
                if (m_LoopType != LoopType.Yoyo)
                {
                    RenderTo(0f);
                }
                if (!back)
                {
                    m_LastTime = -1f;
                }
                m_LastLoop = loop;
            }
            RenderTo(m_Duration * EaseManager.Evaluate(m_Ease, back ? 1f - t : t, m_Overshoot, m_Period));
        }

        internal override void RenderRewind()
        {
            RenderTo(0f);
            m_LastTime = -1f;
            m_LastLoop = 0;
        }

        /// <summary>Moves the timeline from the last time shown to the given time: the nested tweens crossed are shown
        /// (in order going forward, in reverse going back) and the callbacks crossed going forward are fired.</summary>
        void RenderTo(float to)
        {
            float from = m_LastTime;
            m_LastTime = to;
            if (to >= from)
            {
                foreach (Item it in m_Items)
                {
                    if (!active)
                    {
                        return;
                    }
                    // No method in this stub adds callback items, so the tween is never null here.
                    // DOTween adds them with AppendCallback and InsertCallback.
                    if (it.tween == null)
                    {
                        if (from < it.position - kEpsilon && it.position <= to + kEpsilon)
                        {
                            Fire(it.callback);
                        }
                        continue;
                    }
                    float start = it.position + it.tween.m_Delay;
                    float full = it.tween.FullDuration;
                    if (to >= start - kEpsilon && from <= start + full)
                    {
                        it.tween.Goto(Mathf.Clamp(to - start, 0f, full));
                    }
                }
                return;
            }
            for (int i = m_Items.Count - 1; i >= 0 && active; i--)
            {
                Tween t = m_Items[i].tween;
                if (t == null || !t.m_StartupDone)
                {
                    continue;
                }
                float start = m_Items[i].position + t.m_Delay;
                float full = t.FullDuration;
                if (from >= start && to <= start + full)
                {
                    t.Goto(Mathf.Clamp(to - start, 0f, full));
                }
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (Item it in m_Items)
            {
                if (it.tween != null)
                {
                    it.tween.Deactivate();
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tweener that reads its start value with a getter and writes each value with a setter.</summary>
    public class TweenerCore<T> : Tweener
    {
        internal DOGetter<T> m_Getter;
        internal DOSetter<T> m_Setter;
        internal T m_StartValue;
        internal T m_EndValue;
        /// <summary>Value at (start, end, eased fraction); the fraction may leave 0..1 (overshoot, incremental loops).</summary>
        internal Func<T, T, float, T> m_Eval;
        internal Func<T, T, T> m_Add;
        /// <summary>Optional change of the end value at startup (shortest-path rotation).</summary>
        internal Func<T, T, T> m_AdjustEnd;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> eval,
            Func<T, T, T> add)
        {
            m_Getter = getter;
            m_Setter = setter;
            m_EndValue = endValue;
            m_Duration = duration;
            m_Eval = eval;
            m_Add = add;
        }

        internal override void Startup()
        {
            T current = m_Getter();
            if (m_IsFrom)
            {
                m_StartValue = m_Relative ? m_Add(current, m_EndValue) : m_EndValue;
                m_EndValue = current;
            }
            else
            {
                m_StartValue = current;
                if (m_Relative)
                {
                    m_EndValue = m_Add(current, m_EndValue);
                }
                else if (m_AdjustEnd != null)
                {
                    m_EndValue = m_AdjustEnd(m_StartValue, m_EndValue);
                }
            }
        }

        internal override void Render(int loop, float t)
        {
            bool back = m_LoopType == LoopType.Yoyo && loop % 2 == 1;
            float e = EaseManager.Evaluate(m_Ease, back ? 1f - t : t, m_Overshoot, m_Period);
            if (m_LoopType == LoopType.Incremental)
            {
                e += loop;
            }
            m_Setter(m_Eval(m_StartValue, m_EndValue, e));
        }
    }

    /// <summary>The hidden runner: its Update advances every live tween once a frame.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update();
        }

        void OnDestroy()
        {
            DOTween.Clear();
        }
    }

    /// <summary>The standard easing formulas (t and result in 0..1, overshoot allowed).</summary>
    internal static class EaseManager
    {
        const float kPi = Mathf.PI;
        const float kHalfPi = Mathf.PI / 2f;
        const float kTwoPi = Mathf.PI * 2f;

        internal static float Evaluate(Ease ease, float t, float overshoot, float period)
        {
            // Here all four Flash eases behave alike and period is ignored. In DOTween, InFlash,
            // OutFlash and InOutFlash differ, and period sets the power of their ease.
            if (ease >= Ease.Flash)
            {
                return Flash(t, overshoot);
            }
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            float s = overshoot;
            switch (ease)
            {
                case Ease.InSine: return 1f - Mathf.Cos(t * kHalfPi);
                case Ease.OutSine: return Mathf.Sin(t * kHalfPi);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(kPi * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return Pow(t - 1f, 3) + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * Pow(t - 1f, 3);
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1f - Pow(t - 1f, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - 8f * Pow(t - 1f, 4);
                case Ease.InQuint: return Pow(t, 5);
                case Ease.OutQuint: return 1f + Pow(t - 1f, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f + 16f * Pow(t - 1f, 5);
                case Ease.InExpo: return Mathf.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo: return 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - Pow(2f * t - 2f, 2)) + 1f) / 2f;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: return Pow(t - 1f, 2) * ((s + 1f) * (t - 1f) + s) + 1f;
                case Ease.InOutBack:
                    s *= 1.525f;
                    return t < 0.5f
                        ? 0.5f * (4f * t * t * ((s + 1f) * 2f * t - s))
                        : 0.5f * (Pow(2f * t - 2f, 2) * ((s + 1f) * (2f * t - 2f) + s) + 2f);
                case Ease.InElastic: return 1f - ElasticOut(1f - t, overshoot, period);
                case Ease.OutElastic: return ElasticOut(t, overshoot, period);
                case Ease.InOutElastic:
                    return t < 0.5f
                        ? 0.5f * (1f - ElasticOut(1f - 2f * t, overshoot, period))
                        : 0.5f * (1f + ElasticOut(2f * t - 1f, overshoot, period));
                case Ease.InBounce: return 1f - BounceOut(1f - t);
                case Ease.OutBounce: return BounceOut(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - BounceOut(1f - 2f * t)) : 0.5f * (1f + BounceOut(2f * t - 1f));
                default: return t;
            }
        }

        static float Pow(float x, int n)
        {
            float r = 1f;
            for (int i = 0; i < n; i++)
            {
                r *= x;
            }
            return r;
        }

        static float ElasticOut(float t, float amplitude, float period)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            float p = period > 0f ? period : 0.3f;
            float a = amplitude;
            float s;
            if (a < 1f)
            {
                a = 1f;
                s = p / 4f;
            }
            else
            {
                s = p / kTwoPi * Mathf.Asin(1f / a);
            }
            return a * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * kTwoPi / p) + 1f;
        }

        static float BounceOut(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        /// <summary>Flash: goes to the end and back as many times as the overshoot says; an even count ends at the start.</summary>
        static float Flash(float t, float overshoot)
        {
            int flashes = Mathf.Max(1, Mathf.RoundToInt(overshoot));
            t = Mathf.Clamp01(t);
            if (t >= 1f)
            {
                return flashes % 2 == 1 ? 1f : 0f;
            }
            float x = t * flashes;
            int step = (int)x;
            float f = x - step;
            return step % 2 == 0 ? f : 1f - f;
        }
    }
}
