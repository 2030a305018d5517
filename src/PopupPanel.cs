/*
 * Runs one reusable popup: a title strip plus several sub-panels (image with text, yes/no,
 * rate-us, paged message notification). Each Set method fills texts from localization keys,
 * rebinds button listeners and activates its panel. Every close goes through ClosePopup, which
 * runs the stored OnPanelCloseAction once, hands its own callback to
 * PopupPanelTools.ClosePanelStatic and re-enables scene colliders after tweenTime. Message
 * notifications read the pages of MessageNotificationsManager.Instance.OpenedMessage and build one
 * top tab per page from a prefab button. SelectPage then swaps the page image and binds the check
 * button to a link, store panel, scene load or planet action, while ShowTitleStars plays a DOTween
 * sequence on the decorative stars.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using ELLEDEX;
using static ELLEDEX.Constants;
using System.Linq;
using JALRITO.Managers;
using JALRITO;
using UnityEngine.Events;

public class PopupPanel : MonoBehaviour
{
    [Header("References")]
    public RectTransform parentCanvas;
    public RectTransform positionCanvas;
    public CanvasGroup canvasGroup;
    public Button[] cancelButtons;
    public GameObject backCoolStuff;
    public GameObject frontCoolStuff;
    public Image waitingMango;
    public RawImage background;

    public RectTransform[] zoomingPanels;
    public UISetHeightDependingOnActivePanels backgroundSizer;
    public bool panelOpen = false;
    public PopupPanelTools popupPanelTools;

    [Header("Panels")]
    public Image baseWhiteBackgroundImage;
    public TitleInfo titleInfo;
    public ImagePlusTextPanel imagePlusTextPanel;
    public YesNoPanel yesNoPanel;
    public RateUsPanel rateUsPanel;
    public MessageNotificationPanel messageNotificationPanel;

    /// <summary>
    /// Runs at the start of the next ClosePopup and is then set to null, so an action assigned here
    /// fires on one close only.
    /// </summary>
    public UnityAction OnPanelCloseAction;

    #region Private Variables
    private float m_movingImagesTimer;
    /// <summary>
    /// World positions of the frontCoolStuff children, captured the first time stars are shown;
    /// each later run puts the stars back here before jumping so they don't drift.
    /// </summary>
    private Vector3[] m_starsStartPos;
    /// <summary>
    /// Holds either an outside URL (link pages) or a scene name (load-scene pages), set by
    /// SelectPage and read when the check button is clicked.
    /// </summary>
    private string m_popupLink;
    /// <summary>
    /// Planet bundle used by CheckPlanet, and by LoadScene as its fallback when preloading fails.
    /// </summary>
    private string m_appBundleName;
    /// <summary>
    /// Rebuilt by each SetMessageNotificationPanel call: the prefab button first, then its clones
    /// in page order, so list index matches page index.
    /// </summary>
    private List<Button> m_notifTopButtons = new List<Button>();
    private bool m_movingImagesPopup = false;
    /// <summary>
    /// Kept so a new ShowTitleStars call can kill an unfinished run before starting another on the
    /// same transforms.
    /// </summary>
    private Sequence m_starsSequence;
    /// <summary>
    /// Last selected tab; a non-forced SelectPage on this same button returns early.
    /// </summary>
    private Button m_notifSelectedButton;
    #endregion

    [Header("Tools")]
    public float tweenTime = 0.8f;
    public float timeToGoToNextImage = 2.5f;

    [Serializable]
    public class TitleInfo
    {
        public Text text;
        public RectTransform topOrange;
        public RectTransform bottomWhite;

        public RectTransform animationsParent;
        public PopupBaseAnimation birdAnimation;
        public PopupBaseAnimation taupeAnimation;
    }

    [Serializable]
    public class ImagePlusTextPanel
    {
        public GameObject panel;
        public RectTransform animationsParent;
        public Image carlHappyImage;
        public PopupBaseAnimation lapinAnimation;
        public PopupBaseAnimation carlSadAnimation;
        public PopupBaseAnimation wifiAnimation;
        public Text text;
        public Button longButton;
        public Button shortButton;
        public PanelAnimation panelAnimation;

        /// <summary>
        /// SetImagePlusTextPanel shows one of these: HappyCarl is a static image, while the other
        /// three are animations played when activated.
        /// </summary>
        public enum PanelAnimation
        {
            HappyCarl,
            Lapin,
            SadCarl,
            NoWifi
        }
    }

    [Serializable]
    public class RateUsPanel
    {
        public GameObject panel;
        public Button goodFeedbackButton;
        public Text goodFeedbackTitle;
        public Text goodFeedbackBody;
        public Button badFeedbackButton;
        public Text badFeedbackTitle;
        public Text badFeedbackBody;
        public Button laterButton;
    }

    [Serializable]
    public class YesNoPanel
    {
        public GameObject panel;
        public Text text;
        public Button acceptButton;
        public Button cancelButton;
    }

    [Serializable]
    public class MessageNotificationPanel
    {
        public GameObject panel;
        public GameObject imagePanel;
        public RawImage rawImage;

        //buttons
        public GameObject extraOrangeTopPanel;
        public GameObject extraPaddingForButtonsBackground;
        public Transform topButtonsParent;
        public Button topButtonPrefab;
        public RectTransform pageButtonsParent;

        public Button closeButton;
        public Text closeButtonText;
        public Button checkButton;
        public Text checkButtonText;
    }

    private void Start()
    {
        // Each cancel button gets the parameterless ClosePopup, so it passes no callback to
        // ClosePanelStatic; the stored OnPanelCloseAction still runs.
        for (int i = 0; i < cancelButtons.Length; i++)
        {
            cancelButtons[i].onClick.AddListener(ClosePopup);
        }
    }

    private void Update()
    {
    }
    #region EnableAndDisable
    /// <summary>
    /// The two callbacks are handled differently: the OnPanelCloseAction field is invoked right
    /// here, while the parameter is handed to ClosePanelStatic rather than called directly.
    /// </summary>
    public void ClosePopup(UnityAction onPanelCloseAction)
    {
        m_movingImagesPopup = false;
        // Scheduled before the callbacks, so a popup they open cancels it in OpenPanel.
        Invoke("AllowSceneColliders", tweenTime);

        // If the rate-us panel was showing, its tools are told it closed before any close callback
        // runs.
        if (ELLEDEX.UIManager.PopupTools.inLikePanel)
            ELLEDEX.UIManager.PopupTools.OnRateUsPanelClosed();

        if (OnPanelCloseAction != null)
            OnPanelCloseAction.Invoke();

        PopupPanelTools.ClosePanelStatic(onPanelCloseAction);
        // Cleared only after ClosePanelStatic returns, so an action assigned during the calls
        // above is dropped too.
        OnPanelCloseAction = null;

        // The close sound plays only when a settings instance exists.
        if (SoundManager.Settings)
            SoundManager.Settings.PlayCloseMenuButtonSound();

        // Downloaded message data is updated and cleaned after each close, only when the manager
        // exists and holds downloaded content.
        if (MessageNotificationsManager.Instance != null && MessageNotificationsManager.WithDownloadedContent)
        {
            MessageNotificationsManager.Instance.UpdateAndCleanMessageNotificationsData();
        }
    }

    public void ClosePopup()
    {
        // Identical to ClosePopupWithoutAction; both pass a null callback.
        ClosePopup(null);
    }

    public void ClosePopupWithoutAction()
    {
        // Used as the rate-us later button's listener.
        ClosePopup(null);
    }

    /// <summary>
    /// Lets touches reach the scene again once a closed popup is gone.
    /// </summary>
    public void AllowSceneColliders()
    {
        // Reached through Invoke with the method name as a string in ClosePopup, so renaming this
        // method silently breaks the delayed call.
        ELLEDEX.UIManager.Instance.allowSceneColliders = true;
    }
    #endregion
    #region Panels
    #region TitlePanel
    /// <summary>
    /// Set popup title and show/hide orange/white panels
    /// </summary>
    /// <param name="textID"></param>
    public void SetTitleInfo(string textID)
    {
        // Restores the plain-title layout that SetMessageNotificationPanel changes: title text and
        // orange top back on, notification tabs, padding and image off, and the base white
        // background enabled again.
        titleInfo.text.text = LocalizedText(textID);
        titleInfo.bottomWhite.gameObject.SetActive(true);
        titleInfo.topOrange.gameObject.SetActive(true);
        titleInfo.animationsParent.gameObject.SetActive(false);
        titleInfo.birdAnimation.gameObject.SetActive(false);
        titleInfo.taupeAnimation.gameObject.SetActive(false);
        titleInfo.text.gameObject.SetActive(true);
        messageNotificationPanel.extraPaddingForButtonsBackground.gameObject.SetActive(false);
        messageNotificationPanel.extraOrangeTopPanel.gameObject.SetActive(false);
        messageNotificationPanel.topButtonsParent.gameObject.SetActive(false);
        messageNotificationPanel.rawImage.gameObject.SetActive(false);
        baseWhiteBackgroundImage.enabled = true;
        parentCanvas.gameObject.SetActive(true);
    }
    #endregion

    #region ImagePlusTextPanel
    /// <summary>
    /// Set imagePlusTextPanel
    /// </summary>
    /// <param name="animation"></param>
    /// <param name="useLongButton"></param>
    /// <param name="bodyTextID"></param>
    /// <param name="buttonTextID"></param>
    /// <param name="onButtonClicked"></param>
    public void SetImagePlusTextPanel(ImagePlusTextPanel.PanelAnimation animation, bool useLongButton, string bodyTextID, string buttonTextID, UnityAction onButtonClicked)
    {
        // Every child of animationsParent is hidden first, so only the animation chosen below
        // stays visible.
        for (int i = 0; i < imagePlusTextPanel.animationsParent.childCount; i++)
        {
            imagePlusTextPanel.animationsParent.GetChild(i).gameObject.SetActive(false);
        }

        switch (animation)
        {
            case ImagePlusTextPanel.PanelAnimation.HappyCarl:
                imagePlusTextPanel.carlHappyImage.gameObject.SetActive(true);
                break;
            case ImagePlusTextPanel.PanelAnimation.Lapin:
                imagePlusTextPanel.lapinAnimation.gameObject.SetActive(true);
                imagePlusTextPanel.lapinAnimation.PlayAfterTime(0.25f);
                break;
            case ImagePlusTextPanel.PanelAnimation.NoWifi:
                imagePlusTextPanel.wifiAnimation.gameObject.SetActive(true);
                imagePlusTextPanel.wifiAnimation.Play();
                break;
            case ImagePlusTextPanel.PanelAnimation.SadCarl:
                imagePlusTextPanel.carlSadAnimation.gameObject.SetActive(true);
                imagePlusTextPanel.carlSadAnimation.PlayAfterTime(0.5f);
                break;
        }

        imagePlusTextPanel.text.text = LocalizedText(bodyTextID);
        imagePlusTextPanel.panel.SetActive(true);

        if (useLongButton)
        {
            // Only the visible button keeps a listener; both lists are cleared so a callback from
            // an earlier use of the panel can't remain.
            imagePlusTextPanel.longButton.onClick.RemoveAllListeners();
            imagePlusTextPanel.longButton.onClick.AddListener(onButtonClicked);
            imagePlusTextPanel.shortButton.onClick.RemoveAllListeners();
            // The true argument includes inactive children, so the label is found even while the
            // button is still hidden before the SetActive calls below.
            imagePlusTextPanel.longButton.GetComponentInChildren<Text>(true).text = LocalizedText(buttonTextID);
        }
        else
        {
            imagePlusTextPanel.shortButton.onClick.RemoveAllListeners();
            imagePlusTextPanel.shortButton.onClick.AddListener(onButtonClicked);
            imagePlusTextPanel.longButton.onClick.RemoveAllListeners();
            imagePlusTextPanel.shortButton.GetComponentInChildren<Text>(true).text = LocalizedText(buttonTextID);
        }

        imagePlusTextPanel.longButton.gameObject.SetActive(useLongButton);
        imagePlusTextPanel.shortButton.gameObject.SetActive(!useLongButton);
    }
    #endregion

    #region RateUsPanel
    /// <summary>
    /// Set rateUsPanel
    /// </summary>
    /// <param name="onGoodFeedbackClicked"></param>
    /// <param name="onBadFeedbackClicked"></param>
    public void SetRateUsPanel(UnityAction onGoodFeedbackClicked, UnityAction onBadFeedbackClicked)
    {
        // Titles and bodies come from fixed localization keys; only the two feedback callbacks
        // vary per call.
        rateUsPanel.goodFeedbackTitle.text = Polyglot.Localization.Get("LIKE-2TITLE");
        rateUsPanel.goodFeedbackBody.text = Polyglot.Localization.Get("LIKE-2");
        rateUsPanel.goodFeedbackButton.onClick.RemoveAllListeners();
        rateUsPanel.goodFeedbackButton.onClick.AddListener(onGoodFeedbackClicked);

        rateUsPanel.badFeedbackTitle.text = Polyglot.Localization.Get("LIKE-3TITLE");
        rateUsPanel.badFeedbackBody.text = Polyglot.Localization.Get("LIKE-3");
        rateUsPanel.badFeedbackButton.onClick.RemoveAllListeners();
        rateUsPanel.badFeedbackButton.onClick.AddListener(onBadFeedbackClicked);

        rateUsPanel.laterButton.onClick.RemoveAllListeners();
        // The later button closes without passing a callback to ClosePanelStatic.
        rateUsPanel.laterButton.onClick.AddListener(ClosePopupWithoutAction);

        rateUsPanel.panel.SetActive(true);
    }
    #endregion

    #region YesNoPanel
    /// <summary>
    /// Set yesNoPanel
    /// </summary>
    /// <param name="textID"></param>
    /// <param name="acceptTextID"></param>
    /// <param name="cancelTextID"></param>
    /// <param name="acceptAction"></param>
    /// <param name="cancelAction"></param>
    public void SetYesNoPanel(string textID, string acceptTextID, string cancelTextID, UnityAction acceptAction, UnityAction cancelAction = null)
    {
        yesNoPanel.text.text = LocalizedText(textID);
        yesNoPanel.acceptButton.GetComponentInChildren<Text>().text = LocalizedText(acceptTextID);
        yesNoPanel.cancelButton.GetComponentInChildren<Text>().text = LocalizedText(cancelTextID);

        // Listeners are cleared first, so a null action leaves that button with no listener added
        // by this call.
        yesNoPanel.acceptButton.onClick.RemoveAllListeners();
        yesNoPanel.cancelButton.onClick.RemoveAllListeners();

        if (cancelAction != null)
            yesNoPanel.cancelButton.onClick.AddListener(cancelAction);

        if (acceptAction != null)
            yesNoPanel.acceptButton.onClick.AddListener(acceptAction);

        yesNoPanel.panel.SetActive(true);
    }
    #endregion

    #region MessageNotificationPanel

    /// <summary>
    /// Set messageNotificationPanel
    /// </summary>
    /// <param name="messageNotification"></param>
    public void SetMessageNotificationPanel(MessageNotificationElement messageNotification)
    {
        // Pages come from the manager's OpenedMessage, so that message must be set before this
        // call.
        MessageNotificationElement.Page[] pages = ELLEDEX.MessageNotificationsManager.Instance.OpenedMessage.pages;
        // Cleared before the page check, so even on the early return SelectPage finds no tabs from
        // an earlier message.
        m_notifTopButtons.Clear();

        // A null or empty page list logs an error and leaves the notification panel hidden.
        if (pages == null || pages.Length <= 0)
        {
            Debug.LogError("Pages for message not found");
            return;
        }

        // Switches the header to notification mode: title text and orange top off, padding and
        // page buttons on, base white background off.
        titleInfo.text.gameObject.SetActive(false);
        messageNotificationPanel.panel.gameObject.SetActive(true);
        titleInfo.topOrange.gameObject.SetActive(false);
        messageNotificationPanel.extraPaddingForButtonsBackground.gameObject.SetActive(true);
        messageNotificationPanel.pageButtonsParent.gameObject.SetActive(true);
        titleInfo.bottomWhite.gameObject.SetActive(true);
        messageNotificationPanel.closeButton.gameObject.SetActive(true);
        baseWhiteBackgroundImage.enabled = false;

        // A single non-null page needs no tabs; any other case builds one tab per page.
        if (pages.Length == 1 && pages[0] != null)
        {
            messageNotificationPanel.topButtonsParent.gameObject.SetActive(false);
            messageNotificationPanel.extraOrangeTopPanel.gameObject.SetActive(false);
        }
        else
        {
            messageNotificationPanel.topButtonsParent.gameObject.SetActive(true);
            messageNotificationPanel.extraOrangeTopPanel.gameObject.SetActive(true);

            //delete old buttons we copied
            if (messageNotificationPanel.topButtonsParent.childCount >= 2)
            {
                for (int i = messageNotificationPanel.topButtonsParent.childCount - 1; i >= 1; i--)
                {
                    Destroy(messageNotificationPanel.topButtonsParent.GetChild(i).gameObject);
                }
            }

            // The prefab itself serves as tab 0; its old listeners are removed and it goes first
            // in the list.
            messageNotificationPanel.topButtonPrefab.onClick.RemoveAllListeners();
            m_notifTopButtons.Add(messageNotificationPanel.topButtonPrefab);

            //copy the rest
            for (int i = 1; i < pages.Length; i++)
            {
                // A fresh local per iteration, so each lambda keeps its own page: with three
                // pages, button_1 and button_2 select pages 1 and 2.
                int index = i;
                Button lastButton = Instantiate(messageNotificationPanel.topButtonPrefab, messageNotificationPanel.topButtonPrefab.transform.parent);
                lastButton.transform.SetAsLastSibling();
                m_notifTopButtons.Add(lastButton);
                lastButton.onClick.AddListener(() => { SelectPage(lastButton, index, false); });

                // With an empty key the clone keeps the label copied from the prefab.
                if (!string.IsNullOrEmpty(pages[i].topButtonLocKey))
                {
                    Text buttonText = lastButton.GetComponentInChildren<Text>(true);
                    if (buttonText)
                        buttonText.text = Polyglot.Localization.Get(pages[i].topButtonLocKey);
                }

                // The checked mark is the first child's Image, falling back to the first Image
                // anywhere under the button; clones start unchecked.
                Image lastButtonCheckedImage = lastButton.transform.GetChild(0).GetComponent<Image>();

                if (lastButtonCheckedImage == null)
                    lastButtonCheckedImage = lastButton.GetComponentInChildren<Image>(true);

                if (lastButtonCheckedImage)
                    lastButtonCheckedImage.gameObject.SetActive(false);

                lastButton.gameObject.SetActive(true);
                // SelectPage matches the selected tab by this name, so names must stay unique per
                // message.
                lastButton.gameObject.name = "button_" + i;
            }

            //Set first button
            messageNotificationPanel.topButtonPrefab.onClick.AddListener(() => { SelectPage(messageNotificationPanel.topButtonPrefab, 0, false); });

            if (!string.IsNullOrEmpty(pages[0].topButtonLocKey))
            {
                Text buttonText = messageNotificationPanel.topButtonPrefab.GetComponentInChildren<Text>(true);
                if (buttonText)
                    buttonText.text = Polyglot.Localization.Get(pages[0].topButtonLocKey);
            }

            messageNotificationPanel.topButtonPrefab.gameObject.name = "button_0";
            messageNotificationPanel.topButtonPrefab.gameObject.SetActive(true);
        }

        //Images
        SelectPage(messageNotificationPanel.topButtonPrefab, 0, true);
    }

    /// <summary>
    /// Transition for changing image
    /// </summary>
    /// <param name="button"></param>
    /// <param name="pageIndex"></param>
    /// <param name="force"></param>
    public void SelectPage(Button button, int pageIndex, bool force)
    {
        // A click on the current tab or a null button does nothing unless forced.
        if (!force)
        {
            if (button == null || (m_notifSelectedButton != null && m_notifSelectedButton == button))
                return;
        }

        m_notifSelectedButton = button;
        //Change titles (selected underline)
        if (m_notifTopButtons != null)
        {
            for (int count = m_notifTopButtons.Count, i = 0; i < count; i++)
            {
                // Tabs are compared by name, so only the tab named like the given button shows its
                // checked mark.
                Image checkedMark = m_notifTopButtons[i].transform.GetChild(0).GetComponent<Image>();

                if (checkedMark == null)
                    checkedMark = m_notifTopButtons[i].GetComponentInChildren<Image>(true);

                if (checkedMark)
                    checkedMark.gameObject.SetActive(m_notifTopButtons[i].name == button.name);
            }
        }

        //Change page
        MessageNotificationElement.Page selectedPage = ELLEDEX.MessageNotificationsManager.Instance.OpenedMessage.pages[pageIndex];
        // The manager is told which page is open.
        MessageNotificationsManager.Instance.OpenedPage = selectedPage;
        // Cleared on every page switch so only the current page's action is bound to the check
        // button.
        messageNotificationPanel.checkButton.onClick.RemoveAllListeners();
        messageNotificationPanel.rawImage.texture = selectedPage.imageTexture;

        // With an empty key the close label keeps the text from the previously shown page.
        if (!string.IsNullOrEmpty(selectedPage.closeButtonLocKey))
        {
            messageNotificationPanel.closeButtonText.text = Polyglot.Localization.Get(selectedPage.closeButtonLocKey);
        }

        // CloseButton pages show only the close button.
        if (selectedPage.pageType == MessageNotificationElement.Page.PageType.CloseButton)
        {
            messageNotificationPanel.checkButton.gameObject.SetActive(false);
        }
        else
        {
            messageNotificationPanel.checkButton.gameObject.SetActive(true);

            if (!string.IsNullOrEmpty(selectedPage.checkButtonLocKey))
            {
                messageNotificationPanel.checkButtonText.text = Polyglot.Localization.Get(selectedPage.checkButtonLocKey);
            }

            // Any page type not listed here shows the check button with no listener bound by this
            // method.
            switch (selectedPage.pageType)
            {
                case MessageNotificationElement.Page.PageType.CheckLinkButtonAndCloseButton:
                    // Shared with LoadScene; whichever page was selected last decides what a click
                    // uses.
                    m_popupLink = selectedPage.outsideLink;
                    messageNotificationPanel.checkButton.onClick.AddListener(CheckLink);
                    break;
                case MessageNotificationElement.Page.PageType.OpenIAPPanelAndCloseButton:
                    messageNotificationPanel.checkButton.onClick.AddListener(OpenIAPPanel);
                    break;
                case MessageNotificationElement.Page.PageType.LoadSceneButtonAndCloseButton:
                    // The scene name goes in m_popupLink and the bundle is kept for LoadScene's
                    // fallback to CheckPlanet.
                    m_popupLink = selectedPage.sceneToLoadName;
                    m_appBundleName = selectedPage.appBundlePlanetToGoToInJALRITO;
                    messageNotificationPanel.checkButton.onClick.AddListener(LoadScene);
                    break;
                case MessageNotificationElement.Page.PageType.CheckPlanetButtonAndCloseButtonJALRITO:
                    // Planet pages only work inside JALRITO; elsewhere the check button is hidden
                    // instead of doing nothing.
                    if (Constants.CarCityWorld.IsJALRITO)
                    {
                        m_appBundleName = selectedPage.appBundlePlanetToGoToInJALRITO;
                        messageNotificationPanel.checkButton.onClick.AddListener(CheckPlanet);
                    }
                    else
                    {
                        messageNotificationPanel.checkButton.gameObject.SetActive(false);
                    }
                    break;
            }
        }
    }

    private void OpenIAPPanel()
    {
        // Opens the full-version panel sliding in from the bottom, then closes this popup.
        UIManager.GetFullVersionTools.Open(false, UIManager.CanvasTween.fromBottom);
        ClosePopup();
    }

    private void CheckLink()
    {
        // A link first goes through the parents' verification calculator; the URL is opened and
        // the popup closed only inside its first callback, while an empty link just closes.
        if (!string.IsNullOrEmpty(m_popupLink))
        {
            UIManager.ParentsVerificationTools.OpenCalculator(() =>
            {
                UIManager.OpenURL(m_popupLink, false);
                ClosePopup();
            }, null);
        }
        else
        {
            ClosePopup();
        }
    }
    private void CheckPlanet()
    {
        if (!string.IsNullOrEmpty(m_appBundleName))
        {
            // Navigation is handed to ClosePanelStatic as the close callback instead of running
            // here; the lambda reads m_appBundleName when it runs, not now.
            GameSelectionUICanvasJALRITO planetSelector = GameSelectionUICanvasJALRITO.Instance;
            if (planetSelector != null)
            {
                ClosePopup(() => planetSelector.GoToPlanetCell(m_appBundleName));
                return;
            }
        }

        // With no bundle name or no selector instance, the popup just closes.
        ClosePopup();
    }

    private void LoadScene()
    {
        // Inside JALRITO the planet whose SceneToLoadAddress equals m_popupLink is preloaded; if
        // preloading fails and a bundle name is set, CheckPlanet navigates to that planet instead.
        if (!string.IsNullOrEmpty(m_popupLink))
        {
            if (Constants.CarCityWorld.IsJALRITO)
            {
                GameLoaderJALRITO gameLoader = Singleton<GameLoaderJALRITO>.Instance;
                GameSelectionUICanvasJALRITO gameSelectionScene = Singleton<GameSelectionUICanvasJALRITO>.Instance;

                if (gameLoader && gameSelectionScene)
                {
                    for (int i = 0, count = gameSelectionScene.GetPlanetsDataCount(); i < count; i++)
                    {
                        GameSelectionCellDto planet = gameSelectionScene.GetPlanetDataAtIndex(i);
                        if (planet != null && planet.SceneToLoadAddress == m_popupLink)
                        {
                            bool success = gameLoader.PreloadGameAndOpenSceneIfAvailable(planet, planet.IsLocalGame, false);
                            if (!success && !string.IsNullOrEmpty(m_appBundleName))
                            {
                                CheckPlanet();
                                // CheckPlanet closes the popup itself, so returning here avoids a
                                // second ClosePopup.
                                return;
                            }
                            // Only the first matching planet is tried.
                            break;
                        }
                    }
                }
            }
            else
            {
                // Outside JALRITO the scene name is loaded directly through the scene manager.
                ScenesManager.Instance.FadeAndLoadScene(m_popupLink, false, false, true, true);
            }
        }

        ClosePopup();
    }

    private void OnImagesPageChanged(int currentPage)
    {
        RawImage currentRawImage = null;

        // Resets the image timer, then fades the RawImage under each tab: with three tabs and
        // currentPage 1, tab 1 fades to 1 and tabs 0 and 2 fade to 0 over 0.2 s.
        m_movingImagesTimer = 0;

        for (int i = 0; i < messageNotificationPanel.topButtonsParent.childCount; i++)
        {
            currentRawImage = messageNotificationPanel.topButtonsParent.GetChild(i).GetChild(0).GetComponent<RawImage>();
            if (i == currentPage)
            {
                currentRawImage.DOFade(1, 0.2f).SetEase(Ease.InOutSine);
            }
            else
            {
                currentRawImage.DOFade(0, 0.2f).SetEase(Ease.InOutSine);
            }
        }
    }
    #endregion
    #endregion

    #region ElementsEffects
    public void ShowTitleStars(bool show)
    {
        // Hiding returns right after deactivating both decorations; only showing builds a new
        // sequence.
        backCoolStuff.SetActive(show);
        frontCoolStuff.SetActive(show);

        if (!show)
            return;

        if (m_starsSequence != null && !m_starsSequence.IsComplete())
        {
            // An unfinished run is killed so two sequences don't drive the same transforms at
            // once.
            m_starsSequence.Kill();
        }

        // Star start offset: the first star starts at 0.25 s and each next one 0.2 s later (0.25,
        // 0.45, 0.65, ...).
        float timer = 0.25f;
        // The back decoration starts at 0.1 scale and pops: after a 0.2 s delay it grows to 1.15,
        // dips to 0.85, rises to 1.15 and settles at 1, about 1.62 s in total.
        backCoolStuff.transform.localScale = Vectors.One * 0.1f;
        positionCanvas.anchoredPosition = new Vector2(0, -10);
        m_starsSequence = DOTween.Sequence();
        m_starsSequence.Append(backCoolStuff.transform.DOScale(Vectors.One * 1.15f, 0.75f).SetEase(Ease.InOutSine).SetDelay(0.2f))
                        .Append(backCoolStuff.transform.DOScale(Vectors.One * 0.85f, 0.25f).SetEase(Ease.InOutSine))
                        .Append(backCoolStuff.transform.DOScale(Vectors.One * 1.15f, 0.25f).SetEase(Ease.InOutSine))
                        .Append(backCoolStuff.transform.DOScale(Vectors.One, 0.17f).SetEase(Ease.InOutSine));

        // Positions are captured only once, on the first show.
        if (m_starsStartPos == null)
        {
            m_starsStartPos = new Vector3[frontCoolStuff.transform.childCount];
            for (int i = 0; i < m_starsStartPos.Length; i++)
            {
                m_starsStartPos[i] = frontCoolStuff.transform.GetChild(i).position;
            }
        }

        for (int i = 0; i < frontCoolStuff.transform.childCount; i++)
        {
            GameObject star = frontCoolStuff.transform.GetChild(i).gameObject;
            star.transform.localScale = Vectors.Zero;
            // Each star is reset to its stored position and scale 0, so DOJump to that same
            // position (height 140, one jump, 2 s) ends where it began.
            star.transform.position = m_starsStartPos[i];
            // Inserted at the star's offset so jump, a 120 degree added spin over 1 s and an
            // elastic grow to full scale over 2 s all overlap.
            m_starsSequence.Insert(timer, star.transform.DOJump(star.transform.position, 140, 1, 2f).SetEase(Ease.InOutSine))
                        .Insert(timer, star.transform.DORotate(new Vector3(0, 0, 120), 1, RotateMode.LocalAxisAdd).SetEase(Ease.InOutSine))
                        .Insert(timer, star.transform.DOScale(Vectors.One, 2f).SetEase(Ease.OutElastic));
            timer += 0.2f;
        }
    }
    #endregion

    private string LocalizedText(string id)
    {
        // Every text lookup in this class goes through Polyglot.Localization.Get, directly or
        // through this wrapper.
        return Polyglot.Localization.Get(id);
    }
}
