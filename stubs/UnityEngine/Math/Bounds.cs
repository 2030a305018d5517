// Stand-in for Unity's UnityEngine.Bounds: an axis-aligned box given by its centre and half-size.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        public Vector3 center;
        /// <summary>
        /// Half the size of the box.
        /// </summary>
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 size
        {
            get { return extents * 2f; }
            set { extents = value * 0.5f; }
        }

        public Vector3 min
        {
            get { return center - extents; }
            set { SetMinMax(value, max); }
        }

        public Vector3 max
        {
            get { return center + extents; }
            set { SetMinMax(min, value); }
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            extents = (max - min) * 0.5f;
            center = min + extents;
        }

        /// <summary>
        /// Grows the box to include the point.
        /// </summary>
        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        /// <summary>
        /// Grows the box to include the other box.
        /// </summary>
        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        /// <summary>
        /// Grows the size (not the extents) by amount on every axis.
        /// </summary>
        public void Expand(float amount)
        {
            amount *= 0.5f;
            extents += new Vector3(amount, amount, amount);
        }

        /// <summary>
        /// True when the point is inside the box or on its surface.
        /// </summary>
        public bool Contains(Vector3 point)
        {
            Vector3 aMin = min;
            Vector3 aMax = max;
            return point.x >= aMin.x && point.x <= aMax.x
                && point.y >= aMin.y && point.y <= aMax.y
                && point.z >= aMin.z && point.z <= aMax.z;
        }

        public Vector3 ClosestPoint(Vector3 point)
        {
            return Vector3.Max(min, Vector3.Min(max, point));
        }

        public float SqrDistance(Vector3 point)
        {
            return (ClosestPoint(point) - point).sqrMagnitude;
        }

        /// <summary>
        /// Slab test of the ray against the box; distance is where the ray enters (0 when it
        /// starts inside).
        /// </summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            Vector3 origin = ray.origin;
            Vector3 direction = ray.direction;
            Vector3 aMin = min;
            Vector3 aMax = max;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(direction[axis]) < 1E-08f)
                {
                    if (origin[axis] < aMin[axis] || origin[axis] > aMax[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                }
                else
                {
                    float t1 = (aMin[axis] - origin[axis]) / direction[axis];
                    float t2 = (aMax[axis] - origin[axis]) / direction[axis];
                    if (t1 > t2)
                    {
                        float temp = t1;
                        t1 = t2;
                        t2 = temp;
                    }
                    tMin = Math.Max(tMin, t1);
                    tMax = Math.Min(tMax, t2);
                    if (tMin > tMax)
                    {
                        distance = 0f;
                        return false;
                    }
                }
            }
            if (tMax < 0f)
            {
                distance = 0f;
                return false;
            }
            distance = Math.Max(tMin, 0f);
            return true;
        }

        public override bool Equals(object other)
        {
            if (!(other is Bounds))
            {
                return false;
            }
            return Equals((Bounds)other);
        }

        public bool Equals(Bounds other)
        {
            return center.Equals(other.center) && extents.Equals(other.extents);
        }

        public override int GetHashCode() { return center.GetHashCode() ^ (extents.GetHashCode() << 2); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", center, extents);
        }
    }
}
