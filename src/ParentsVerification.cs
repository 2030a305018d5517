/*
 * Base for parent verification panels: subclasses decide through IsGoodAnswer whether a numeric
 * answer passes, and this class handles closing. Close logs a return event, fires OnClose once,
 * and hides the CanvasGroup through UIManager. Cancel closes first and then fires OnCanceled once.
 * Awake finds the CanvasGroup and MainPanel and makes every close button cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public abstract class ParentsVerification : MonoBehaviour {

	[SerializeField] internal RectTransform mainPanel;
	public Button[] closeButtons;
	
	CanvasGroup m_canvasGroup;

	public UnityAction OnClose;
	public UnityAction OnCanceled;

	UnityAction onGoodAnswerCallback;
	public UnityAction OnGoodAnswerCallback	{get{return onGoodAnswerCallback;} set{ onGoodAnswerCallback = value;} }   
	public UnityAction OnBadAnwerCallback;


    public abstract bool IsGoodAnswer(int result);

	public virtual void Close(){
		ELLEDEX.GAManager.LogReturnEvent ("calculator", true, true);

        // The callback is cleared after it runs, so each registration fires at most once.
        if (OnClose != null)
        {
            OnClose.Invoke();
            OnClose = null;
        }
		Singleton<ELLEDEX.UIManager>.Instance.HidePanel (m_canvasGroup);
    }

    public void Cancel(){
		// Closing first means OnClose runs and the panel starts hiding before OnCanceled is
		// invoked.
		Close ();
        if (OnCanceled != null)
        {
            OnCanceled.Invoke();
            OnCanceled = null;
        }
    }

	public VerificationPanelTools parentsVerificationTools = new VerificationPanelTools ();
	
	//------------------------------------------------------------------//
    // INITIALIZATION - DISPOSE
    //------------------------------------------------------------------//
	void Awake(){

		// Reading the property already caches the component, so this assignment runs only if the
		// property still found nothing.
		if (CanvasGroup == null)
			m_canvasGroup = GetComponent<CanvasGroup> ();

		// Falls back to a direct child named MainPanel; the as cast yields null if that child's
		// transform is not a RectTransform.
		if (mainPanel == null)
			mainPanel = transform.Find ("MainPanel") as RectTransform;

		for (int i = 0; i < closeButtons.Length; ++i)
			closeButtons[i].onClick.AddListener(Cancel);
		
    }

    //------------------------------------------------------------------//
    // GETTING AND SETTING
    //------------------------------------------------------------------//
	public CanvasGroup CanvasGroup { get {
			// Fetched lazily, so Close gets the group even if this is read before Awake runs.
			if (m_canvasGroup == null)
				m_canvasGroup = GetComponent<CanvasGroup> ();
						return m_canvasGroup; } }
    
}
