/*
 * Maps between world positions, screen pixels and 0–100 screen percentages for Camera.main, and
 * tests whether objects of given bounds are on the visible area or past its edges. Calculate
 * derives the orthographic view size and its world-space edges and stores them in shared static
 * fields. The bounds tests read those fields and recompute them first unless recalculateScreen is
 * false; in that case an earlier Calculate or FirstCalculate must already have filled them.
 * Percentage conversions go through Math.TransformValueInNewRange against the camera's pixel size.
 */
using UnityEngine;

namespace ELLEDEX.Functions
{
    public static class ScreenInfo
    {
        /// <summary>
        /// View size in world units from the last Calculate, FirstCalculate or GetAspectRatio call;
        /// GetAspectRatio updates only these two.
        /// </summary>
        public static float width;
        public static float height = 0;
        public static float vertExtent;
        public static float horzExtent;

        /// <summary>
        /// World-space edges of the view as of the last Calculate or FirstCalculate; they do not
        /// follow camera movement until recalculated.
        /// </summary>
        public static float minX;
        public static float minY;
        public static float maxX;
        public static float maxY;

        public const float kRatioChangeSizeValue = 1.55f;
        /// <summary>
        /// Aspect ratios of about 16:9 and 4:3, the input range GetLerpedValueDependingOnRatio maps
        /// from.
        /// </summary>
        public const float kBigRatioReferenceSize = 1.777777f;
        public const float kSmallRatioReferenceSize = 1.33333f;

        /// <summary>
        /// Static, so FirstCalculate runs its body once while the class stays loaded; nothing here
        /// resets it.
        /// </summary>
        private static bool m_firstCalculationDone = false;

        public static float DeviceDiagonalSizeInInches()
        {
            float _screenDpi = UnityEngine.Screen.dpi;
            // Screen.dpi is 0 when the platform cannot report it. Using 1 makes the result the
            // pixel diagonal, e.g. about 2203 for 1920x1080, so IsTablet then returns true.
            if (_screenDpi == 0)
            {
                _screenDpi = 1;
            }

            float width = UnityEngine.Screen.width / _screenDpi;
            float height = UnityEngine.Screen.height / _screenDpi;
            float diagonalInches = Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2));

            return diagonalInches;
        }

        public static bool IsTablet()
        {
            float tabletMinDiagonalInches = 6.5f;
            return DeviceDiagonalSizeInInches() > tabletMinDiagonalInches;

        } // IsTablet


        public static void Calculate()
        {
            // Example: orthographicSize 5, a 1920x1080 screen and the camera at (0,0) give height
            // 10, width about 17.78 and horzExtent about 8.89. That yields minX -8.89, maxX 8.89,
            // minY -5 and maxY 5. Evaluated left to right, the float product comes before the
            // division, so the int screen sizes are never divided as integers.
            height = Camera.main.orthographicSize * 2;
            width = height * Screen.width / Screen.height;
            vertExtent = Camera.main.orthographicSize;
            horzExtent = vertExtent * Screen.width / Screen.height;
            minX = Camera.main.transform.position.x - horzExtent;
            minY = Camera.main.transform.position.y - vertExtent;
            maxX = Camera.main.transform.position.x + horzExtent;
            maxY = Camera.main.transform.position.y + vertExtent;
        } // Calculate

        public static void FirstCalculate()
        {
            // Later calls return here even if the screen or camera has changed since; Calculate
            // refreshes the values.
            if (m_firstCalculationDone)
            {
                return;
            }
            m_firstCalculationDone = true;

            height = Camera.main.orthographicSize * 2;
            width = height * Screen.width / Screen.height;
            vertExtent = Camera.main.orthographicSize;
            horzExtent = vertExtent * Screen.width / Screen.height;
            minX = Camera.main.transform.position.x - horzExtent;
            minY = Camera.main.transform.position.y - vertExtent;
            maxX = Camera.main.transform.position.x + horzExtent;
            maxY = Camera.main.transform.position.y + vertExtent;

        }

        public static float GetAspectRatio()
        {
            // Without a main camera the 16:9 ratio is returned and the shared fields are left
            // untouched.
            if (Camera.main == null)
            {
                return 1920f/1080f;
            }

            height = Camera.main.orthographicSize * 2;
            // orthographicSize cancels out, so the result equals Screen.width / Screen.height,
            // e.g. about 1.778 for 1920x1080.
            width = height * Screen.width / Screen.height;

            return width / height;
        }

        public static float GetLerpedValueDependingOnRatio(float minValue, float maxValue)
        {
            // Maps the aspect ratio from the 4:3 to 16:9 range onto minValue to maxValue; a ratio
            // of about 1.556, midway, yields the midpoint of the two values.
            return ELLEDEX.Functions.Math.TransformValueInNewRange(ScreenInfo.GetAspectRatio(), ScreenInfo.kSmallRatioReferenceSize, ScreenInfo.kBigRatioReferenceSize, minValue, maxValue);

        }

        //for circle collider/trigger limits
        public static bool IsInsideScreen(this Transform transform, Bounds bounds, bool recalculateScreen = true)
        {
            // Passing false reuses the edges from the last Calculate, so several objects can be
            // tested against one computation.
            if (recalculateScreen)
            {
                Calculate();
            }

            // Overlap test on a box centered at transform.position, with bounds supplying only the
            // extents; the strict comparisons treat a box that just touches an edge as outside.
            // Example: maxX 8.89, x 9.5 and extents.x 1 give 8.5 < 8.89, so the box is still
            // inside horizontally.
            return ( (transform.position.x + bounds.extents.x > minX && transform.position.x - bounds.extents.x < maxX) &&
                     (transform.position.y + bounds.extents.y > minY && transform.position.y - bounds.extents.y < maxY) );
        }



        //for circle collider/trigger limits
        public static bool OutsideScreenForward(this Transform transform, Bounds bounds, bool recalculateScreen = true)
        {
            if (recalculateScreen)
            {
                Calculate();
            }

            // True only once the box's left edge has passed maxX, that is, when the object is
            // entirely off to the right.
            return transform.position.x - bounds.extents.x > maxX;
        }

        //for circle collider/trigger limits
        public static bool OutsideScreenBackwards(this Transform transform, Bounds bounds, bool recalculateScreen = true)
        {
            if (recalculateScreen)
            {
                Calculate();
            }

            // True only when the box's right edge is left of minX.
            return transform.position.x + bounds.extents.x < minX;
        }

        //for circle collider/trigger limits
        public static bool OutsideScreenFromOneSide(this Transform transform, Bounds bounds, bool forward, bool recalculateScreen = true)
        {
            if (recalculateScreen)
            {
                Calculate();
            }

            // An object fully below the bottom edge counts as outside in either direction; the top
            // edge is not checked.
            if (transform.position.y + bounds.extents.y < minY)
            {
                return true;
            }

            else if (forward)
            {
                return transform.position.x - bounds.extents.x > maxX;
            }

            else
            {
                return transform.position.x + bounds.extents.x < minX;
            }
        }


        public static float GetVectorXScreenPositionInPorcentage(Vector3 vector, bool roundToInt = false)
        {
            // WorldToScreenPoint gives pixels from the viewport's left; mapping 0..pixelWidth to
            // 0..100 turns x 480 of 1920 into 25.
            float screenSpacePos = Camera.main.WorldToScreenPoint(vector).x;
            float screenPosInPorcentage = ELLEDEX.Functions.Math.TransformValueInNewRange(screenSpacePos, 0, Camera.main.pixelWidth, 0, 100);
            if (roundToInt)
            {
                // Mathf.Round sends a value ending in .5 to the even neighbour, so 12.5 becomes
                // 12.
                screenPosInPorcentage = UnityEngine.Mathf.Round(screenPosInPorcentage);
            }
            return screenPosInPorcentage;
        }


        public static float GetXScreenPositionInPorcentage(this Transform transform, bool roundToInt = false)
        {
            float screenSpacePos = Camera.main.WorldToScreenPoint(transform.position).x;
            float screenPosInPorcentage = ELLEDEX.Functions.Math.TransformValueInNewRange(screenSpacePos, 0, Camera.main.pixelWidth, 0, 100);
            if (roundToInt)
            {
                screenPosInPorcentage = UnityEngine.Mathf.Round(screenPosInPorcentage);
            }
            return screenPosInPorcentage;
        }

        public static float GetXScreenPositionInPorcentage(this Vector3 vector3, bool roundToInt = false)
        {
            float screenSpacePos = Camera.main.WorldToScreenPoint(vector3).x;
            float screenPosInPorcentage = ELLEDEX.Functions.Math.TransformValueInNewRange(screenSpacePos, 0, Camera.main.pixelWidth, 0, 100);
            if (roundToInt)
            {
                screenPosInPorcentage = UnityEngine.Mathf.Round(screenPosInPorcentage);
            }
            return screenPosInPorcentage;
        }

        public static Vector3 GetScreenPositionInPorcentage(this Transform transform, bool roundToInt = false)
        {
            Vector3 screenSpacePos = Camera.main.WorldToScreenPoint(transform.position);
            // x and y are scaled separately against pixelWidth and pixelHeight; z is set to 0, so
            // the camera depth is dropped.
            Vector3 screenPosInPorcentage = new Vector3(  ELLEDEX.Functions.Math.TransformValueInNewRange(screenSpacePos.x, 0, Camera.main.pixelWidth, 0, 100),
                                                          ELLEDEX.Functions.Math.TransformValueInNewRange(screenSpacePos.y, 0, Camera.main.pixelHeight, 0, 100),
                                                          0 );
            if (roundToInt)
            {
                screenPosInPorcentage.x = UnityEngine.Mathf.Round(screenPosInPorcentage.x);
                screenPosInPorcentage.y = UnityEngine.Mathf.Round(screenPosInPorcentage.y);
            }
            return screenPosInPorcentage;
        }

        public static Vector3 GetScreenPositionInPorcentage(this Vector3 vector, bool inWorldSpace = true,  bool roundToInt = false)
        {
            // With inWorldSpace false the vector is read as pixel coordinates already; a single
            // bool argument binds to inWorldSpace, not roundToInt.
            Vector3 screenSpacePos = inWorldSpace ? Camera.main.WorldToScreenPoint(vector) : vector;
            Vector3 screenPosInPorcentage = new Vector3(  ELLEDEX.Functions.Math.TransformValueInNewRange(screenSpacePos.x, 0, Camera.main.pixelWidth, 0, 100),
                                                          ELLEDEX.Functions.Math.TransformValueInNewRange(screenSpacePos.y, 0, Camera.main.pixelHeight, 0, 100),
                                                          0 );
            if (roundToInt)
            {
                screenPosInPorcentage.x = UnityEngine.Mathf.Round(screenPosInPorcentage.x);
                screenPosInPorcentage.y = UnityEngine.Mathf.Round(screenPosInPorcentage.y);
            }
            return screenPosInPorcentage;
        }

        public static Vector3 SetScreenPositionInPorcentage(float xPos, float yPos, float zWorldPos = 0f)
        {
            // Inverse of the getters: 50, 50 on a 1920x1080 camera becomes pixel (960, 540), which
            // is then converted to world space.
            Vector3 screenSpacePos = new Vector3(  ELLEDEX.Functions.Math.TransformValueInNewRange(xPos, 0, 100, 0, Camera.main.pixelWidth),
                                                          ELLEDEX.Functions.Math.TransformValueInNewRange(yPos, 0, 100, 0, Camera.main.pixelHeight),
                                                          0 );
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenSpacePos);
            // The projected depth is replaced so that the point sits at the requested world z.
            worldPos.z = zWorldPos;
            return worldPos;
        }

        public static Vector3 SetScreenPositionInPorcentage(float xPos, float yPos, Bounds bounds, BoundPosition pivot, float zWorldPos = 0f)
        {
            Vector3 screenSpacePos = new Vector3(  ELLEDEX.Functions.Math.TransformValueInNewRange(xPos, 0, 100, 0, Camera.main.pixelWidth),
                                                          ELLEDEX.Functions.Math.TransformValueInNewRange(yPos, 0, 100, 0, Camera.main.pixelHeight),
                                                          0 );
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenSpacePos);
            worldPos.z = zWorldPos;

            // The pivot names which edge midpoint of the bounds lands on the target point, so the
            // center moves one extent away. For example, downCenter at y 0 puts the bottom edge on
            // the screen bottom; center gets no offset.
            switch (pivot)
            {
                case BoundPosition.downCenter:
                    worldPos.y += bounds.extents.y;
                    break;
                case BoundPosition.topCenter:
                    worldPos.y -= bounds.extents.y;
                    break;
                case BoundPosition.leftCenter:
                    worldPos.x += bounds.extents.x;
                    break;
                case BoundPosition.rightCenter:
                    worldPos.x -= bounds.extents.x;
                    break;
                default:
                    break;
            }

            return worldPos;
        }

        public enum BoundPosition
        {
            center,
            downCenter,
            topCenter,
            leftCenter,
            rightCenter
        }
    }



}
