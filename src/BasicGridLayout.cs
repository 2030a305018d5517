using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the active children of its RectTransform in one row (or one column going down), one
/// cellSize plus spacing apart: the first centred half a cell after startPadding, or, with
/// centerLayout, the whole row centred on this object. The RectTransform is sized to span them.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class BasicGridLayout : MonoBehaviour
{
    public bool horizontal = true;
    public Vector2 cellSize = new Vector2(200f, 200f);
    public float spacing = 0f;
    public float startPadding = 0f;
    public bool centerLayout = false;
    public bool placeOnStart = true;

    void Start()
    {
        if (placeOnStart)
        {
            PlaceChildElements();
        }
    }

    public void PlaceChildElements()
    {
        List<RectTransform> children = new List<RectTransform>();
        foreach (Transform child in transform)
        {
            RectTransform rectChild = child as RectTransform;
            if (rectChild != null && child.gameObject.activeSelf)
            {
                children.Add(rectChild);
            }
        }

        float step = (horizontal ? cellSize.x : cellSize.y) + spacing;
        float span = children.Count * step;
        float first = centerLayout ? (step - span) / 2f : startPadding + step / 2f;

        for (int i = 0; i < children.Count; i++)
        {
            float position = first + i * step;
            children[i].sizeDelta = cellSize;
            children[i].anchoredPosition = horizontal ? new Vector2(position, 0f) : new Vector2(0f, -position);
        }

        RectTransform rectTransform = (RectTransform)transform;
        float length = centerLayout ? span : span + startPadding;
        rectTransform.sizeDelta = horizontal ? new Vector2(length, rectTransform.sizeDelta.y) : new Vector2(rectTransform.sizeDelta.x, length);
    }

    /// <summary>
    /// Places the children, then gives the RectTransform the size asked for.
    /// </summary>
    public void ResizeAndPlaceChildElements(Vector2 size)
    {
        PlaceChildElements();
        ((RectTransform)transform).sizeDelta = size;
    }
}
