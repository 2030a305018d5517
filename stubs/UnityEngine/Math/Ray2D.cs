// Stand-in for Unity's UnityEngine.Ray2D: a 2D half-line from an origin along a unit direction.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Ray2D
    {
        Vector2 m_Origin;
        Vector2 m_Direction;

        /// <summary>
        /// The direction is normalised.
        /// </summary>
        public Ray2D(Vector2 origin, Vector2 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector2 origin
        {
            get { return m_Origin; }
            set { m_Origin = value; }
        }

        public Vector2 direction
        {
            get { return m_Direction; }
            set { m_Direction = value.normalized; }
        }

        public Vector2 GetPoint(float distance)
        {
            return m_Origin + m_Direction * distance;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_Origin, m_Direction);
        }
    }
}
