using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The arrows beside a scroll menu: each click scrolls its content one step back or forward.
/// </summary>
public class UIScrollLooperArrowsCanvas : MonoBehaviour
{
    public Button leftArrow;
    public Button rightArrow;
    public float scrollStep = 400f;

    private UIScrollLooper m_scrollLooper;

    public void SetArrowsToScrollMenu(UIScrollLooper scrollLooper)
    {
        m_scrollLooper = scrollLooper;
        if (leftArrow)
        {
            leftArrow.onClick.RemoveAllListeners();
            leftArrow.onClick.AddListener(() => Scroll(1f));
        }
        if (rightArrow)
        {
            rightArrow.onClick.RemoveAllListeners();
            rightArrow.onClick.AddListener(() => Scroll(-1f));
        }
    }

    private void Scroll(float direction)
    {
        RectTransform content = m_scrollLooper.scrollRect.content;
        float position = m_scrollLooper.scrollRect.horizontal ? content.localPosition.x : content.localPosition.y;
        m_scrollLooper.SmoothScrollToLocalPosition(position + direction * scrollStep);
    }
}
