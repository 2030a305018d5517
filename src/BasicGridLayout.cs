using UnityEngine;

/// <summary>
/// Lays its children out in one row (or column), startPadding from the start and one cell plus
/// spacing apart; with centerLayout the row is centred on this transform instead.
/// </summary>
public class BasicGridLayout : MonoBehaviour
{
    public bool horizontal = true;
    public Vector2 cellSize = new Vector2(200f, 200f);
    public float spacing = 20f;
    public float startPadding;
    public bool centerLayout;

    public void PlaceChildElements()
    {
        int count = transform.childCount;
        float cell = horizontal ? cellSize.x : cellSize.y;
        float step = cell + spacing;
        float start = centerLayout ? -step * (count - 1) * 0.5f : startPadding + cell * 0.5f;
        for (int i = 0; i < count; i++)
        {
            RectTransform child = transform.GetChild(i) as RectTransform;
            if (child == null)
            {
                continue;
            }
            float position = start + step * i;
            child.anchoredPosition = horizontal ? new Vector2(position, 0f) : new Vector2(0f, -position);
        }
    }

    public void ResizeAndPlaceChildElements(Vector2 size)
    {
        RectTransform rectTransform = transform as RectTransform;
        if (rectTransform != null)
        {
            rectTransform.sizeDelta = size;
        }
        PlaceChildElements();
    }
}
