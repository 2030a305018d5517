using UnityEngine;

/// <summary>
/// Puts an object at a point of the screen given in percent of its width and height (0 is the
/// left or bottom edge, 100 the right or top edge), keeping the object's z.
/// </summary>
public class PlaceObjectInScreenSpace : MonoBehaviour
{
    [Range(0f, 100f)] public float xPosition = 50f;
    [Range(0f, 100f)] public float yPosition = 50f;
    public Camera targetCamera;

    void Start()
    {
        UpdatePosition();
    }

    public void SetXPosition(float percent)
    {
        xPosition = percent;
    }

    public void SetYPosition(float percent)
    {
        yPosition = percent;
    }

    public void UpdatePosition()
    {
        Camera cam = targetCamera != null ? targetCamera : Camera.main;
        if (cam == null)
        {
            return;
        }

        float z = transform.position.z;
        Vector3 world = cam.ViewportToWorldPoint(new Vector3(xPosition / 100f, yPosition / 100f, z - cam.transform.position.z));
        world.z = z;
        transform.position = world;
    }
}
