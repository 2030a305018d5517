// Stand-in for Unity's UnityEngine.Plane: the plane of points p with Dot(normal, p) + distance == 0.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Plane
    {
        Vector3 m_Normal;
        float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = Vector3.Normalize(inNormal);
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        /// <summary>
        /// Where the ray meets the plane. False when it runs parallel or the plane is behind it
        /// (enter is then 0 or negative).
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(normal:({0}, {1}, {2}), distance:{3})", Mathf.Format(m_Normal.x, "F1"), Mathf.Format(m_Normal.y, "F1"), Mathf.Format(m_Normal.z, "F1"), Mathf.Format(m_Distance, "F1"));
        }
    }
}
