/*
 * Spins the object about its local z axis by speed degrees per second each frame, wrapping the
 * angle back into the 0 to 360 range.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConstantRotationBasic : MonoBehaviour
{
    public float speed = 1f;

    private void Update()
    {
        Vector3 curRotation = transform.localEulerAngles;

        curRotation.z += Time.deltaTime * speed;

        if (curRotation.z >= 360.01f)
            curRotation.z = 0;
        else if (curRotation.z <= -0.01f)
            curRotation.z = 359.8f;
        
        transform.localEulerAngles = curRotation;
    }
}
