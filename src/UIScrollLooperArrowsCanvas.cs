using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The arrows beside a UIScrollLooper: each tap scrolls its content by one step.
/// </summary>
public class UIScrollLooperArrowsCanvas : MonoBehaviour
{
	public Button previousArrow;
	public Button nextArrow;
	public float scrollStep = 400f;

	private UIScrollLooper m_scroller;

	public void SetArrowsToScrollMenu(UIScrollLooper scroller)
	{
		if (m_scroller == null)
		{
			if (previousArrow)
			{
				previousArrow.onClick.AddListener(() => Scroll(scrollStep));
			}
			if (nextArrow)
			{
				nextArrow.onClick.AddListener(() => Scroll(-scrollStep));
			}
		}
		m_scroller = scroller;
	}

	private void Scroll(float distance)
	{
		if (m_scroller == null || m_scroller.scrollRect == null)
		{
			return;
		}
		Vector3 position = m_scroller.scrollRect.content.localPosition;
		m_scroller.SmoothScrollToLocalPosition(m_scroller.scrollRect.horizontal ? position.x + distance : position.y - distance);
	}
}
