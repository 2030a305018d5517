/*
 * Forwards each Unity end-of-drag event on this object to the assignable callback, and does
 * nothing when none is set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class OnScrollRectEndDragListener : MonoBehaviour, IEndDragHandler
{
	public UnityAction<PointerEventData> OnEndDragCallback;

	public void OnEndDrag(PointerEventData data)
	{
		if (OnEndDragCallback != null)
        {
			OnEndDragCallback(data);
		} 
	}
}
