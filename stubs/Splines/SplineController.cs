// Stand-in for the Hermite spline controller script (after the Unify wiki "Spline Controller"), written from the game's
// callers: the node transforms under SplineRoot become the nodes of the SplineInterpolator on the same object, spread
// evenly over Duration seconds; in TANGENT mode each node faces the next one. AutoClose is kept as set (the game sets it
// false): a closed loop is not built.
using System.Collections.Generic;
using UnityEngine;

public enum eOrientationMode { NODE = 0, TANGENT }

[RequireComponent(typeof(SplineInterpolator))]
public class SplineController : MonoBehaviour
{
    public GameObject SplineRoot;
    public eOrientationMode OrientationMode = eOrientationMode.NODE;
    public eWrapMode WrapMode = eWrapMode.ONCE;
    public bool AutoClose = true;

    [SerializeField] float m_duration = 10f;
    readonly List<Transform> m_transforms = new List<Transform>();

    public SplineInterpolator Interpolator
    {
        get { return GetComponent<SplineInterpolator>(); }
    }

    /// <summary>Seconds from the first node to the last; setting it re-times the nodes.</summary>
    public float Duration
    {
        get { return m_duration; }
        set
        {
            m_duration = value;
            if (m_transforms.Count > 0)
            {
                SetupSpline();
            }
        }
    }

    public void AddTransformPoint(Transform node)
    {
        m_transforms.Add(node);
    }

    /// <summary>Forgets the nodes and takes the node objects out of SplineRoot at once.</summary>
    public void ClearPoints()
    {
        m_transforms.Clear();
        if (SplineRoot != null)
        {
            Transform root = SplineRoot.transform;
            for (int i = root.childCount - 1; i >= 0; i--)
            {
                GameObject node = root.GetChild(i).gameObject;
                node.transform.SetParent(null);
                Destroy(node);
            }
        }
        Interpolator.Reset();
    }

    public void SetupSpline()
    {
        m_transforms.RemoveAll(t => t == null);
        SplineInterpolator interp = Interpolator;
        interp.Reset();
        int count = m_transforms.Count;
        if (count == 0)
        {
            return;
        }
        float step = m_duration / Mathf.Max(1, count - 1);
        for (int i = 0; i < count; i++)
        {
            Transform node = m_transforms[i];
            Quaternion rot = node.rotation;
            if (OrientationMode == eOrientationMode.TANGENT)
            {
                Vector3 next = i < count - 1 ? m_transforms[i + 1].position : node.position;
                if (next != node.position)
                {
                    rot = Quaternion.LookRotation(next - node.position, node.up);
                }
                else if (i > 0)
                {
                    rot = interp.Nodes[i - 1].Rot;
                }
            }
            interp.AddPoint(node.position, rot, step * i);
        }
    }
}
