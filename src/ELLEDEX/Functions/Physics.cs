/*
 * Converts a screen point to world space through Camera.main, then returns either all 3D colliders
 * within a sphere there or a single 2D collider at the point, which is null when there is none.
 */
using UnityEngine;

namespace ELLEDEX.Functions
{
  public static class Physics
  {
    public static Collider[] OverlapScreenPointToWorldPoint(Vector3 screenPosition, float radius)
    {
      Vector3 worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);
      return UnityEngine.Physics.OverlapSphere(worldPosition, radius);
    }

    public static Collider2D OverlapScreenPointToWorldPoint2D(Vector3 screenPosition)
    {
      Vector3 worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);
      return UnityEngine.Physics2D.OverlapPoint(worldPosition);
    }

  }
}
