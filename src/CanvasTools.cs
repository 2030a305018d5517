using System.Collections;
using ELLEDEX;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of the shared overlay panels (get full version, for parents): shown and hidden through
/// UIManager's fades, optionally behind the parents' calculator. Subclasses hook OnAwake,
/// OnStart, OnUpdate, OnPanelOpened and OnPanelClosed.
/// </summary>
public class CanvasTools : MonoBehaviour
{
    [Tooltip("Slid in by UIManager when the panel opens with a tween")]
    public RectTransform parentCanvasTween;
    public CanvasGroup canvasGroup;

    /// <summary>
    /// Called each time the panel closes.
    /// </summary>
    public UnityAction onPanelClosedCallback;

    void Awake()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        OnAwake();
    }

    void Start()
    {
        OnStart();
    }

    void Update()
    {
        OnUpdate();
    }

    public virtual void OnAwake()
    {
    }

    public virtual void OnUpdate()
    {
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnPanelOpened()
    {
    }

    protected virtual void OnPanelClosed()
    {
    }

    /// <summary>
    /// Draws the panel above the scene's canvases, as UIManager does for the shared overlays.
    /// </summary>
    protected void SetSortingOrder()
    {
        Canvas canvas = GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.sortingOrder = 10;
        }
    }

    protected bool UIManagerInstance()
    {
        return Singleton<UIManager>.Instance != null;
    }

    /// <summary>
    /// Shows the panel; with useCalculator it opens only after a right answer to the parents'
    /// calculator.
    /// </summary>
    public void Open(bool useCalculator = false, UIManager.CanvasTween tween = UIManager.CanvasTween.none)
    {
        if (!UIManagerInstance())
        {
            return;
        }
        if (useCalculator)
        {
            UIManager.ParentsVerificationTools.OpenCalculator(() => Show(tween), null);
        }
        else
        {
            Show(tween);
        }
    }

    private void Show(UIManager.CanvasTween tween)
    {
        Singleton<UIManager>.Instance.ShowPanel(canvasGroup, OnPanelOpened, tween);
    }

    /// <summary>
    /// Hides the panel with a fade; force hides it at once, even in the middle of a fade.
    /// </summary>
    public void Close(bool force = false)
    {
        if (force || !UIManagerInstance())
        {
            canvasGroup.alpha = 0f;
            gameObject.SetActive(false);
        }
        else
        {
            Singleton<UIManager>.Instance.HidePanel(canvasGroup);
        }
        OnPanelClosed();
        if (onPanelClosedCallback != null)
        {
            onPanelClosedCallback.Invoke();
        }
    }

    public void CloseAfterTime(float time)
    {
        StartCoroutine(CloseAfterTimeCR(time));
    }

    private IEnumerator CloseAfterTimeCR(float time)
    {
        yield return new WaitForSeconds(time);
        Close();
    }
}
