/*
 * Screen visibility tests and bounds for RectTransforms. Corners are compared with a rect from
 * (0,0) to the screen size in pixels, which fits when world corners are in pixel units, as on an
 * overlay canvas.
 */
using UnityEngine;

namespace ELLEDEX.Functions
{
    public static class UI
    {
        public static bool IsFullyInsideScreen(this RectTransform rt)
        {
            Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height);
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);

            for (int i = 0; i < 4; i++)
            {
                // Rect.Contains excludes the maximum, so a corner exactly at Screen.width or
                // Screen.height counts as outside.
                if (!screenBounds.Contains(corners[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsInsideScreen(this RectTransform rt, float overMarginXExtraVerificationCornersSeparation = 0f)
        {
            Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height);
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            Vector3[] originalCorners = (Vector3[])corners.Clone();
            // Corners run bottom-left, top-left, top-right, bottom-right, so the margin widens
            // both sides outward. Example: with margin 50, right corners at x -20 become 30, which
            // is inside, so a rect just past a side edge still counts as inside.
            corners[0].x -= overMarginXExtraVerificationCornersSeparation;
            corners[1].x -= overMarginXExtraVerificationCornersSeparation;
            corners[2].x += overMarginXExtraVerificationCornersSeparation;
            corners[3].x += overMarginXExtraVerificationCornersSeparation;
            Debug.DrawLine(corners[0], corners[1], Color.red);
            Debug.DrawLine(corners[2], corners[3], Color.blue);
            Debug.DrawLine(corners[0], corners[3], Color.green);
            bool isInside = false;
            for (int i = 0; i < 4; i++)
            {
                if (screenBounds.Contains(corners[i]))
                {
                    isInside = true;
                }
                if (screenBounds.Contains(originalCorners[i]))
                {
                    isInside = true;
                }
            }
            return isInside;
        }
        

        public static Bounds CalculateBounds(this RectTransform rt, float uiScaleFactor, bool includeChildren)
        {

            // Each box is centered on the transform position with its rect size scaled by
            // uiScaleFactor; only direct children are encapsulated.
            Bounds bounds = new Bounds(rt.position, new Vector3(rt.rect.width, rt.rect.height, 0.0f) * uiScaleFactor);

            if (includeChildren && rt.childCount > 0)
            {
                foreach(RectTransform child in rt)
                {
                    Bounds childBounds = new Bounds(child.position, new Vector3(child.rect.width, child.rect.height, 0.0f) * uiScaleFactor);

                    bounds.Encapsulate(childBounds);
                }
            }

            return bounds;
        }
    }
}
