// Stand-in for LeanTween: the static tween calls the scripts make, LTDescr and the enums. Live tweens are advanced by a
// hidden "~LeanTween" runner on the loop's clock (UnityEngine.Time); the ease formulas are shared with the DOTween stand-in.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart,
    easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo,
    easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack,
    easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, easeSpring, easeShake, punch, once, clamp, pingPong,
    animationCurve
}

public enum TweenAction
{
    MOVE, MOVE_LOCAL, MOVE_LOCAL_X, MOVE_LOCAL_Y, CANVAS_MOVE, CANVAS_MOVE_X, CANVAS_MOVE_Y, SCALE, SCALE_X, CANVAS_SCALE,
    ROTATE_AROUND, ROTATE_Y, ROTATE_Z, ALPHA, CANVASGROUP_ALPHA, CALLBACK
}

public class LTDescrOptional
{
    public Action onComplete;
}

/// <summary>One LeanTween tween: a Vector3 from (read when it starts, after its delay) to a target, written by its action.</summary>
public class LTDescr
{
    static int s_NextId = 1;

    /// <summary>False pauses the tween.</summary>
    public bool toggle = true;
    public Transform trans;
    public TweenAction type;
    public LTDescrOptional _optional = new LTDescrOptional();

    readonly int m_UniqueId;
    internal float m_Time;
    internal float m_Delay;
    internal float m_Passed;
    internal Vector3 m_From;
    internal Vector3 m_To;
    internal Action<float> m_OnUpdateFloat;
    internal Func<Vector3> m_ReadFrom;
    internal Action<Vector3> m_Apply;
    internal bool m_Initialized;
    internal float m_DelayPassed;
    internal int m_CreatedFrame;
    LeanTweenType m_Ease = LeanTweenType.linear;
    DG.Tweening.Ease m_Formula = DG.Tweening.Ease.Linear;
    bool m_PingPong;
    int m_Loops = 1;

    internal LTDescr()
    {
        m_UniqueId = s_NextId++;
    }

    public int uniqueId
    {
        get { return m_UniqueId; }
    }

    public int id
    {
        get { return m_UniqueId; }
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        m_Ease = easeType;
        // Types with no DOTween ease of the same name, such as easeShake and punch, run linearly
        // here, while LeanTween gives those two their own shaking curves.
        if (!Enum.TryParse(easeType.ToString().Replace("ease", ""), true, out m_Formula))
        {
            m_Formula = DG.Tweening.Ease.Linear;
        }
        return this;
    }

    public LTDescr setEaseInSine() { return setEase(LeanTweenType.easeInSine); }
    public LTDescr setEaseInOutSine() { return setEase(LeanTweenType.easeInOutSine); }
    public LTDescr setEaseInBack() { return setEase(LeanTweenType.easeInBack); }
    public LTDescr setEaseOutBounce() { return setEase(LeanTweenType.easeOutBounce); }
    public LTDescr setEaseInElastic() { return setEase(LeanTweenType.easeInElastic); }
    public LTDescr setEaseSpring() { return setEase(LeanTweenType.easeSpring); }

    public LTDescr setDelay(float delay)
    {
        m_Delay = delay;
        return this;
    }

    /// <summary>Goes to the end and back, loops times (-1 or 0: forever).</summary>
    public LTDescr setLoopPingPong(int loops)
    {
        m_PingPong = true;
        m_Loops = loops <= 0 ? -1 : loops * 2;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _optional.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        m_OnUpdateFloat = onUpdate;
        return this;
    }

    internal float Ease(float t)
    {
        if (m_Ease == LeanTweenType.easeSpring)
        {
            t = Mathf.Clamp01(t);
            return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
        }
        bool elastic = m_Formula >= DG.Tweening.Ease.InElastic && m_Formula <= DG.Tweening.Ease.InOutElastic;
        return EaseManager.Evaluate(m_Formula, t, elastic ? 1f : 1.70158f, 0.3f);
    }

    /// <summary>Advances the tween; true when it has finished.</summary>
    internal bool Update(float dt)
    {
        if (!toggle)
        {
            return false;
        }
        if (!m_Initialized)
        {
            m_DelayPassed += dt;
            if (m_DelayPassed < m_Delay - 0.0001f)
            {
                return false;
            }
            dt = Mathf.Max(0f, m_DelayPassed - m_Delay);
            m_Initialized = true;
            if (m_ReadFrom != null)
            {
                m_From = m_ReadFrom();
            }
        }
        m_Passed += dt;
        bool done = m_Time <= 0f || (m_Loops > 0 && m_Passed >= m_Time * m_Loops - 0.0001f);
        int pass;
        float ratio;
        if (done)
        {
            pass = Mathf.Max(1, m_Loops) - 1;
            ratio = 1f;
        }
        else
        {
            pass = (int)(m_Passed / m_Time);
            ratio = m_Passed / m_Time - pass;
        }
        if (m_PingPong && pass % 2 == 1)
        {
            ratio = 1f - ratio;
        }
        Vector3 value = Vector3.LerpUnclamped(m_From, m_To, Ease(ratio));
        m_Apply(value);
        if (m_OnUpdateFloat != null)
        {
            m_OnUpdateFloat(value.x);
        }
        return done;
    }
}

public static partial class LeanTween
{
    static readonly List<LTDescr> s_Tweens = new List<LTDescr>();
    static LeanTweenRunner s_Runner;

    static Transform Runner()
    {
        if (s_Runner == null)
        {
            GameObject go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_Runner = go.AddComponent<LeanTweenRunner>();
        }
        return s_Runner.transform;
    }

    static LTDescr Push(Transform trans, TweenAction type, Vector3 to, float time, Func<Vector3> readFrom, Action<Vector3> apply)
    {
        Runner();
        LTDescr d = new LTDescr();
        d.trans = trans;
        d.type = type;
        d.m_To = to;
        d.m_Time = time;
        d.m_ReadFrom = readFrom;
        d.m_Apply = apply;
        d.m_CreatedFrame = Time.frameCount;
        s_Tweens.Add(d);
        return d;
    }

    internal static void Clear()
    {
        s_Tweens.Clear();
    }

    internal static void Update()
    {
        foreach (LTDescr d in s_Tweens.ToArray())
        {
            if (!s_Tweens.Contains(d) || d.m_CreatedFrame == Time.frameCount)
            {
                continue;
            }
            if (d.trans == null)
            {
                s_Tweens.Remove(d);
                continue;
            }
            bool done;
            try
            {
                done = d.Update(Time.deltaTime);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                s_Tweens.Remove(d);
                continue;
            }
            if (done && s_Tweens.Remove(d))
            {
                CallOnComplete(d);
            }
        }
    }

    static void CallOnComplete(LTDescr d)
    {
        if (d._optional.onComplete != null)
        {
            try
            {
                d._optional.onComplete();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    static Vector3 X(float x)
    {
        return new Vector3(x, 0f, 0f);
    }

    // ---- move ----

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Push(t, TweenAction.MOVE, to, time, () => t.position, v => t.position = v);
    }

    /// <summary>Moves a RectTransform's anchored position.</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Push(rectTrans, TweenAction.CANVAS_MOVE, to, time, () => rectTrans.anchoredPosition3D, v => rectTrans.anchoredPosition3D = v);
    }

    public static LTDescr moveX(RectTransform rectTrans, float to, float time)
    {
        return Push(rectTrans, TweenAction.CANVAS_MOVE_X, X(to), time, () => X(rectTrans.anchoredPosition3D.x), v =>
        {
            Vector3 p = rectTrans.anchoredPosition3D;
            p.x = v.x;
            rectTrans.anchoredPosition3D = p;
        });
    }

    public static LTDescr moveY(RectTransform rectTrans, float to, float time)
    {
        return Push(rectTrans, TweenAction.CANVAS_MOVE_Y, X(to), time, () => X(rectTrans.anchoredPosition3D.y), v =>
        {
            Vector3 p = rectTrans.anchoredPosition3D;
            p.y = v.x;
            rectTrans.anchoredPosition3D = p;
        });
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Push(t, TweenAction.MOVE_LOCAL, to, time, () => t.localPosition, v => t.localPosition = v);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Push(t, TweenAction.MOVE_LOCAL_X, X(to), time, () => X(t.localPosition.x), v =>
        {
            Vector3 p = t.localPosition;
            p.x = v.x;
            t.localPosition = p;
        });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Push(t, TweenAction.MOVE_LOCAL_Y, X(to), time, () => X(t.localPosition.y), v =>
        {
            Vector3 p = t.localPosition;
            p.y = v.x;
            t.localPosition = p;
        });
    }

    // ---- scale ----

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Push(t, TweenAction.SCALE, to, time, () => t.localScale, v => t.localScale = v);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return Push(rectTrans, TweenAction.CANVAS_SCALE, to, time, () => rectTrans.localScale, v => rectTrans.localScale = v);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Push(t, TweenAction.SCALE_X, X(to), time, () => X(t.localScale.x), v =>
        {
            Vector3 s = t.localScale;
            s.x = v.x;
            t.localScale = s;
        });
    }

    // ---- rotate ----

    /// <summary>Turns by the given degrees around a world axis, from the rotation the tween starts with.</summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform t = gameObject.transform;
        Quaternion start = Quaternion.identity;
        return Push(t, TweenAction.ROTATE_AROUND, X(add), time, () =>
        {
            start = t.rotation;
            return Vector3.zero;
        }, v => t.rotation = Quaternion.AngleAxis(v.x, axis) * start);
    }

    public static LTDescr rotateY(GameObject gameObject, float to, float time)
    {
        return RotateAxis(gameObject.transform, TweenAction.ROTATE_Y, 1, to, time);
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        return RotateAxis(gameObject.transform, TweenAction.ROTATE_Z, 2, to, time);
    }

    /// <summary>Turns one Euler angle to the given value the short way round.</summary>
    static LTDescr RotateAxis(Transform t, TweenAction type, int axis, float to, float time)
    {
        LTDescr d = null;
        d = Push(t, type, X(to), time, () =>
        {
            float from = t.eulerAngles[axis];
            d.m_To = X(from + Mathf.DeltaAngle(from, to));
            return X(from);
        }, v =>
        {
            Vector3 e = t.eulerAngles;
            e[axis] = v.x;
            t.eulerAngles = e;
        });
        return d;
    }

    // ---- values ----

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = Push(gameObject.transform, TweenAction.CALLBACK, X(to), time, null, v => { });
        d.m_From = X(from);
        return d;
    }

    public static LTDescr value(float from, float to, float time)
    {
        return value(Runner().gameObject, from, to, time);
    }

    // ---- queries and cancel ----

    public static bool isTweening(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return false;
        }
        Transform t = gameObject.transform;
        return s_Tweens.Exists(d => d.toggle && ReferenceEquals(d.trans, t));
    }

    public static void cancel(GameObject gameObject, bool callOnComplete = false)
    {
        if (gameObject == null)
        {
            return;
        }
        Transform t = gameObject.transform;
        foreach (LTDescr d in s_Tweens.FindAll(x => ReferenceEquals(x.trans, t)))
        {
            Cancel(d, callOnComplete);
        }
    }

    public static void cancel(int uniqueId, bool callOnComplete = false)
    {
        LTDescr d = s_Tweens.Find(x => x.uniqueId == uniqueId);
        if (d != null)
        {
            Cancel(d, callOnComplete);
        }
    }

    static void Cancel(LTDescr d, bool callOnComplete)
    {
        if (s_Tweens.Remove(d) && callOnComplete)
        {
            CallOnComplete(d);
        }
    }
}

/// <summary>The hidden runner: its Update advances every live LeanTween tween once a frame.</summary>
internal sealed class LeanTweenRunner : MonoBehaviour
{
    void Update()
    {
        LeanTween.Update();
    }

    void OnDestroy()
    {
        LeanTween.Clear();
    }
}
