namespace DigitalRubyShared
{

    public static class FingersUtility
    {
        /// <summary>
        /// Draw a line on an image
        /// </summary>
        /// <param name="img">Image to add line to</param>
        /// <param name="rect">Line rectangle</param>
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Rect rect) { img.DrawLine(rect, UnityEngine.Color.white, 1.0f); }

        /// <summary>
        /// Draw a line on an image
        /// </summary>
        /// <param name="img">Image to add line to</param>
        /// <param name="rect">Line rectangle</param>
        /// <param name="color">Line color</param>
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Rect rect, UnityEngine.Color color) { img.DrawLine(rect, color, 1.0f); }

        /// <summary>
        /// Draw a line on an image
        /// </summary>
        /// <param name="img">Image to add line to</param>
        /// <param name="rect">Line rectangle</param>
        /// <param name="width">Line width</param>
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Rect rect, float width) { img.DrawLine(rect, UnityEngine.Color.white, width); }

        /// <summary>
        /// Draw a line on an image
        /// </summary>
        /// <param name="img">Image to add line to</param>
        /// <param name="rect">Line rectangle</param>
        /// <param name="color">Line color</param>
        /// <param name="width">Line width</param>
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Rect rect, UnityEngine.Color color, float width)
        {
            // Treats the rect as a line from its corner (x, y) to the opposite corner (x + width,
            // y + height), not as a box outline.
            img.DrawLine(new UnityEngine.Vector2(rect.x, rect.y), new UnityEngine.Vector2(rect.x + rect.width, rect.y + rect.height), color, width);
        }

        /// <summary>
        /// Draw a line on an image
        /// </summary>
        /// <param name="img">Image to add line to</param>
        /// <param name="pointA">Line point A</param>
        /// <param name="pointB">Line point B</param>
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Vector2 pointA, UnityEngine.Vector2 pointB) { img.DrawLine(pointA, pointB, UnityEngine.Color.white, 1.0f); }

        /// <summary>
        /// Draw a line on an image
        /// </summary>
        /// <param name="img">Image to add line to</param>
        /// <param name="pointA">Line point A</param>
        /// <param name="pointB">Line point B</param>
        /// <param name="color">Line color</param>
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Vector2 pointA, UnityEngine.Vector2 pointB, UnityEngine.Color color)
        {
            img.DrawLine(pointA, pointB, color, 1.0f);
        }

        /// <summary>
        /// Draw a line on an image
        /// </summary>
        /// <param name="img">Image to add line to</param>
        /// <param name="pointA">Line point A</param>
        /// <param name="pointB">Line point B</param>
        /// <param name="width">Line width</param>
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Vector2 pointA, UnityEngine.Vector2 pointB, float width) { img.DrawLine(pointA, pointB, UnityEngine.Color.white, width); }

        /// <summary>
        /// Draw a line on an image
        /// </summary>
        /// <param name="img">Image to add line to</param>
        /// <param name="pointA">Line point A</param>
        /// <param name="pointB">Line point B</param>
        /// <param name="color">Line color</param>
        /// <param name="width">Line width</param>
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Vector2 pointA, UnityEngine.Vector2 pointB, UnityEngine.Color color, float width)
        {
            // Draws the line by stretching and rotating the image itself, so the image's previous
            // size, pivot, position and rotation are overwritten on every call.
            UnityEngine.RectTransform rectTransform = img.rectTransform;

            // Sets the color on this image only, so images that share its material keep their
            // own color.
            img.color = color;

            UnityEngine.Vector3 vector = pointB - pointA;
            float distance = vector.magnitude;
            // Points are in screen pixels, while sizeDelta is in canvas units. Dividing by the
            // scale factor turns the length into canvas units, so a 200 pixel line on a canvas
            // scaled by 2 gets a width of 100. A zero or negative factor is skipped to avoid
            // dividing by it.
            if (img.canvas.scaleFactor > 0.0f)
            {
                distance /= img.canvas.scaleFactor;
            }
            rectTransform.sizeDelta = new UnityEngine.Vector2(distance, width);
            // With the pivot at the left middle, placing the pivot on point A and rotating about
            // it makes the line start at A and run toward B. The line's thickness is centered on
            // the A-B axis.
            rectTransform.pivot = new UnityEngine.Vector2(0.0f, 0.5f);
            rectTransform.position = pointA;

            // Atan2 handles every quadrant and a vertical line. For example, from (0,0) to (0,5)
            // it gives 90 degrees. When both points are equal the length is zero and the angle is
            // 0.
            float angle = UnityEngine.Mathf.Atan2(vector.y, vector.x) * UnityEngine.Mathf.Rad2Deg;
            rectTransform.rotation = UnityEngine.Quaternion.Euler(0.0f, 0.0f, angle);
        }
    }
}
