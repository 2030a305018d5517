/*
 * Drives the one popup panel owned by UIManager.Instance. Each Open* method first calls
 * CloseMainPanel to hide every sub-panel. It then fills the title and content with localization
 * keys and button callbacks, and calls OpenPanel to show the canvases, play a sound, fade in and
 * enable the close buttons after a second. The waiting loader uses the same panel, so opening the
 * loader and opening a popup each hide the other. panelOpened makes CloseMainPanel run only once
 * per opening unless forced; the like flow keeps its state in inLikePanel and the feedback
 * callbacks.
 */
using System;
using System.Collections;
using DG.Tweening;
using ELLEDEX;
using static ELLEDEX.Constants;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public class PopupPanelTools
{
    #region TYPES
    
    /// <summary>
    /// Kept in m_currentPanel; the numbers are fixed explicitly so each member keeps its integer
    /// value.
    /// </summary>
    enum PanelType
    {
        None = 0,
        RateUs = 1,
        NoInternet = 2,
        GetNewVersion = 3,
        GetNotification = 4,
        Like = 5,
        ProductBought = 6,
        ProductNotBought = 7,
        ProductNotRecuperated = 8,
        ProductRecuperated = 9,
        UpdateMandatory = 10
    }
    #endregion
    
    #region VARIABLES
    private const string ap = "atlas_pop_up_";

    /// <summary>
    /// Seconds for the popup fade-in in OpenPanel; the loader uses PopupPanel.tweenTime instead.
    /// </summary>
    public float alphaTweenTime = 0.2f;
    /// <summary>
    /// Set true by OpenWaitingMango, even when no panel exists, and cleared by OpenPanel and
    /// CloseWaitingMango.
    /// </summary>
    public bool WaitingMangoOnScreen;
	
    /// <summary>
    /// Read again on each access and null while UIManager has no instance; OpenWaitingMango and
    /// CloseMainPanel test for null before using it.
    /// </summary>
    public PopupPanel PopupPanel => UIManager.Instance == null ? null : UIManager.Instance.PopupPanel;

    /// <summary>
    /// True from OpenLikePanel until CloseMainPanel or OnRateUsPanelClosed clears it;
    /// OnRateUsPanelClosed does nothing while it is false.
    /// </summary>
    public bool inLikePanel;
    /// <summary>
    /// Replaced on each OpenLikePanel, then invoked and cleared by OnRateUsPanelClosed.
    /// </summary>
    public UnityAction onLikePanelClosedAction;
        
    private Sprite[] sprites;
    private bool panelOpened;
    private bool m_likeUseCalculator;
    /// <summary>
    /// The two feedback callbacks come from the caller of OpenLikePanel; each is run at most once
    /// and then set to null.
    /// </summary>
    private UnityAction onGoodFeedbackActionForLike;
    private UnityAction onBadFeedbackActionForLike;
    /// <summary>
    /// Stored by CloseWaitingMango and run once when the loader's fade-out completes.
    /// </summary>
    private UnityAction waitingMangoClosedCallback;

    public static Action AfterInitCallback { get; set; }
    
    private bool m_shownNotification;
    public bool ShownNotification
    {
        get => m_shownNotification;
        set => m_shownNotification = value;
    }

    /// <summary>
    /// Set only to NoInternet or None here; it lets OpenNoInternetPanel refuse to open a second
    /// time.
    /// </summary>
    private PanelType m_currentPanel;
    #endregion
    #region INIT
    /// <summary>
    /// Starts as "open" so the first CloseMainPanel is not skipped by its guard.
    /// </summary>
    public void Init()
    {
        panelOpened = true;
    }
    #endregion
    #region POPUP HANDLING

    /// <summary>
    /// Shows whatever content the caller has already set: it activates the canvases, blocks scene
    /// colliders, plays a sound, fades in and schedules the close buttons. Every Open* method calls
    /// it last, after CloseMainPanel and the content setup.
    /// </summary>
    public void OpenPanel(bool showTopStars, bool enableClose = true, bool playPositiveSound = true) 
    {
        panelOpened = true;

        // A popup takes over from the waiting loader; the loader's own fade-out would end in
        // CloseMainPanel and close this popup, so it is hidden at once.
        WaitingMangoOnScreen = false;
        PopupPanel.waitingMango.transform.DOKill(false);
        PopupPanel.waitingMango.gameObject.SetActive(false);
        PopupPanel.gameObject.SetActive(true);
        PopupPanel.background.gameObject.SetActive(true);
        PopupPanel.parentCanvas.gameObject.SetActive(true);
        PopupPanel.positionCanvas.gameObject.SetActive(true);
        // Cancels a pending re-enable of scene colliders on the panel so they stay blocked while
        // the popup is up.
        PopupPanel.CancelInvoke("AllowSceneColliders");
        UIManager.Instance.allowSceneColliders = false;
        
        if (SoundManager.Settings != null) 
        {
            if (playPositiveSound)
                SoundManager.Settings.PlayOpenPositivePopupSound();
            else
                SoundManager.Settings.PlayOpenNegativePopupSound();
        }

        PopupPanel.ShowTitleStars(showTopStars);

        if (PopupPanel.backgroundSizer != null)
            PopupPanel.backgroundSizer.UpdateHeight();

        // Hides and disables every cancel button; they come back through
        // EnableClosingAfter1Second.
        SetCloseButtonsInteractable(false);

        if (PopupPanel.canvasGroup) 
        {
            // Alpha is reset to zero so the fade always starts from transparent, even if a
            // previous fade was interrupted.
            PopupPanel.canvasGroup.alpha = 0f;
            PopupPanel.canvasGroup.DOFade(1f, alphaTweenTime)
                .SetDelay(0.05f)
                .SetEase(Ease.InOutSine);
        }

        // With enableClose the buttons reappear at once and become clickable one second later;
        // otherwise they stay hidden, as in the mandatory-update popups.
        if (enableClose)
            PopupPanel.StartCoroutine(EnableClosingAfter1Second());
        else
            SetCloseButtonsInteractable(false);
    }


    public void ClosePopup()
    {
        UIManager.PopupTools.PopupPanel.ClosePopup();
    }

    /// <summary>
    /// The flag is set before the null check, so callers see the loader as pending even when there
    /// is no panel.
    /// </summary>
    public void OpenWaitingMango(bool useBackground = true)
    {
        WaitingMangoOnScreen = true;
        if (PopupPanel == null)
            return;
        
        // Clears all popup content; this also leaves panelOpened false, so PopupOnScreen reports
        // no popup while the loader shows.
        CloseMainPanel(); 
        
        PopupPanel.waitingMango.GetComponent<RectTransform>().localScale = Vectors.One;
        CanvasGroup cg = PopupPanel.waitingMango.GetComponent<CanvasGroup>();
        // Killing the group's tweens stops a running CloseWaitingMango fade, whose completion
        // would otherwise hide the loader again.
        cg.DOKill(false);
        cg.alpha = 0f;

        SetCloseButtonsInteractable(false);

        if (useBackground)
            PopupPanel.background.gameObject.SetActive(true);

        // positionCanvas holds the popup content, so only the background and the loader stay
        // visible.
        PopupPanel.positionCanvas.gameObject.SetActive(false);
        PopupPanel.gameObject.SetActive(true);
        PopupPanel.waitingMango.gameObject.SetActive(true);
        PopupPanel.ShowTitleStars(false);

        //Tweening opacity of waitingMango canvasgroup
        cg.DOFade(1f, PopupPanel.tweenTime)
            .SetDelay(0.05f)
            .SetEase(Ease.InOutSine);
        PopupPanel.waitingMango.transform.localScale = Vectors.One;
        
        // Loops forever with Yoyo: with a tweenTime of 0.3 the loader grows from 1 to 1.25 in 0.3
        // s and shrinks back in 0.3 s, until OpenPanel or OnWaitingMangoClosed kills the transform
        // tweens.
        PopupPanel.waitingMango.transform.DOScale(Vectors.One*1.25f, PopupPanel.tweenTime)
            .SetDelay(0.05f)
            .SetEase(Ease.InOutSine)
            .SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// The buttons are enabled again at once, but the loader only goes away when the fade of twice
    /// tweenTime completes; a second call replaces the stored callback.
    /// </summary>
    public void CloseWaitingMango(UnityAction callbackAction = null)
    {
        SetCloseButtonsInteractable(true);
        WaitingMangoOnScreen = false;

        waitingMangoClosedCallback = callbackAction;
        PopupPanel.waitingMango.GetComponent<CanvasGroup>()
            .DOFade(0f, PopupPanel.tweenTime * 2)
            .SetDelay(0.05f)
            .SetEase(Ease.InOutSine)
            .OnComplete(OnWaitingMangoClosed);
    }

    /// <summary>
    /// The callback runs first; it is cleared afterwards so a later fade-out cannot run it twice.
    /// </summary>
    private void OnWaitingMangoClosed()
    {
        if (waitingMangoClosedCallback != null)
        {
            waitingMangoClosedCallback();
            waitingMangoClosedCallback = null;
        }

        PopupPanel.waitingMango.transform.DOKill(false);
        PopupPanel.waitingMango.gameObject.SetActive(false);
        CloseMainPanel();
        // Needed because CloseMainPanel usually returns early here: OpenWaitingMango already left
        // panelOpened false, so ClosePanelStatic is what hides the canvas.
        ClosePanelStatic();
    }

    public void OpenNotificationMessagePanel(MessageNotificationElement element)
    {
        CloseMainPanel();

        PopupPanel.SetMessageNotificationPanel(element);

        this.OpenPanel(true);
        
        // Set only after the panel has opened, so callers can tell a notification was shown this
        // session.
        m_shownNotification = true;
    }

    public void NullifyDownloadedNotificationImage()
    {
        // Dropping the texture reference clears the shown image; the check skips panels that have
        // no raw image.
        if (PopupPanel.messageNotificationPanel.rawImage)
            PopupPanel.messageNotificationPanel.rawImage.texture = null;
    }
    #endregion
    #region PRODUCT POPUPS

    public void OpenProductBoughtPanel()
    {
        CloseMainPanel();
        PopupPanel.SetTitleInfo("LIKE-2TITLE");
        // The OK button stores good feedback without the parents' calculator.
        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.HappyCarl,
            true,
            "IAP-SUCCESSMES",
            "CAT-OK",
            () =>
            {
                UIManager.WriteGoodFeedback(false, false);
            });
        OpenPanel(true);
    }

    public void OpenProductNotBoughtPanel()
    {
        CloseMainPanel();
        PopupPanel.SetTitleInfo("IAP-ERRORTITLE");
        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.SadCarl,
            false,
            "IAP-ERRORMES",
            "CAT-OK",
            PopupPanel.ClosePopupWithoutAction);
        // No title stars and the negative sound mark the failure; the button only closes the
        // popup.
        OpenPanel(false, enableClose: true, playPositiveSound: false);
    }
    
    public void OpenProductRecuperated()
    {
        CloseMainPanel();
        PopupPanel.SetTitleInfo("IAP-SUCCESSTITLE2");
        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.HappyCarl,
            false,
            "IAP-RESUCCESS",
            "CAT-OK",
            PopupPanel.ClosePopupWithoutAction);
        OpenPanel(true, true);
    }
    
    public void OpenProductNotRecuperated()
    {
        CloseMainPanel();
        PopupPanel.SetTitleInfo("IAP-ERRORTITLE");
        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.SadCarl,
            false,
            "IAP-ERROR",
            "CAT-OK",
            PopupPanel.ClosePopupWithoutAction);
        OpenPanel(false, enableClose: true, playPositiveSound: false);
    }
    #endregion
    #region RATE US POPUPS

    public void OpenRateUsPanel()
    {
        // The rate-us entry point asks for the calculator and passes no feedback callbacks.
        OpenLikePanel(true, null, null);
    }
    
    public void OpenLikePanel()
    {
        // This overload goes through the shared UIManager.PopupTools instance and skips the
        // calculator.
        UIManager.PopupTools.OpenLikePanel(false, null, null);
    }
    
    public void OpenLikePanel(bool useCalculator = true, UnityAction onGoodFeedbackAction = null, UnityAction onBadFeedbackAction = null)
    {
        UIManager.PopupTools.PopupPanel.gameObject.SetActive(true);
        CloseMainPanel();
        GAManager.LogForParentsClick("like");

        // Replaced on each opening, so closing returns analytics to the parents screen.
        onLikePanelClosedAction = () => GAManager.SetCurrentScreen(ScreenType.for_parents_screen);

        m_likeUseCalculator = useCalculator;
        onGoodFeedbackActionForLike = onGoodFeedbackAction;
        onBadFeedbackActionForLike = onBadFeedbackAction;

        inLikePanel = true;

        GAManager.LogStartEvent("like", true, true);
        GAManager.SetCurrentScreen(ScreenType.like_screen);

        // When the calculator is used, closing it sets the analytics screen back to the scene's
        // screen.
        if (useCalculator)
            UIManager.ParentsVerificationTools.SetOnCloseCalculatorAction(GAManager.SetCurrentScreenSameAsSceneScreen);
        
        PopupPanel.SetTitleInfo("LIKE-1");
        PopupPanel.titleInfo.animationsParent.gameObject.SetActive(true);
        PopupPanel.titleInfo.birdAnimation.gameObject.SetActive(true);
        // The bird animation starts half a second after the popup opens.
        PopupPanel.titleInfo.birdAnimation.PlayAfterTime(.5f);

        PopupPanel.SetRateUsPanel(OnGoodFeedbackClicked, OnBadFeedbackClicked);
        
        OpenPanel(false);
    }

    private void OnGoodFeedbackClicked()
    {
        GAManager.LogLikeEvent("click_goodfeedback");

        // Closes the popup and hands the feedback to UIManager, with or without the calculator
        // chosen when the panel opened.
        WriteGoodFeedbackInStore(m_likeUseCalculator);

        // The good-feedback button's scale is set back to 1 before the caller's callback runs.
        PopupPanel.rateUsPanel.goodFeedbackButton.GetComponent<RectTransform>().localScale = Vectors.One;
        onGoodFeedbackActionForLike?.Invoke();
        onGoodFeedbackActionForLike = null;

        OnRateUsPanelClosed();
    }

    private void OnBadFeedbackClicked()
    {
        GAManager.LogLikeEvent("click_badfeedback");

        WriteBadFeedback(m_likeUseCalculator);

        onBadFeedbackActionForLike?.Invoke();
        onBadFeedbackActionForLike = null;

        OnRateUsPanelClosed();
    }

    /// <summary>
    /// Public so the panel's own close path can call it; the inLikePanel guard makes repeated calls
    /// do nothing.
    /// </summary>
    public void OnRateUsPanelClosed()
    {
        if (!inLikePanel) return;

        GAManager.LogReturnEvent("like", true, true);
        inLikePanel = false;
        UIManager.PopupTools.onLikePanelClosedAction?.Invoke();
        UIManager.PopupTools.onLikePanelClosedAction = null;
    }

    #endregion

    #region WITTY QUOTES/MANDATORY UPADATE POPUP
        
    	public void OpenUpdateMandatoryPanel()
    	{
    		CloseMainPanel();
    		PopupPanel.SetTitleInfo("UPDATE-TITLE-MANDATORY");
                   PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.Lapin,
                    true,
    			"UPDATE-TEXT-MANDATORY",
    			"UPDATE-GETNOW",
        			() => {UIManager.WriteGoodFeedback(true, false); });
    		// The popup cannot be closed; the only button opens the store through the calculator.
    		OpenPanel(true,false,false);
    	}
        
    	public void OpenUpdatOptionalPanel()
    	{
    		CloseMainPanel();
    		PopupPanel.SetTitleInfo("UPDATE-TITLE-HAPPY");
                   PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.Lapin,
                       true,
                       "UPDATE-TEXT-OPTIONAL-B",
                       "UPDATE-GETNOW",
                       () => { UIManager.WriteGoodFeedback(true, false); });
    		// Same content as the mandatory popup, but the close buttons are enabled after one
    		// second.
    		OpenPanel(true, true, false);
    	}
    
    #endregion
		
    #region NOTIFICATIONS
    
	public void OpenGetNotificationsPanel()
	{
		CloseMainPanel();
		PopupPanel.SetTitleInfo("SURPRISE-TITLE");
		PopupPanel.titleInfo.animationsParent.gameObject.SetActive(true);
		PopupPanel.titleInfo.taupeAnimation.gameObject.SetActive(true);
		// The animation starts one second after the popup opens.
		PopupPanel.titleInfo.taupeAnimation.PlayAfterTime(1f);
		PopupPanel.SetYesNoPanel("TEMP - Text goes here",
			"CAT-YES",
			"CAT-NO",
			UIManager.AskForNotifications,
			PopupPanel.ClosePopupWithoutAction);
		OpenPanel(false);
	}
    #endregion
	

    public bool PopupOnScreen()
    {
        // True after Init or OpenPanel, false after CloseMainPanel, including while the loader
        // shows.
        return panelOpened;
    }
    #region POPUPS

    public void OpenNoInternetPanel(UnityAction onPanelClose = null)
    {
        // Repeated network failures do not stack or restart an open no-internet popup.
        if (m_currentPanel == PanelType.NoInternet)
            return;
        
        CloseMainPanel();
        PopupPanel.SetTitleInfo("LIKE-3TITLE");
        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.NoWifi,
            false,
            "IAP-INTERNET",
            "CAT-OK",
            PopupPanel.ClosePopupWithoutAction);
        // Delegate addition keeps the caller's action first and appends the reset; with a null
        // onPanelClose the result is just the reset.
        PopupPanel.OnPanelCloseAction = onPanelClose + (() =>
        {
            m_currentPanel = PanelType.None;
        });

        // Set after CloseMainPanel, which resets it to None.
        m_currentPanel = PanelType.NoInternet;
        OpenPanel(false, playPositiveSound: false);
    }

    public bool IsNoInternetPanelOpen()
    {
        return m_currentPanel == PanelType.NoInternet;
    }

    public void OpenErrorPanel(string logMessage = "", UnityEngine.Object context = null, UnityAction onPanelClose = null)
    {
        CloseMainPanel();
        PopupPanel.SetTitleInfo("IAP-ERRORTITLE");
        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.SadCarl,
            false,
            "CAT-Wrong",
            "CAT-OK",
            PopupPanel.ClosePopupWithoutAction);

        // Overwrites any earlier close action, with null when the caller gives none.
        PopupPanel.OnPanelCloseAction = onPanelClose;

        OpenPanel(false, playPositiveSound: false);

        // The message is logged only when it is non-empty, after the panel is already open.
        if (!String.IsNullOrEmpty(logMessage))
            Debug.Log(logMessage, context);
    }
    #endregion
    #region GET NEW VERSION POPUP
    public void OpenGetNewVersionPanel()
    {
        CloseMainPanel();
        PopupPanel.SetTitleInfo("UPDATE-TITLE-MANDATORY");
        PopupPanel.SetImagePlusTextPanel(PopupPanel.ImagePlusTextPanel.PanelAnimation.Lapin,
            true,
            "UPDATE-PLEASE",
            "CAT-DOWNLOAD",
            OnGetNewVersionButtonClicked);
        // No top stars, no close buttons and the negative sound: the download button is the only
        // way out.
        OpenPanel(false, false, false);
    }

    private void OnGetNewVersionButtonClicked()
    {
        CloseMainPanel();
        // Closing the calculator reopens this popup two seconds later, so it comes back after the
        // store visit; the coroutine runs on UIManager.Instance.
        UIManager.ParentsVerificationTools.SetOnCloseCalculatorAction(() =>
        {
            UIManager.Instance.StartCoroutine(UIManager.PopupTools.OpenGetNewVersionCR());
        });

        WriteGoodFeedbackInStore(useCalculator: true);
    }

    private IEnumerator OpenGetNewVersionCR()
    {
        yield return new WaitForSeconds(2f);
        OpenGetNewVersionPanel();
    }

    #endregion
    #region CLOSE PANEL

    /// <summary>
    /// Flags are reset before the null check, so state clears even when no panel exists; force
    /// skips the guard for a second close.
    /// </summary>
    public void CloseMainPanel(bool force = false)
    {
        if (!force && !panelOpened)
            return;
        panelOpened = false;
        inLikePanel = false;
        m_currentPanel = PanelType.None;
        //no stars activation at this point, nor background or similar params
        if (PopupPanel == null || UIManager.Instance.PopupPanel == null)
            return;

        PopupPanel.panelOpen = false;
        CloseAllMenus();
        SetCloseButtonsInteractable(true);

        // Zooming panels are set to scale zero.
        for (int i = 0; i < PopupPanel.zoomingPanels.Length; i++)
        {
            PopupPanel.zoomingPanels[i].localScale = Vectors.Zero;
        }

        PopupPanel.parentCanvas.gameObject.SetActive(false);
        PopupPanel.positionCanvas.anchoredPosition = Vectors.Zero;
    }

    /// <summary>
    /// Static, so it works through UIManager.Instance without a tools instance; it leaves
    /// panelOpened and inLikePanel unchanged. It makes cancel buttons clickable but does not
    /// reactivate hidden ones.
    /// </summary>
    public static void ClosePanelStatic(UnityAction callbackAction = null)
    {
        UIManager.Instance.PopupPanel.panelOpen = false;
        CloseAllMenus();

        for (int i = 0; i < UIManager.Instance.PopupPanel.cancelButtons.Length; i++)
        {
            UIManager.Instance.PopupPanel.cancelButtons[i].interactable = true;
        }

        UIManager.Instance.PopupPanel.parentCanvas.gameObject.SetActive(false);

        callbackAction?.Invoke();
    }

    /// <summary>
    /// Hides the title animations and the four content panels and recentres the content; every
    /// opening then activates only the panel it needs.
    /// </summary>
    public static void CloseAllMenus()
    {
        UIManager.Instance.PopupPanel.titleInfo.animationsParent.gameObject.SetActive(false);
        UIManager.Instance.PopupPanel.imagePlusTextPanel.panel.SetActive(false);
        UIManager.Instance.PopupPanel.yesNoPanel.panel.SetActive(false);
        UIManager.Instance.PopupPanel.rateUsPanel.panel.SetActive(false);
        UIManager.Instance.PopupPanel.messageNotificationPanel.panel.SetActive(false);

        UIManager.Instance.PopupPanel.positionCanvas.anchoredPosition = new Vector3(0, 0, 0);
    }



    #endregion

    #region COROUTINES

    /// <summary>
    /// Buttons are shown at once but stay unclickable: with a popup opened at 0 s they respond from
    /// 1 s.
    /// </summary>
    private IEnumerator EnableClosingAfter1Second()
    {
        for (int i = 0; i < PopupPanel.cancelButtons.Length; i++)
        {
            PopupPanel.cancelButtons[i].gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(1);
        EnableClosePanel();
    }

    #endregion

    #region Helpers

    private void LikePanelOnLaterButtonClick()
    {
        PopupPanel.ClosePopupWithoutAction();
        GAManager.LogLikeEvent("click_later");
    }

    private void WriteGoodFeedbackInStore(bool useCalculator)
    {
        // The popup closes before UIManager handles the feedback.
        CloseMainPanel();
        UIManager.WriteGoodFeedback(useCalculator, false);
    }

    private void WriteBadFeedback(bool useCalculator)
    {
        Debug.Log("bad feedback");
        CloseMainPanel();
        UIManager.WriteBadFeedback(useCalculator, false);
    }

    private Sprite GetSpriteFromPopupAtlas(int index)
    {
        return sprites[index];
    }

    private void EnableClosePanel()
    {
        SetCloseButtonsInteractable(true);
    }

    /// <summary>
    /// Passing false also deactivates the buttons, while true only makes them clickable, so callers
    /// that need them visible must activate them as well.
    /// </summary>
    private void SetCloseButtonsInteractable(bool interactable)
    {
        for (int i = 0; i < PopupPanel.cancelButtons.Length; i++)
        {
            PopupPanel.cancelButtons[i].interactable = interactable;
            if (!interactable)
            {
                PopupPanel.cancelButtons[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
