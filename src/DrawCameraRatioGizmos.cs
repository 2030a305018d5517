using UnityEngine;

public class DrawCameraRatioGizmos : MonoBehaviour
{
    public Color iPadColor = Color.red;
    public Color galaxyColor = Color.yellow;

    // https://forum.unity3d.com/threads/preview-aspect-ratios-without-changing-the-game-window.127437/
    void OnDrawGizmos()
    {
        // Needs a camera tagged MainCamera and is redrawn on every Scene view repaint.
        Camera cam = Camera.main;
        Vector3 center = cam.transform.position;

        // Despite the names, orthHeight holds the aspect ratio and orthWidth holds the
        // half-height. With size 12, the 4:3 box has a half-width of 16.
        float orthHeight = 1.33333f;
        float orthWidth = cam.orthographicSize;

        float width = orthWidth * orthHeight;

        float xMin = center.x - width;
        float yMin = center.y - orthWidth;
        float xMax = center.x + width;
        float yMax = center.y + orthWidth;

        Vector3 topLeft = new Vector3(xMin, yMax, 0);
        Vector3 topRight = new Vector3(xMax, yMax, 0);
        Vector3 bottomLeft = new Vector3(xMin, yMin, 0);
        Vector3 bottomRight = new Vector3(xMax, yMin, 0);

        Gizmos.color = iPadColor;
        
        Gizmos.DrawLine(topLeft, topRight);
        Gizmos.DrawLine(bottomLeft, bottomRight);
        Gizmos.DrawLine(topLeft, bottomLeft);
        Gizmos.DrawLine(topRight, bottomRight);


        // With size 12, the 16:9 half-width is about 21.33.
        orthHeight = 1.777777f;

        width = orthWidth * orthHeight;

        xMin = center.x - width;
        yMin = center.y - orthWidth;
        xMax = center.x + width;
        yMax = center.y + orthWidth;

        Vector3 wideTopLeft = new Vector3(xMin, yMax, 0);
        Vector3 wideTopRight = new Vector3(xMax, yMax, 0);
        Vector3 wideBottomLeft = new Vector3(xMin, yMin, 0);
        Vector3 wideBottomRight = new Vector3(xMax, yMin, 0);

        Gizmos.color = galaxyColor;
        
        // Only the side strips the wider ratio adds beyond the 4:3 box are drawn, not a full
        // outline.
        Gizmos.DrawLine(topLeft, wideTopLeft);
        Gizmos.DrawLine(bottomLeft, wideBottomLeft);
        Gizmos.DrawLine(wideTopLeft, wideBottomLeft);
        Gizmos.DrawLine(topRight, wideTopRight);
        Gizmos.DrawLine(bottomRight, wideBottomRight);
        Gizmos.DrawLine(wideTopRight, wideBottomRight);
        

    }
}
