using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places this object's active children on a grid of cells: along the scroll axis from startPadding
/// on, `lines` cells across it, or centred on this object when centerLayout is set.
/// </summary>
public class BasicGridLayout : MonoBehaviour
{
	public Vector2 cellSize = new Vector2(100f, 100f);
	public Vector2 spacing = Vector2.zero;
	public bool horizontal = true;
	[Tooltip("Number of cells across the scroll axis")]
	public int lines = 1;
	public float startPadding;
	public bool centerLayout;

	public void PlaceChildElements()
	{
		List<RectTransform> children = new List<RectTransform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			RectTransform child = transform.GetChild(i) as RectTransform;
			if (child != null && child.gameObject.activeSelf)
			{
				children.Add(child);
			}
		}

		int perLine = Mathf.Max(1, lines);
		int steps = (children.Count + perLine - 1) / perLine;
		Vector2 step = cellSize + spacing;
		// With centerLayout the grid's middle sits on this object's pivot; otherwise it starts at
		// startPadding from it.
		float along = centerLayout ? -(steps * (horizontal ? step.x : step.y) - (horizontal ? spacing.x : spacing.y)) / 2f : startPadding;
		float across = -(perLine * (horizontal ? step.y : step.x) - (horizontal ? spacing.y : spacing.x)) / 2f;

		for (int i = 0; i < children.Count; i++)
		{
			int a = i / perLine;
			int b = i % perLine;
			Vector2 position = horizontal
				? new Vector2(along + a * step.x + cellSize.x / 2f, -(across + b * step.y + cellSize.y / 2f))
				: new Vector2(across + b * step.x + cellSize.x / 2f, -(along + a * step.y + cellSize.y / 2f));
			children[i].sizeDelta = cellSize;
			children[i].anchoredPosition = position;
		}
	}

	public void ResizeAndPlaceChildElements(Vector2 size)
	{
		((RectTransform)transform).sizeDelta = size;
		PlaceChildElements();
	}
}
