/*
 * Touch hit tests in 2D: a circle cast with zero direction finds colliders overlapping a circle of
 * radius 1 world unit at the point, optionally filtered by a layer mask.
 */
using UnityEngine;

namespace ELLEDEX.Functions
{
    public static class Touch
    {
        public static RaycastHit2D OverlapTouch(Vector3 worldPos)
        {
            // Radius 1 for touch
            return Physics2D.CircleCast(worldPos, 1f, Vector2.zero);
        }

        public static RaycastHit2D OverlapTouch(Vector3 worldPos, LayerMask layer)
        {
            // Radius 1 for touch
            return Physics2D.CircleCast(worldPos, 1f, Vector2.zero, Mathf.Infinity, layer);
        }

        public static RaycastHit2D[] OverlapTouchAll(Vector3 worldPos)
        {
            // Radius 1 for touch
            return Physics2D.CircleCastAll(worldPos, 1f, Vector2.zero);
        }
    }
}
