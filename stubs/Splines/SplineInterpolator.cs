// Stand-in for the Hermite spline interpolator script (after the Unify wiki "Spline Interpolator"), written from the
// game's callers: a Catmull-Rom (Hermite, tension 0.5) curve through timed nodes; it samples positions along the curve
// and moves a target transform along it on the loop's clock, calling back near the end and at the end.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public enum eWrapMode { ONCE, LOOP }

public class SplineInterpolator : MonoBehaviour
{
    public class SplineNode
    {
        public Vector3 Point;
        public Quaternion Rot;
        public float Time;

        public SplineNode(Vector3 point, Quaternion rot, float time)
        {
            Point = point;
            Rot = rot;
            Time = time;
        }
    }

    /// <summary>Seconds before the end at which the "almost ended" callback runs.</summary>
    public const float kAlmostEndedTime = 0.5f;

    public List<SplineNode> Nodes = new List<SplineNode>();

    bool m_rotations = true;
    Transform m_target;
    float m_speed = 1f;
    float m_time;
    eWrapMode m_wrapMode;
    bool m_almostEndedCalled;
    UnityAction m_onFinished;
    UnityAction m_onAlmostEnded;

    public void AddPoint(Vector3 pos, Quaternion rot, float time)
    {
        Nodes.Add(new SplineNode(pos, rot, time));
    }

    /// <summary>Drops the nodes and stops any interpolation.</summary>
    public void Reset()
    {
        Nodes.Clear();
        EndInterpolation();
    }

    public void InitInterpolation(bool rotations)
    {
        m_rotations = rotations;
        m_time = 0f;
        m_almostEndedCalled = false;
    }

    /// <summary>count points spread evenly in time from the first node to the last.</summary>
    public List<Vector3> GetPositions(int count)
    {
        List<Vector3> positions = new List<Vector3>();
        if (Nodes.Count == 0)
        {
            return positions;
        }
        float duration = Nodes[Nodes.Count - 1].Time;
        for (int i = 0; i < count; i++)
        {
            float t = count > 1 ? duration * i / (count - 1) : 0f;
            positions.Add(GetPositionAtTime(t));
        }
        return positions;
    }

    /// <summary>
    /// Moves target along the spline at speed times the loop's clock. False (and nothing starts) when the spline has
    /// fewer than two nodes or no duration.
    /// </summary>
    public bool StartInterpolation(Transform target, float speed, bool rotations, UnityAction onFinished, eWrapMode mode, UnityAction onAlmostEnded)
    {
        if (Nodes.Count < 2 || Nodes[Nodes.Count - 1].Time <= 0f || speed <= 0f)
        {
            return false;
        }
        InitInterpolation(rotations);
        m_target = target;
        m_speed = speed;
        m_wrapMode = mode;
        m_onFinished = onFinished;
        m_onAlmostEnded = onAlmostEnded;
        Place(0f);
        return true;
    }

    public void EndInterpolation()
    {
        m_target = null;
        m_onFinished = null;
        m_onAlmostEnded = null;
    }

    void Update()
    {
        if (m_target == null || Nodes.Count < 2)
        {
            return;
        }
        float duration = Nodes[Nodes.Count - 1].Time;
        m_time += Time.deltaTime * m_speed;

        if (!m_almostEndedCalled && duration - m_time <= kAlmostEndedTime * m_speed)
        {
            m_almostEndedCalled = true;
            if (m_onAlmostEnded != null)
            {
                m_onAlmostEnded();
            }
        }

        if (m_time < duration)
        {
            Place(m_time);
            return;
        }

        if (m_wrapMode == eWrapMode.LOOP)
        {
            m_time -= duration;
            m_almostEndedCalled = false;
            Place(m_time);
            return;
        }

        Place(duration);
        UnityAction finished = m_onFinished;
        m_target = null;
        if (finished != null)
        {
            finished();
        }
    }

    void Place(float time)
    {
        m_target.position = GetPositionAtTime(time);
        if (m_rotations)
        {
            m_target.rotation = GetRotationAtTime(time);
        }
    }

    int SegmentAt(float time, out float param)
    {
        int last = Nodes.Count - 1;
        for (int i = 0; i < last; i++)
        {
            if (time < Nodes[i + 1].Time || i == last - 1)
            {
                float span = Nodes[i + 1].Time - Nodes[i].Time;
                param = span > 0f ? Mathf.Clamp01((time - Nodes[i].Time) / span) : 1f;
                return i;
            }
        }
        param = 0f;
        return 0;
    }

    public Vector3 GetPositionAtTime(float time)
    {
        if (Nodes.Count == 1)
        {
            return Nodes[0].Point;
        }
        float t;
        int i = SegmentAt(time, out t);
        Vector3 p0 = Nodes[Mathf.Max(0, i - 1)].Point;
        Vector3 p1 = Nodes[i].Point;
        Vector3 p2 = Nodes[i + 1].Point;
        Vector3 p3 = Nodes[Mathf.Min(Nodes.Count - 1, i + 2)].Point;
        Vector3 t1 = 0.5f * (p2 - p0);
        Vector3 t2 = 0.5f * (p3 - p1);
        float tt = t * t;
        float ttt = tt * t;
        return (2f * ttt - 3f * tt + 1f) * p1 + (-2f * ttt + 3f * tt) * p2 + (ttt - 2f * tt + t) * t1 + (ttt - tt) * t2;
    }

    public Quaternion GetRotationAtTime(float time)
    {
        if (Nodes.Count == 1)
        {
            return Nodes[0].Rot;
        }
        float t;
        int i = SegmentAt(time, out t);
        return Quaternion.Slerp(Nodes[i].Rot, Nodes[i + 1].Rot, t);
    }
}
