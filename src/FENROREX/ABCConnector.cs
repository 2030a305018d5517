/*
 * Tracks one stroke of a traced path between an ordered list of Transform points, and keeps a
 * LineRenderer, an optional second LineRenderer and a spline in step with the pointer. Init pulls
 * the SplineController, feedback controller and Collider2D from pathParent and clears the segment.
 * StartLine then places the first line position and spline node at point 0, and UpdatePoints
 * appends positions as the pointer moves. PointConnectedToNextPoint advances currentIndex until
 * the last point, where EndConnection closes the line with a final position and spline node.
 * numberOfPoints, currentIndex and lineFinished carry state between these calls, and ResetSegment
 * rolls it back unless the line is finished.
 */
using static ELLEDEX.Constants;
using UnityEngine;

namespace FENROREX {
    [System.Serializable]
    public class ABCConnector {

        public float animationDuration = 10f;

        public Transform pathParent; //root transform
        [Tooltip("only start point and end point for the moment")]
        public Transform[] connectingPointsInOrder;
        
        public bool needsReset;
        /// <summary>
        /// Set as the renderers' positionCount by StartLine, UpdatePoints, EndConnection and
        /// ResetSegment, so it tracks how many positions the line holds.
        /// </summary>
        public int numberOfPoints;

        [HideInInspector]
        public Transform instantiationParent; //root particles

        [HideInInspector]
        public LineRenderer lineRenderer;
        [HideInInspector]
        public LineRenderer secondLineRenderer;
        public SplineController splineController;
        [HideInInspector]
        public ABCShapeFeedbackController feedbackController;
        [HideInInspector]
        public Collider2D collider;

        [HideInInspector]
        public bool addedSplineNode;
        /// <summary>
        /// Ranges from 0 to connectingPointsInOrder.Length - 1; PointConnectedToNextPoint raises it
        /// by one and ResetSegment lowers it by one.
        /// </summary>
        [HideInInspector]
        public int currentIndex; //index for connecting points in order
        /// <summary>
        /// Set only by EndConnection for LineRenderer shapes; once true, ResetSegment returns
        /// without clearing anything, and only Init sets it back to false.
        /// </summary>
        [HideInInspector]
        public bool lineFinished;

        private Collider2D m_hitCollider;
        private ShapeType m_shapeType;
        private ABCShape m_abcShape;
        /// <summary>
        /// Last accepted pointer position; UpdatePoints measures minDistanceToDrawPoint from it,
        /// using x and y only.
        /// </summary>
        private Vector3 m_lastPos;
        
        

        /// <summary>
        /// Must run before the other methods, since they read the components found here.
        /// lineFinished is cleared first so the ResetSegment call near the end is not skipped, and
        /// only the first element's collider is left active, so only that connector can register a
        /// hit at the start.
        /// </summary>
        public void Init(ABCShape abcShape, bool isFirstElement)
        {
            if(pathParent == null)
            {
                Debug.LogError("Please assign parent path for connector element");
            }

            lineFinished = false;

            //get components from parent transform
            splineController = pathParent.GetComponentInChildren<SplineController>();
            feedbackController = pathParent.GetComponentInChildren<ABCShapeFeedbackController>();
            collider = pathParent.GetComponentInChildren<Collider2D>();

            // The particle root is created once and kept across later Init calls.
            if(instantiationParent == null)
            {
                instantiationParent = new GameObject("instances").transform;
                instantiationParent.SetParent(pathParent);
                instantiationParent.SetAsLastSibling();
            }

            splineController.OrientationMode = eOrientationMode.TANGENT;
            splineController.WrapMode = eWrapMode.ONCE;
            splineController.AutoClose = false;

            feedbackController.Desactivate();

            m_abcShape = abcShape;
            // With no shape given, m_shapeType keeps whatever value it already had.
            if(m_abcShape)
                m_shapeType = m_abcShape.shapeType;

            numberOfPoints = 0;
            if(m_shapeType == ShapeType.LineRenderer)
            {
                lineRenderer = pathParent.GetComponentInChildren<LineRenderer>();
                if (lineRenderer)
                {
                    lineRenderer.useWorldSpace = true;
                    lineRenderer.positionCount = numberOfPoints;
                }
                else
                {
                    Debug.LogError("Please Assign a line renderer!");
                }

                //  draw also seconde if possible
                if (secondLineRenderer)
                {
                    secondLineRenderer.useWorldSpace = true;
                    secondLineRenderer.positionCount = numberOfPoints;
                }
            }

            //set feedback start and end depending on points
            feedbackController.SetStartAndEndCirclesPosition(this);

            // Besides clearing the line, this steps currentIndex back one, clamped at 0, and
            // clears spline points from any earlier attempt.
            ResetSegment();

            // only collider from first element to connect in beginning
            collider.gameObject.SetActive(isFirstElement);
        }

        /// <summary>
        /// Needs at least one connecting point. Both renderer positions start on the first point,
        /// giving a zero-length segment to grow from. The first spline node is placed there with z
        /// forced to 0.
        /// </summary>
        public void StartLine()
        {
            Vector3 startPos = connectingPointsInOrder[0].transform.position;
            startPos.z = 0;

            //ensure it has 2 points
            if(m_shapeType == ShapeType.LineRenderer && lineRenderer.positionCount < 2)
            {
                var num = 2;
                lineRenderer.positionCount = num; 
                numberOfPoints = num;

                if(num <= 2)
                {
                    lineRenderer.SetPositions(new Vector3[] { startPos, startPos });
                }

                if (secondLineRenderer)
                {
                    secondLineRenderer.positionCount = num;
                    if(num <= 2)
                    {
                        secondLineRenderer.SetPositions(new Vector3[] { startPos, startPos });
                    }
                }
            }

            AddSplineNode(startPos);

            m_lastPos = startPos;
        }

        /// <summary>
        /// Creates a child under the spline root, registers it and rebuilds the spline on every
        /// call. The name uses the child count after parenting, so the first node is node_1 and the
        /// second node_2.
        /// </summary>
        public void AddSplineNode(Vector3 pos)
        {
            GameObject go = new GameObject();
            go.transform.position = pos;
            go.transform.SetParent(splineController.SplineRoot.transform);
            go.transform.SetAsLastSibling();
            go.name = "node_" + go.transform.parent.childCount;

            splineController.AddTransformPoint(go.transform);
            splineController.SetupSpline();

            addedSplineNode = true;
        }

        /// <summary>
        /// Returns false when the pointer has moved less than minDistanceToDrawPoint in the x-y
        /// plane since the last accepted point; with a minimum of 0.2, a move of 0.15 is ignored
        /// and m_lastPos is kept. Accepted points take the z of the first connecting point, so the
        /// line stays on one plane.
        /// </summary>
        public bool UpdatePoints(Vector3 worldPos)
        {
            if(Vector2.Distance(worldPos, m_lastPos) < m_abcShape.minDistanceToDrawPoint)
            {
                return false;
            }

            worldPos.z = connectingPointsInOrder[0].transform.position.z;

            numberOfPoints++;

            ConsoleProDebug.LogToFilter("number of points: " + numberOfPoints, "Debug");

            if(m_shapeType == ShapeType.LineRenderer)
            {
                if (lineRenderer)
                {
                    // A count of 0 means StartLine has not run since ResetSegment cleared the
                    // line, so no position is written.
                    if(lineRenderer.positionCount <= 0)
                    {
                        return false;
                    }

                    // Resizing to numberOfPoints and writing the last slot appends a new
                    // position each call. For example, after StartLine the count is 2; the first
                    // accepted move makes it 3 and the second makes it 4.
                    lineRenderer.positionCount = numberOfPoints;
                    lineRenderer.SetPosition(lineRenderer.positionCount -1, worldPos);
                }

                if (secondLineRenderer)
                {
                    secondLineRenderer.positionCount = numberOfPoints;
                    secondLineRenderer.SetPosition(lineRenderer.positionCount - 1, worldPos);
                }
            }

            m_lastPos = worldPos;

            return true;
        }

        /// <summary>
        /// Clears the renderers and the spline for a new attempt and steps currentIndex back one,
        /// for example from 1 to 0; at 0 it stays at 0.
        /// </summary>
        public void ResetSegment()
        {
            if(lineFinished)
            {
                return;
            }

            numberOfPoints = 0;

            if(m_shapeType == ShapeType.LineRenderer)
            {
                lineRenderer.positionCount = numberOfPoints;

                if (secondLineRenderer)
                {
                    secondLineRenderer.positionCount = numberOfPoints;
                }
            }

            currentIndex = Mathf.Max(0, currentIndex - 1);

            if(splineController != null)
            {
                splineController.ClearPoints();
                splineController.Interpolator.Reset();
            }
        }

        //    Complete the segment from current position to end point
        public bool PointConnectedToNextPoint(Vector3 pos)
        {  
            if(currentIndex >= connectingPointsInOrder.Length - 1)
            {
                EndConnection(pos);
                return true;
            } 
            
            currentIndex++;

            return false;
        }

        /// <summary>
        /// Appends the connecting point at currentIndex, which is the last one when reached through
        /// PointConnectedToNextPoint, as both the final line position and the final spline node. It
        /// then deactivates the collider, so this connector no longer registers hits.
        /// </summary>
        public void EndConnection(Vector3 worldPos)
        {
            numberOfPoints++;
            Vector3 finalPos = connectingPointsInOrder[currentIndex].position;

            if (m_shapeType == ShapeType.LineRenderer)
            {
                //  set renderers last point position to the same as the first one
                finalPos.z = lineRenderer.GetPosition(0).z;

                lineRenderer.positionCount = numberOfPoints;
                lineRenderer.SetPosition(lineRenderer.positionCount - 1, finalPos);

                if (secondLineRenderer)
                {
                    secondLineRenderer.positionCount = numberOfPoints;
                    secondLineRenderer.SetPosition(secondLineRenderer.positionCount - 1, finalPos);
                }

                lineFinished = true;
            }

            //   Add last anchor point to finish line
            AddSplineNode(finalPos);

            //leave collider - open path to the world
            collider.gameObject.SetActive(false);
        }

        /// <summary>
        /// True only when the collider Physics2D finds at the point is this connector's own
        /// collider; a hit on any other collider returns false.
        /// </summary>
        public bool IsInsideCollider(Vector3 worldPos)
        {
            m_hitCollider = Physics2D.OverlapPoint(worldPos);

            return (m_hitCollider != null && m_hitCollider == collider);
        }

        public Vector3 GetNextPosition()
        {
            return connectingPointsInOrder[currentIndex].position;
        }

        /// <summary>
        /// -1 signals that no line renderer is assigned.
        /// </summary>
        public int GetLineRendererPositionCount()
        {
            if (lineRenderer)
            {
                return lineRenderer.positionCount;
            }

            return -1;
        }

        public Vector3 GetLastLineRendererPos()
        {
            if(lineRenderer)
            {
                return lineRenderer.GetPosition(GetLineRendererPositionCount() -1);
            }

            return ELLEDEX.Constants.Vectors.Zero;
        }

        public int GetSplineNodesCount()
        {
            if (splineController != null && splineController.SplineRoot != null)
            {
                return splineController.SplineRoot.transform.childCount;
            }

            return 0;
        }

        /// <summary>
        /// Reads the interpolator's node list and expects it to hold at least one node.
        /// </summary>
        public SplineInterpolator.SplineNode GetLastNode()
        {
            return splineController.Interpolator.Nodes[splineController.Interpolator.Nodes.Count - 1];
        }

        /// <summary>
        /// Returns null when index is not below the spline root's child count.
        /// </summary>
        public Transform GetNodeTransform(int index)
        {
            if(GetSplineNodesCount() > index)
            {
                return splineController.SplineRoot.transform.GetChild(index);
            }

            return null;
        }
    }
}
