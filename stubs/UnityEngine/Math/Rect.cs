// Stand-in for Unity's UnityEngine.Rect: a 2D rectangle given by its corner (x, y), width and height.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size)
        {
            x = position.x;
            y = position.y;
            width = size.x;
            height = size.y;
        }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
            set
            {
                width = value.x;
                height = value.y;
            }
        }

        public Vector2 center
        {
            get { return new Vector2(x + width / 2f, y + height / 2f); }
            set
            {
                x = value.x - width / 2f;
                y = value.y - height / 2f;
            }
        }

        /// <summary>
        /// Setting the minimum keeps the maximum edge where it is.
        /// </summary>
        public float xMin
        {
            get { return x; }
            set
            {
                float oldXMax = xMax;
                x = value;
                width = oldXMax - x;
            }
        }

        public float yMin
        {
            get { return y; }
            set
            {
                float oldYMax = yMax;
                y = value;
                height = oldYMax - y;
            }
        }

        public float xMax
        {
            get { return width + x; }
            set { width = value - x; }
        }

        public float yMax
        {
            get { return height + y; }
            set { height = value - y; }
        }

        /// <summary>
        /// Tests x and y only; z is ignored.
        /// </summary>
        public bool Contains(Vector3 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public override bool Equals(object other)
        {
            if (!(other is Rect))
            {
                return false;
            }
            return Equals((Rect)other);
        }

        public bool Equals(Rect other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0}, y:{1}, width:{2}, height:{3})", Mathf.Format(x, "F2"), Mathf.Format(y, "F2"), Mathf.Format(width, "F2"), Mathf.Format(height, "F2"));
        }
    }
}
