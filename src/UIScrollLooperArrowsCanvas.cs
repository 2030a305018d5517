using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The arrows of a UIScrollLooper menu: each click scrolls the menu's content by one cell of its
/// grid, the previous arrow back and the next arrow forward.
/// </summary>
public class UIScrollLooperArrowsCanvas : MonoBehaviour
{
    public Button previousArrow;
    public Button nextArrow;
    public float scrollTime = 0.3f;

    private UIScrollLooper m_scroller;

    void Start()
    {
        if (previousArrow)
        {
            previousArrow.onClick.AddListener(() => ScrollByCells(-1));
        }

        if (nextArrow)
        {
            nextArrow.onClick.AddListener(() => ScrollByCells(1));
        }
    }

    public void SetArrowsToScrollMenu(UIScrollLooper scroller)
    {
        m_scroller = scroller;
    }

    void ScrollByCells(int cells)
    {
        if (m_scroller == null || m_scroller.scrollRect == null || m_scroller.gridLayout == null)
        {
            return;
        }

        BasicGridLayout grid = m_scroller.gridLayout;
        bool horizontal = m_scroller.scrollRect.horizontal;
        float step = (horizontal ? grid.cellSize.x : grid.cellSize.y) + grid.spacing;
        Vector3 position = m_scroller.scrollRect.content.localPosition;

        // Going forward moves the content left in a row and up in a column.
        float target = horizontal ? position.x - cells * step : position.y + cells * step;
        m_scroller.SmoothScrollToLocalPosition(target, scrollTime);
    }
}
