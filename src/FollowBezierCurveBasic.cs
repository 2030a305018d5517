/*
 * Places the object at parameter position along the assigned Bezier curve every frame, in edit
 * mode too, and can align its rotation with the curve.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FollowBezierCurveBasic : MonoBehaviour
{
    public BezierCurves.BezierCurve3D bezier;
    [Range (0.001f, 0.999f)] public float position = 0.001f;
    public bool rotateAlongCurve = true;

    private void Update ()
    {
        if (bezier == null)
        {
        	return;
        }
        
        transform.position = bezier.GetPoint (position);

        if (rotateAlongCurve)
        {
            transform.rotation = bezier.GetRotation(position, Vector3.up);
        }
    }
}
