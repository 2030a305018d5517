// Stand-in for the BezierCurves package: BezierCurve3D is a chain of cubic segments between BezierPoint3D key points
// (children, each with left/right handles); GetPoint spreads t over the segments by their approximate length.
using System.Collections.Generic;
using UnityEngine;

namespace BezierCurves
{
    public class BezierCurve3D : MonoBehaviour
    {
        [SerializeField] private int sampling = 25;
        [SerializeField] private List<BezierPoint3D> keyPoints = new List<BezierPoint3D>();

        /// <summary>The point at curve time t (0..1); with fewer than two key points, the one point or the curve's position.</summary>
        public Vector3 GetPoint(float time)
        {
            if (keyPoints.Count < 2)
            {
                return keyPoints.Count == 1 ? keyPoints[0].Position : transform.position;
            }
            BezierPoint3D start, end;
            float t = GetCubicSegment(time, out start, out end);
            return GetPointOnCubicCurve(t, start, end);
        }

        public Vector3 GetTangent(float time)
        {
            if (keyPoints.Count < 2)
            {
                return transform.forward;
            }
            BezierPoint3D start, end;
            float t = GetCubicSegment(time, out start, out end);
            return GetTangentOnCubicCurve(t, start, end);
        }

        public Quaternion GetRotation(float time, Vector3 up)
        {
            return Quaternion.LookRotation(GetTangent(time), up);
        }

        public float GetApproximateLength()
        {
            float length = 0f;
            int segmentSampling = SegmentSampling();
            for (int i = 0; i < keyPoints.Count - 1; i++)
            {
                length += GetApproximateLengthOfCubicCurve(keyPoints[i], keyPoints[i + 1], segmentSampling);
            }
            return length;
        }

        /// <summary>The segment holding curve time t (0..1) and the time inside that segment.</summary>
        float GetCubicSegment(float time, out BezierPoint3D start, out BezierPoint3D end)
        {
            float total = GetApproximateLength();
            int segmentSampling = SegmentSampling();
            float before = 0f;
            for (int i = 0; i < keyPoints.Count - 1; i++)
            {
                float share = total > 0f ? GetApproximateLengthOfCubicCurve(keyPoints[i], keyPoints[i + 1], segmentSampling) / total : 1f / (keyPoints.Count - 1);
                if (before + share > time || i == keyPoints.Count - 2)
                {
                    start = keyPoints[i];
                    end = keyPoints[i + 1];
                    return share > 0f ? Mathf.Clamp01((time - before) / share) : 0f;
                }
                before += share;
            }
            start = end = null;
            return 0f;
        }

        int SegmentSampling()
        {
            return Mathf.Max(1, sampling / Mathf.Max(1, keyPoints.Count - 1)) + 1;
        }

        public static Vector3 GetPointOnCubicCurve(float time, BezierPoint3D start, BezierPoint3D end)
        {
            return GetPointOnCubicCurve(time, start.Position, end.Position, start.RightHandlePosition, end.LeftHandlePosition);
        }

        /// <summary>B(t) = (1-t)^3 P0 + 3(1-t)^2 t P1 + 3(1-t) t^2 P2 + t^3 P3.</summary>
        public static Vector3 GetPointOnCubicCurve(float time, Vector3 startPosition, Vector3 endPosition, Vector3 startTangent, Vector3 endTangent)
        {
            float u = 1f - time;
            return u * u * u * startPosition + 3f * u * u * time * startTangent + 3f * u * time * time * endTangent + time * time * time * endPosition;
        }

        /// <summary>B'(t) = 3(1-t)^2 (P1-P0) + 6(1-t) t (P2-P1) + 3 t^2 (P3-P2), normalised.</summary>
        public static Vector3 GetTangentOnCubicCurve(float time, BezierPoint3D start, BezierPoint3D end)
        {
            Vector3 p0 = start.Position, p1 = start.RightHandlePosition, p2 = end.LeftHandlePosition, p3 = end.Position;
            float u = 1f - time;
            Vector3 tangent = 3f * u * u * (p1 - p0) + 6f * u * time * (p2 - p1) + 3f * time * time * (p3 - p2);
            return tangent.sqrMagnitude > 0f ? tangent.normalized : (p3 - p0).normalized;
        }

        public static float GetApproximateLengthOfCubicCurve(BezierPoint3D start, BezierPoint3D end, int sampling)
        {
            float length = 0f;
            Vector3 previous = start.Position;
            for (int i = 1; i <= sampling; i++)
            {
                Vector3 point = GetPointOnCubicCurve(i / (float)sampling, start, end);
                length += Vector3.Distance(previous, point);
                previous = point;
            }
            return length;
        }
    }
}
