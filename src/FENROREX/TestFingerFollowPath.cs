/*
 * Moves a follower along a Bezier curve as a touch drags over it. Each touch update scans the
 * curve forward from the last matched parameter and sets the follower there, so progress only
 * moves forward. Distances are compared in 2D, which ignores z.
 */
using BezierCurves;
using ELLEDEX;
using ELLEDEX.Interfaces;
using UnityEngine;

namespace FENROREX
{
    public class TestFingerFollowPath : MonoBehaviour, ITouchLong
    {
        public BezierCurve3D curve;
        [SerializeField] float m_currentPos = 0;
        public FollowBezierCurveBasic follower;

        public void OnTouchBegan(Vector3 worldPos)
        {
            if (Vector2.Distance(curve.GetPoint(0), worldPos) < 0.5f)
            {
                Debug.Log("started dragging");
            }
        }

        public void OnTouchUpdated(Vector3 worldPos)
        {
            // Steps t by 0.01 and keeps the last point within 0.25 units, e.g. matches at 0.40 and
            // 0.41 leave 0.41.
            for (float t = m_currentPos; t < 1f; t += 0.01f)
            {
                if (Vector2.Distance(curve.GetPoint(t), worldPos) < 0.25f)
                {
                    follower.position = t;
                    m_currentPos = t;
                }
            }
        }

        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        { 

        }

        void Start()
        {
            TouchManager.AddTouchListener(this);
        }
        /// <summary>
        /// Pairs with the listener registration in Start.
        /// </summary>
        void OnDestroy()
        {
            TouchManager.RemoveTouchListener(this);
        }
    }
}
