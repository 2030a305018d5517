/*
 * Turns a ScrollRect into a wrapping carousel when the scroller is vertical or its measured margin
 * reaches twice the root's length; otherwise it clamps scrolling, or disables it and centres the
 * items. Setup runs as a coroutine over several frames: it resets the layout, caches the content
 * children, measures the margin, then picks a mode. In looping mode the ScrollRect's value-change
 * event drives UpdateScrollLooper, which moves any child past an edge by one margin to the other
 * side and can drag objectToScrollToo along at a quarter of the layout's movement. Other methods
 * tween or set the content position, and a short drag that ends over a selected Button invokes its
 * click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
[ExecuteInEditMode, RequireComponent(typeof(ScrollRect))]
public class UIScrollLooper : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	/// <summary>
	/// Content children in child order, filled by InitScrollerCR; UpdateScrollLooper indexes it
	/// with the same counter it uses for content.childCount.
	/// </summary>
	private List<RectTransform> items = new List<RectTransform>();
	/// <summary>
	/// Length reference for the mode choice; if null at setup, the RectTransform on this
	/// transform's root is used.
	/// </summary>
	public RectTransform root;
	/// <summary>
	/// Pointer screen position at drag start, compared against the end position in OnEndDrag.
	/// </summary>
	private Vector3 startPos;
	/// <summary>
	/// Set only at the very end of InitScrollerCR, so UpdateScrollLooper does nothing during a
	/// rebuild.
	/// </summary>
	private bool scrollerInit = false;
	public ScrollRect scrollRect;
	public BasicGridLayout gridLayout;
	public UIScrollLooperArrowsCanvas arrowCanvas;
	public bool alwaysLoop = false;
	/// <summary>
	/// Drags shorter than this many screen pixels count as a tap on the selected Button.
	/// </summary>
	public float scrollMaxDistanceToClickElement = 50f;
	/// <summary>
	/// Checked in Start, not Awake.
	/// </summary>
	public bool autoInitOnAwake = true;
	public RectTransform objectToScrollToo;
	/// <summary>
	/// Sum of the anchored positions of the last active child and the first child, used as both the
	/// wrap threshold and the jump distance. Example: first child at x 0, last at x 600 gives 600.
	/// </summary>
	[SerializeField]
	private float margin;
	[Range(0f, 1f)]
	public float anchoredPosOffset = 0.5f;
	private Vector2 anchoredPos;
	/// <summary>
	/// Last seen x of the grid layout, used to move objectToScrollToo by a quarter of each
	/// change in x.
	/// </summary>
	private float oldPos;
	/// <summary>
	/// True only after setup chose looping mode; OnScroll ignores events while it is false.
	/// </summary>
	public bool scrollerPrepared = false;
	/// <summary>
	/// Inspector toggle: Update re-runs InitScroller once and clears it.
	/// </summary>
	public bool update = false;
	public int ContentChildCount
	{
		get
		{
			if (this.scrollRect == null || this.scrollRect.content == null)
			{
				return 0;
			}
			return this.scrollRect.content.childCount;
		}
	}
	private void Start()
	{
		// ExecuteInEditMode also runs Start in the editor, so setup is limited to play mode.
		if (!Application.isPlaying)
		{
			return;
		}
		if (this.autoInitOnAwake)
		{
			this.scrollRect = base.GetComponent<ScrollRect>();
			// Setup later overwrites this movement type when it chooses a mode.
			this.scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
			this.items.Clear();
			base.StartCoroutine(this.InitScrollerCR(null));
			if (this.objectToScrollToo)
			{
				this.oldPos = this.objectToScrollToo.transform.GetComponent<RectTransform>().localPosition.x;
			}
		}
	}
	private void Update()
	{
		if (this.update)
		{
			this.InitScroller(null);
			this.update = false;
		}
	}
	/// <summary>
	/// Activates the GameObject first because a coroutine cannot be started on an inactive one;
	/// onFinished runs when setup completes.
	/// </summary>
	public void InitScroller(UnityAction onFinished = null)
	{
		if (!base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(true);
		}
		if (base.gameObject.activeInHierarchy)
		{
			base.StartCoroutine(this.InitScrollerCR(onFinished));
			return;
		}
		Debug.LogError("Object not active in hierarchy!");
	}
	public void ResetStartPositionValues(bool animateHideLeftArrow)
	{
		// Centring is switched off so PlaceChildElements lays children out from the start edge;
		// the clamped branch of setup can turn it back on.
		this.gridLayout.centerLayout = false;
		RectTransform component = base.GetComponent<RectTransform>();
		if (this.scrollRect.horizontal)
		{
			component.anchorMax = new Vector2(0f, this.anchoredPosOffset);
			component.anchorMin = new Vector2(0f, this.anchoredPosOffset);
		}
		else if (this.scrollRect.vertical)
		{
			component.anchorMax = new Vector2(this.anchoredPosOffset, 1f);
			component.anchorMin = new Vector2(this.anchoredPosOffset, 1f);
		}
		if (this.objectToScrollToo)
		{
			this.oldPos = this.gridLayout.GetComponent<RectTransform>().localPosition.x;
		}
		ConsoleProDebug.LogToFilter("Reseting UI Scroller", "Debug");
		this.gridLayout.PlaceChildElements();
		// Zeroes the content position on the scroll axis only, keeping the other axis.
		Vector3 anchoredPosition = this.scrollRect.content.anchoredPosition;
		if (this.scrollRect.horizontal)
		{
			anchoredPosition.x = 0f;
		}
		else
		{
			anchoredPosition.y = 0f;
		}
		this.scrollRect.content.anchoredPosition = anchoredPosition;
	}
	/// <summary>
	/// Only the horizontal flag is toggled and reported, so these two methods do not affect
	/// vertical scrolling.
	/// </summary>
	public void EnableScroll(bool enable)
	{
		this.scrollRect.horizontal = enable;
	}
	public bool isScrollEnabled()
	{
		return this.scrollRect.horizontal;
	}
	/// <summary>
	/// A later InitScrollerCR run replaces this Elastic setting.
	/// </summary>
	public void LimitScroll()
	{
		base.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;
	}
	/// <summary>
	/// Each child's position is taken in the ScrollRect's local space and compared to the margin.
	/// Horizontal example, margin 600, child width 100: a child beyond x 500 moves left by 600, one
	/// below x -100 moves right by 600, so children cycle endlessly.
	/// </summary>
	public void UpdateScrollLooper()
	{
		// Guards against running before setup finished or after cached children were destroyed.
		if (!this.scrollerInit || this.items.Count <= 0 || this.items[0] == null)
		{
			return;
		}
		for (int i = 0; i < this.scrollRect.content.childCount; i++)
		{
			if (this.scrollRect.horizontal)
			{
				if (this.scrollRect.transform.InverseTransformPoint(this.items[i].gameObject.transform.position).x > this.margin - this.items[i].sizeDelta.x)
				{
					this.anchoredPos = this.items[i].anchoredPosition;
					this.anchoredPos.x = this.anchoredPos.x - this.margin;
					this.items[i].anchoredPosition = this.anchoredPos;
				}
				else if (this.scrollRect.transform.InverseTransformPoint(this.items[i].gameObject.transform.position).x < -this.items[i].sizeDelta.x)
				{
					this.anchoredPos = this.items[i].anchoredPosition;
					this.anchoredPos.x = this.anchoredPos.x + this.margin;
					this.items[i].anchoredPosition = this.anchoredPos;
				}
			}
			else if (this.scrollRect.vertical)
			{
				if (this.scrollRect.transform.InverseTransformPoint(this.items[i].gameObject.transform.position).y > this.items[i].sizeDelta.y)
				{
					this.anchoredPos = this.items[i].anchoredPosition;
					this.anchoredPos.y = this.anchoredPos.y - this.margin;
					this.items[i].anchoredPosition = this.anchoredPos;
				}
				else if (this.scrollRect.transform.InverseTransformPoint(this.items[i].gameObject.transform.position).y < this.items[i].sizeDelta.y - this.margin)
				{
					this.anchoredPos = this.items[i].anchoredPosition;
					this.anchoredPos.y = this.anchoredPos.y + this.margin;
					this.items[i].anchoredPosition = this.anchoredPos;
				}
			}
		}
		if (this.objectToScrollToo)
		{
			// Skipped while LeanTween animates the ScrollRect's own GameObject; oldPos is then not
			// updated, so movement made meanwhile is applied at once on the next call.
			if (!LeanTween.isTweening(this.scrollRect.gameObject))
			{
				// Example: layout x goes from 0 to -40, so objectToScrollToo moves by -10.
				this.objectToScrollToo.localPosition = new Vector3(this.objectToScrollToo.localPosition.x - (this.oldPos - this.gridLayout.GetComponent<RectTransform>().localPosition.x) * 0.25f, this.objectToScrollToo.localPosition.y, this.objectToScrollToo.localPosition.z);
				this.oldPos = this.gridLayout.GetComponent<RectTransform>().localPosition.x;
			}
		}
	}
	private void OnScroll(Vector2 pos)
	{
		if (!this.scrollerPrepared)
		{
			return;
		}
		this.UpdateScrollLooper();
	}
	public IEnumerator InitScrollerCR(UnityAction onFinished = null)
	{
		// Flags are cleared first so OnScroll and UpdateScrollLooper stay idle until the rebuild
		// ends.
		this.scrollerPrepared = false;
		this.scrollerInit = false;
		this.items.Clear();
		yield return new WaitForEndOfFrame();
		if (this.arrowCanvas)
		{
			this.arrowCanvas.SetArrowsToScrollMenu(this);
		}
		if (this.scrollRect == null)
		{
			this.scrollRect = base.GetComponent<ScrollRect>();
		}
		if (!this.scrollRect)
		{
			yield break;
		}
		this.ResetStartPositionValues(false);
		this.scrollRect.enabled = true;
		// Clamped while measuring; the chosen mode sets the final movement type.
		this.scrollRect.movementType = ScrollRect.MovementType.Clamped;
		yield return new WaitForEndOfFrame();
		this.items.Clear();
		for (int i = 0; i < this.scrollRect.content.childCount; i++)
		{
			RectTransform component = this.scrollRect.content.GetChild(i).GetComponent<RectTransform>();
			this.items.Add(component);
		}
		// With no children, setup stops here: scrollerInit stays false and onFinished is never
		// called.
		if (this.scrollRect.content.childCount <= 0)
		{
			yield break;
		}
		yield return new WaitForEndOfFrame();
		try
		{
			// Finds the last active child; if none is active, index stays 0 and the margin becomes
			// twice the first child's position.
			int index = 0;
			for (int j = this.scrollRect.content.childCount - 1; j >= 0; j--)
			{
				if (this.scrollRect.content.GetChild(j) != null && this.scrollRect.content.GetChild(j).gameObject.activeInHierarchy)
				{
					index = j;
					break;
				}
			}
			if (this.scrollRect.horizontal)
			{
				this.margin = this.scrollRect.content.GetChild(index).GetComponent<RectTransform>().anchoredPosition.x + this.scrollRect.content.GetChild(0).GetComponent<RectTransform>().anchoredPosition.x;
			}
			else if (this.scrollRect.vertical)
			{
				this.margin = Mathf.Abs(this.scrollRect.content.GetChild(index).GetComponent<RectTransform>().anchoredPosition.y + this.scrollRect.content.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y);
			}
		}
		catch
		{
			// On failure the margin keeps its previous value.
			Debug.LogError("something went wrong when assigning xMargin for UIScrollLooper. Out of index");
		}
		if (this.root == null)
		{
			this.root = base.transform.root.GetComponent<RectTransform>();
		}
		float rootLength = this.scrollRect.horizontal ? this.root.GetComponent<RectTransform>().sizeDelta.x : this.root.GetComponent<RectTransform>().sizeDelta.y;
		// Example with root width 1080: margin 1500 is below 2160 but above 1080, so scrolling is
		// clamped with arrows shown; margin 900 disables scrolling and centres the items.
		if (this.scrollRect.horizontal && this.margin < rootLength * 2f)
		{
			ConsoleProDebug.LogToFilter(string.Format("Margin for scroller {0}  is smaller than screen: {1} < {2} ", base.name, this.margin, rootLength * 2f), "Debug");
			// Unhooks OnScroll so no wrapping happens in clamped mode.
			this.scrollRect.onValueChanged.RemoveAllListeners();
			this.scrollRect.movementType = ScrollRect.MovementType.Clamped;
			if (this.margin > rootLength)
			{
				ConsoleProDebug.LogToFilter("UIScrollLooper: not big enough, setting to clamped version, should add more variables here!", "Debug");
				if (this.arrowCanvas)
				{
					this.arrowCanvas.gameObject.SetActive(true);
				}
				RectTransform content = this.scrollRect.content;
				Vector2 size = new Vector2(content.sizeDelta.x, content.sizeDelta.y);
				RectTransform lastChild = this.scrollRect.content.GetChild(this.scrollRect.content.childCount - 1).GetComponent<RectTransform>();
				if (this.scrollRect.horizontal)
				{
					float x = this.root.sizeDelta.x;
					// Example: root 1080, last child at x 1400 and 200 wide, padding 20: |1080 -
					// 1400 - 100 - 20| = 440.
					size.x = Mathf.Abs(x - lastChild.anchoredPosition.x - lastChild.sizeDelta.x / 2f - this.gridLayout.startPadding);
				}
				else if (this.scrollRect.vertical)
				{
					float y2 = this.root.sizeDelta.y;
					size.y = Mathf.Abs(y2 - lastChild.anchoredPosition.y - lastChild.sizeDelta.y / 2f - this.gridLayout.startPadding);
				}
				this.gridLayout.ResizeAndPlaceChildElements(size);
			}
			else
			{
				if (this.arrowCanvas)
				{
					this.arrowCanvas.gameObject.SetActive(false);
				}
				// Disabled so the too-short content cannot be dragged.
				this.scrollRect.enabled = false;
				ConsoleProDebug.LogToFilter("UIScrollLooper: smaller than screen size, not allowing to move", "Debug");
				RectTransform rectTransform = this.scrollRect.GetComponent<RectTransform>();
				rectTransform.pivot = ELLEDEX.Constants.Vectors.Half2D;
				if (this.scrollRect.horizontal)
				{
					rectTransform.anchorMin = ELLEDEX.Constants.Vectors.Zero;
					rectTransform.anchorMax = ELLEDEX.Constants.Vectors.One;
					rectTransform = this.scrollRect.content;
					rectTransform.anchorMin = ELLEDEX.Constants.Vectors.Half2D;
					rectTransform.anchorMax = ELLEDEX.Constants.Vectors.Half2D;
					// Waits one frame after re-anchoring before centring the layout.
					yield return null;
					this.gridLayout.centerLayout = true;
					this.gridLayout.PlaceChildElements();
				}
				else if (this.scrollRect.vertical)
				{
					ConsoleProDebug.LogToFilter("Vertical scroll looper not implemented when elements not big enough", "Debug");
				}
			}
			yield return null;
			// Keeps OnScroll inert in both non-looping outcomes.
			this.scrollerPrepared = false;
		}
		else
		{
			ConsoleProDebug.LogToFilter(string.Format("Margin for scroller {0}  is bigge than screen: {1} < {2} ", base.name, this.margin, rootLength * 2f), "Debug");
			if (this.arrowCanvas)
			{
				this.arrowCanvas.gameObject.SetActive(true);
			}
			// Looping mode: content has zero size and unrestricted movement, and the children wrap
			// themselves via OnScroll.
			this.scrollRect.content.sizeDelta = ELLEDEX.Constants.Vectors.Zero;
			if (this.scrollRect.horizontal)
			{
				this.scrollRect.content.anchorMin = new Vector2(0f, 0.5f);
				this.scrollRect.content.anchorMax = new Vector2(0f, 0.5f);
				this.scrollRect.content.pivot = ELLEDEX.Constants.Vectors.One2D * 0.5f;
			}
			else
			{
				this.scrollRect.content.anchorMin = new Vector2(0.5f, 1f);
				this.scrollRect.content.anchorMax = new Vector2(0.5f, 1f);
			}
			this.scrollRect.content.anchoredPosition = ELLEDEX.Constants.Vectors.Zero;
			this.scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
			this.scrollRect.onValueChanged.RemoveAllListeners();
			this.scrollRect.onValueChanged.AddListener(this.OnScroll);
			yield return null;
			// Looping is enabled a frame after the listener is attached.
			this.scrollerPrepared = true;
		}
		yield return null;
		this.scrollerInit = true;
		if (onFinished != null)
		{
			onFinished();
		}
		yield break;
	}
	/// <summary>
	/// Spring-eased LeanTween move of the content; when there is an objectToScrollToo, oldPos is
	/// resynced to the layout's x on completion.
	/// </summary>
	public void SmoothScrollToLocalPosition(float pos, float time = 0.3f)
	{
		if (this.scrollRect.horizontal)
		{
			if (this.objectToScrollToo)
			{
				LeanTween.moveLocalX(this.scrollRect.content.gameObject, pos, time).setEaseSpring().setOnComplete(delegate()
				{
					if (this.objectToScrollToo)
					{
						this.oldPos = this.gridLayout.transform.GetComponent<RectTransform>().localPosition.x;
					}
				});
				return;
			}
			LeanTween.moveLocalX(this.scrollRect.content.gameObject, pos, time).setEaseSpring();
			return;
		}
		else if (this.scrollRect.vertical)
		{
			if (this.objectToScrollToo)
			{
				LeanTween.moveLocalY(this.scrollRect.content.gameObject, pos, time).setEaseSpring().setOnComplete(delegate()
				{
					if (this.objectToScrollToo)
					{
						this.oldPos = this.gridLayout.transform.GetComponent<RectTransform>().localPosition.x;
					}
				});
				return;
			}
			LeanTween.moveLocalY(this.scrollRect.content.gameObject, pos, time).setEaseSpring();
		}
	}
	/// <summary>
	/// Moves the content to the target child's local position. Vertical indices count from the last
	/// child: with 5 children, index 0 targets child 4. When time depends on distance, horizontal
	/// time is multiplied by distance × distanceMultiplier without bound; vertical time is clamped
	/// to between time and three times time, e.g. 0.3 to 0.9.
	/// </summary>
	public void SmoothScrollToElement(int index, float time = 0.3f, bool timeDependsOnDistance = false, float distanceMultiplier = 0.1f)
	{
		if (this.scrollRect.horizontal)
		{
			float x = this.scrollRect.content.GetChild(index).localPosition.x;
			if (timeDependsOnDistance)
			{
				float distanceFactor = Mathf.Abs(this.scrollRect.content.localPosition.x - x) * distanceMultiplier;
				ConsoleProDebug.LogToFilter("distance value: " + distanceFactor, "Debug");
				time *= distanceFactor;
			}
			if (this.objectToScrollToo)
			{
				LeanTween.moveLocalX(this.scrollRect.content.gameObject, x, time).setEaseSpring().setOnComplete(delegate()
				{
					if (this.objectToScrollToo)
					{
						this.oldPos = this.gridLayout.transform.GetComponent<RectTransform>().localPosition.x;
					}
				});
				return;
			}
			LeanTween.moveLocalX(this.scrollRect.content.gameObject, x, time).setEaseSpring();
			return;
		}
		else if (this.scrollRect.vertical)
		{
			int childIndex = this.scrollRect.content.childCount - index - 1;
			float y = this.scrollRect.content.GetChild(childIndex).localPosition.y;
			if (timeDependsOnDistance)
			{
				float distanceFactor = Mathf.Abs(this.scrollRect.content.localPosition.y - y) * distanceMultiplier;
				ConsoleProDebug.LogToFilter("distance value: " + distanceFactor, "Debug");
				float scaledTime = time;
				scaledTime *= distanceFactor;
				time = Mathf.Clamp(scaledTime, time, time * 3f);
				ConsoleProDebug.LogToFilter("time value: " + time, "Debug");
			}
			if (this.objectToScrollToo)
			{
				LeanTween.moveLocalY(this.scrollRect.content.gameObject, y, time).setEaseSpring().setOnComplete(delegate()
				{
					if (this.objectToScrollToo)
					{
						this.oldPos = this.gridLayout.transform.GetComponent<RectTransform>().localPosition.x;
					}
				});
				return;
			}
			LeanTween.moveLocalY(this.scrollRect.content.gameObject, y, time).setEaseSpring();
		}
	}
	/// <summary>
	/// Same index mapping as SmoothScrollToElement, applied instantly; oldPos is resynced so no
	/// drift follows the jump.
	/// </summary>
	public void SetPositionToElement(int elementIndex)
	{
		float localPosition = this.scrollRect.horizontal ? this.scrollRect.content.GetChild(elementIndex).localPosition.x : this.scrollRect.content.GetChild(this.scrollRect.content.childCount - elementIndex - 1).localPosition.y;
		if (this.scrollRect.horizontal)
		{
			this.scrollRect.content.localPosition = new Vector3(localPosition, this.scrollRect.content.localPosition.y, this.scrollRect.content.localPosition.z);
		}
		else if (this.scrollRect.vertical)
		{
			this.scrollRect.content.localPosition = new Vector3(this.scrollRect.content.localPosition.x, localPosition, this.scrollRect.content.localPosition.z);
		}
		if (this.objectToScrollToo)
		{
			this.oldPos = this.gridLayout.transform.GetComponent<RectTransform>().localPosition.x;
		}
	}
	/// <summary>
	/// Sets the content position on the scroll axis directly and resyncs oldPos.
	/// </summary>
	public void SetToLocalPosition(float localPos)
	{
		if (this.scrollRect.horizontal)
		{
			this.scrollRect.content.localPosition = new Vector3(localPos, this.scrollRect.content.localPosition.y, this.scrollRect.content.localPosition.z);
			if (this.objectToScrollToo)
			{
				this.oldPos = this.gridLayout.transform.GetComponent<RectTransform>().localPosition.x;
				return;
			}
		}
		else if (this.scrollRect.vertical)
		{
			this.scrollRect.content.localPosition = new Vector3(this.scrollRect.content.localPosition.x, localPos, this.scrollRect.content.localPosition.z);
			if (this.objectToScrollToo)
			{
				this.oldPos = this.gridLayout.transform.GetComponent<RectTransform>().localPosition.x;
			}
		}
	}
	public void OnBeginDrag(PointerEventData data)
	{
		this.startPos = data.position;
	}
	public void OnEndDrag(PointerEventData data)
	{
		float dragDistance = Vector2.Distance(this.startPos, data.position);
		// Example: a 30-pixel drag under the default 50 ends over a selected Button and invokes
		// its onClick.
		if (dragDistance < this.scrollMaxDistanceToClickElement && data.selectedObject != null)
		{
			Button button = data.selectedObject.GetComponent<Button>();
			if (button)
			{
				button.onClick.Invoke();
			}
		}
	}
}
