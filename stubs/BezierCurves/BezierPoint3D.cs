// Stand-in for the BezierCurves package's BezierPoint3D: a key point (its transform) with left and right handles in
// local space; a Connected point keeps the right handle opposite the left one.
using UnityEngine;

namespace BezierCurves
{
    public class BezierPoint3D : MonoBehaviour
    {
        public enum HandleType
        {
            Connected,
            Broken
        }

        [SerializeField] private HandleType handleType = HandleType.Connected;
        [SerializeField] private Vector3 leftHandleLocalPosition = new Vector3(-0.5f, 0f, 0f);
        [SerializeField] private Vector3 rightHandleLocalPosition = new Vector3(0.5f, 0f, 0f);

        public Vector3 Position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Vector3 LeftHandleLocalPosition
        {
            get { return leftHandleLocalPosition; }
            set
            {
                leftHandleLocalPosition = value;
                if (handleType == HandleType.Connected)
                {
                    rightHandleLocalPosition = -value;
                }
            }
        }

        public Vector3 RightHandleLocalPosition
        {
            get { return rightHandleLocalPosition; }
            set
            {
                rightHandleLocalPosition = value;
                if (handleType == HandleType.Connected)
                {
                    leftHandleLocalPosition = -value;
                }
            }
        }

        public Vector3 LeftHandlePosition
        {
            get { return transform.TransformPoint(leftHandleLocalPosition); }
            set { LeftHandleLocalPosition = transform.InverseTransformPoint(value); }
        }

        public Vector3 RightHandlePosition
        {
            get { return transform.TransformPoint(rightHandleLocalPosition); }
            set { RightHandleLocalPosition = transform.InverseTransformPoint(value); }
        }
    }
}
