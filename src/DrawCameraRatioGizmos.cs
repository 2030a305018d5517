/*
 * Draws editor gizmos outlining two screen shapes around the main camera. One is a box whose
 * half-width is the orthographic size times the small reference ratio; the other is a wider box
 * using the big reference ratio. Only the extra side strips of the wider box are drawn, so the
 * inner box keeps its own color.
 */
using UnityEngine;

public class DrawCameraRatioGizmos : MonoBehaviour
{
    public Color iPadColor = Color.red;
    public Color galaxyColor = Color.yellow;

    // https://forum.unity3d.com/threads/preview-aspect-ratios-without-changing-the-game-window.127437/
    void OnDrawGizmos()
    {
        // Camera.main is looked up on each redraw, so whichever camera is tagged main is used.
        Camera cam = Camera.main;
        Vector3 center = cam.transform.position;

        // With size 12, the 4:3 box has a half-width of 16.
        float aspectRatio = ELLEDEX.Functions.ScreenInfo.kSmallRatioReferenceSize;
        float halfHeight = cam.orthographicSize;

        // This is a half-width, since orthographicSize is half the view height.
        float width = halfHeight * aspectRatio;

        float xMin = center.x - width;
        float yMin = center.y - halfHeight;
        float xMax = center.x + width;
        float yMax = center.y + halfHeight;

        Vector3 topLeft = new Vector3(xMin, yMax, 0);
        Vector3 topRight = new Vector3(xMax, yMax, 0);
        Vector3 bottomLeft = new Vector3(xMin, yMin, 0);
        Vector3 bottomRight = new Vector3(xMax, yMin, 0);

        Gizmos.color = iPadColor;
        
        Gizmos.DrawLine(topLeft, topRight);
        Gizmos.DrawLine(bottomLeft, bottomRight);
        Gizmos.DrawLine(topLeft, bottomLeft);
        Gizmos.DrawLine(topRight, bottomRight);


        aspectRatio = ELLEDEX.Functions.ScreenInfo.kBigRatioReferenceSize;

        width = halfHeight * aspectRatio;

        xMin = center.x - width;
        yMin = center.y - halfHeight;
        xMax = center.x + width;
        yMax = center.y + halfHeight;

        Vector3 wideTopLeft = new Vector3(xMin, yMax, 0);
        Vector3 wideTopRight = new Vector3(xMax, yMax, 0);
        Vector3 wideBottomLeft = new Vector3(xMin, yMin, 0);
        Vector3 wideBottomRight = new Vector3(xMax, yMin, 0);

        Gizmos.color = galaxyColor;
        
        // Joins each inner corner to the matching outer one and draws the outer verticals, leaving
        // the inner box's top and bottom edges in their first color.
        Gizmos.DrawLine(topLeft, wideTopLeft);
        Gizmos.DrawLine(bottomLeft, wideBottomLeft);
        Gizmos.DrawLine(wideTopLeft, wideBottomLeft);
        Gizmos.DrawLine(topRight, wideTopRight);
        Gizmos.DrawLine(bottomRight, wideBottomRight);
        Gizmos.DrawLine(wideTopRight, wideBottomRight);
        

    }
}
