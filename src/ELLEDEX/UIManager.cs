/*
 * Fades CanvasGroup panels in and out with DOTween, optionally sliding their content in from a
 * screen edge, and exposes the popup, parents-verification, for-parents and full-version canvases
 * through static accessors. On awake it finds the popup, verification and for-parents canvases in
 * the scene when they are not assigned, and it bumps a session counter kept in PlayerPrefs. On the
 * second and fourth launch it schedules the rate-us popup, unless the user has already gone to
 * rate. Start then gives each managed canvas sorting order 10 and hides it. The static helpers
 * open web pages, a localized link, a feedback email or a store page, optionally after an online
 * check and a parents' calculator gate.
 */
#region Header

using ELLEDEX.Functions;

using Polyglot;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

using DG.Tweening;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System;
using System.Globalization;
using System.Text;

#endregion

namespace ELLEDEX
{
    public class UIManager : Singleton<UIManager>
    {


        #region Inspector
        /// <summary>
        /// Duration in seconds of the DOFade calls in both ShowPanel and HidePanel.
        /// </summary>
        [Header ("Parameters")]
        public float    fadingTime;


        [Header("Popup Tools")]
        public PopupPanel   PopupPanel;

        [Header("Parents Verification Tools")]
        public CalculatorVerificationV2    ParentsVerificator;

		[Header("For Parents Tools")]
        [SerializeField] private ForParentsMultimenu forParentsCanvasTools;

        [Header("Get Full Version Tools")]
        [SerializeField] private CanvasTools getFullVersionCanvas;

        [Header("Read Only")]
        public bool allowSceneColliders = true;
        #endregion

        /// <summary>
        /// Returns null when there is no manager or popup panel; otherwise it creates the panel's
        /// PopupPanelTools on first access, so every later caller gets the same object.
        /// </summary>
        public static PopupPanelTools PopupTools
        {
            get
            {
                if (Instance == null || Instance.PopupPanel == null)
                {
                    return null;
                }

                if (Instance.PopupPanel.popupPanelTools == null)
                {
                    Instance.PopupPanel.popupPanelTools = new PopupPanelTools();
                }

                return Instance.PopupPanel.popupPanelTools;
            }
        }

        /// <summary>
        /// Same lazy pattern as PopupTools: null without a manager or calculator, otherwise the
        /// calculator's VerificationPanelTools, created on first use and then reused.
        /// </summary>
        public static VerificationPanelTools    ParentsVerificationTools
        {
            get
            {
                if (Instance == null || Instance.ParentsVerificator == null)
                {
                    return null;
                }

                if (Instance.ParentsVerificator.parentsVerificationTools == null)
                {
                    Instance.ParentsVerificator.parentsVerificationTools = new VerificationPanelTools();
                }

                return Instance.ParentsVerificator.parentsVerificationTools;
            }
        }

        /// <summary>
        /// Unlike the accessors above, this returns the field as it is, which stays null if neither
        /// the inspector, OnAwake's scene search nor SetThisAsForParentsCanvas supplied one.
        /// </summary>
        public static ForParentsMultimenu      ForParentsTools
        {
            get
            {
                if (Instance == null)
                {
                    return null;
                }

                return Instance.forParentsCanvasTools;
            }
        }

        public static CanvasTools      GetFullVersionTools
        {
            get
            {
                if (Instance == null || Instance.getFullVersionCanvas == null)
                {
                    return null;
                }

                return Instance.getFullVersionCanvas;
            }
        }

        #region Constant

        private const string kEmail = "feedback@company.example";
	    /// <summary>
	    /// Prefix of the feedback email subject; SendEmailIfConnected appends the app bundle code
	    /// and escapes the result.
	    /// </summary>
	    private const string kSubjectEmail ="FEEDBACK: " ;

	    private const string kPrivacyPolicy = "https://www.company.example/privacy.html";
	    private const string kTermsOfUse = "https://www.company.example/termsofservice.html";

	    /// <summary>
	    /// Localization key whose translated text is the address OpenYoutube opens.
	    /// </summary>
	    private const string kYoutubeLocalizedLink = "LINK-YOUTUBE";

        /// <summary>
        /// PlayerPrefs keys: the launch count, a flag set to 1 once the user went to rate, and how
        /// many times RateAppIOSNative has run.
        /// </summary>
        private const string kNumberOfsessions = "number_of_sessions";

        private const string kClickedOnRateUs = "clicked_on_rate_us";
        private const string kRateUsIOSShown = "rate_us_native_ios";
        #endregion

        #region Properties

        /// <summary>
        /// This class sets it when an onboarding load starts and clears it only when that load
        /// fails, so a second call cannot create a second screen.
        /// </summary>
        public bool onBoardingScreenIsOpen = false;
        /// <summary>
        /// Reset to false in Start and again on every scene load.
        /// </summary>
        public bool InMenu { get; set; }




        #endregion


        [HideInInspector] public List<CanvasGroup>  uiPanels = new List<CanvasGroup>();

        #region Private methods

        /// <summary>
        /// Reads the persisted launch count and rated flag before anything else, because both
        /// decide whether the rate-us popup is scheduled for this launch.
        /// </summary>
        protected override void OnAwake()
        {
            m_numberOfSessionForPopups = PlayerPrefs.GetInt (kNumberOfsessions, 0);

            clickedOnRateUs = PlayerPrefs.GetInt(kClickedOnRateUs, 0) > 0;

            if (!clickedOnRateUs)
            {
                // The stored count is checked before it is incremented, so a first install reads 0
                // and shows nothing, the second launch reads 1 and the fourth reads 3. Both of
                // those schedule the popup 4.5 seconds in.
                if (m_numberOfSessionForPopups.Equals(1) || m_numberOfSessionForPopups.Equals(3))
                {
                    StartCoroutine(OpenLikeUsPanelOrReviewDependingOnOSAfterTime(4.5f));
                }
            }

            // Written back immediately, so a launch counts even if the app is closed before the
            // popup appears.
            m_numberOfSessionForPopups++;
            PlayerPrefs.SetInt(kNumberOfsessions, m_numberOfSessionForPopups);

            // Fills only the references left empty in the inspector; the full-version canvas is
            // not searched for and comes only from SetGetFullVersionCanvas.
            if (!ParentsVerificator)
            {
                ParentsVerificator = FindObjectOfType<CalculatorVerificationV2>();
            }

            if (!PopupPanel)
            {
                PopupPanel = FindObjectOfType<PopupPanel>();
            }

            if (!forParentsCanvasTools)
            {
                forParentsCanvasTools = FindObjectOfType<ForParentsMultimenu>();
            }
        }

        /// <summary>
        /// Waits out the delay and then opens the panel through PopupTools, which lazily builds the
        /// tools if Start has not yet done so.
        /// </summary>
        IEnumerator OpenLikeUsPanelOrReviewDependingOnOSAfterTime(float seconds)
        {
            yield return new WaitForSeconds(seconds);

            PopupTools.OpenRateUsPanel();
        }

        private void Start ()
        {


            // When a popup panel exists, its tools are replaced by a fresh PopupPanelTools
            // instance, which Init then prepares.
            if (PopupTools != null)
                PopupPanel.popupPanelTools = new PopupPanelTools();

            PopupPanel.popupPanelTools.Init ();
            
            InMenu = false;
            
            // The static event keeps a reference to this method, so it is removed in OnDestroy.
            ScenesManager.OnSceneLoaded += OnSceneLoaded;

            allowSceneColliders = true;

            // Every managed canvas starts hidden with the same sorting order; null references are
            // skipped by the overloads.
            SetSortingOrderAndDesactivate(PopupPanel.gameObject);
            SetSortingOrderAndDesactivate(ParentsVerificator.gameObject);
            SetSortingOrderAndDesactivate(forParentsCanvasTools);
            SetSortingOrderAndDesactivate(getFullVersionCanvas);
        }

        void OnDestroy()
        {
            // Unsubscribing stops the static ScenesManager event from calling into a destroyed
            // manager.
            ScenesManager.OnSceneLoaded -= OnSceneLoaded;
        }

        void OnSceneLoaded(string sceneName)
        {
            InMenu = false;
        }












        #region OnBoarding Screen


        /// <summary>
        /// The flag is raised before the asynchronous load starts, so repeated taps while the
        /// prefab is loading return at once.
        /// </summary>
        public void OpenOnBoardingScreen()
        {
            if (onBoardingScreenIsOpen)
                return;
            onBoardingScreenIsOpen = true;

            // An empty address skips the load but leaves the flag set, so later calls also return
            // early.
            if (!string.IsNullOrEmpty(Constants.Addressables.OnBoardingPrefab))
                AddressablesManager.LoadAsset<GameObject>(Constants.Addressables.OnBoardingPrefab, OnOnBoardingLoaded);
        }

        /// <summary>
        /// On success, the instance is renamed to its address key and moved last among its siblings
        /// so it draws over them.
        /// </summary>
        void OnOnBoardingLoaded(IAsyncOperation<GameObject> op)
        {
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                GameObject newOnBoardingScreen = Instantiate(op.Result);
                newOnBoardingScreen.name = Constants.Addressables.OnBoardingPrefab;
                newOnBoardingScreen.transform.SetAsLastSibling ();
            }
            else
            {
                // Clearing the flag after a failed load lets a later OpenOnBoardingScreen try
                // again.
                onBoardingScreenIsOpen = false;
            }
        }








        #endregion














        /// <summary>
        /// Direction from which ShowPanel slides the group's parentCanvasTween rect back to its
        /// anchored origin; none only fades.
        /// </summary>
        public enum CanvasTween
        {
            none,
            fromRight,
            fromLeft,
            fromTop,
            fromBottom,
            fromRandom,
        }

        /// <summary>
        /// Places the tween rect off-screen right away, then chains the slide back to the origin
        /// after the fade finishes; groups without CanvasTools or a tween rect only fade.
        /// </summary>
        public void     ShowPanel (CanvasGroup group, UnityAction onComplete = null, CanvasTween tween = CanvasTween.none)
        {
            if (group == null)
                return;

            // A group whose alpha lies strictly between 0.05 and 0.95 is still fading, so the call
            // is ignored rather than starting a competing tween.
            if(group.alpha > 0.05 && group.alpha < 0.95)
            {
                UnityEngine.Debug.Log("returning because of fading. current alpha when touched is " + group.alpha.ToString());
                return;
            }

            CanvasTools popupTools = group.GetComponent<CanvasTools>();
            if (popupTools && popupTools.parentCanvasTween)
            {
                // Drawn on every call but used only by fromRandom; the else branch below also
                // catches any value other than 0, 1 or 2.
                int rnd = DataManager.GetRandomRange(0, 4);
                switch (tween)
                {
                    case CanvasTween.fromBottom:
                        popupTools.parentCanvasTween.anchoredPosition = new Vector2(popupTools.parentCanvasTween.anchoredPosition.x, -3000);
                        break;
                    case CanvasTween.fromTop:
                        popupTools.parentCanvasTween.anchoredPosition = new Vector2(popupTools.parentCanvasTween.anchoredPosition.x, 3000);
                        break;
                    // fromRight starts the rect at x = -4000 and fromLeft at +4000; vertical
                    // starts use y = ±3000. Each keeps the other coordinate unchanged.
                    case CanvasTween.fromRight:
                        popupTools.parentCanvasTween.anchoredPosition = new Vector2(-4000, popupTools.parentCanvasTween.anchoredPosition.y);
                        break;
                    case CanvasTween.fromLeft:
                        popupTools.parentCanvasTween.anchoredPosition = new Vector2(4000, popupTools.parentCanvasTween.anchoredPosition.y);
                        break;
                    case CanvasTween.fromRandom:
                        // 0 starts below, 1 above, 2 at x = -4000 and any other value at x =
                        // +4000, matching the axis chosen in the delegate below.
                        if (rnd == 0)
                        {
                            popupTools.parentCanvasTween.anchoredPosition = new Vector2(popupTools.parentCanvasTween.anchoredPosition.x, -3000);
                        }
                        else if (rnd == 1)
                        {
                            popupTools.parentCanvasTween.anchoredPosition = new Vector2(popupTools.parentCanvasTween.anchoredPosition.x, 3000);
                        }
                        else if (rnd == 2)
                        {
                            popupTools.parentCanvasTween.anchoredPosition = new Vector2(-4000, popupTools.parentCanvasTween.anchoredPosition.y);
                        }
                        else //Right
                        {
                            popupTools.parentCanvasTween.anchoredPosition = new Vector2(4000, popupTools.parentCanvasTween.anchoredPosition.y);
                        }
                        break;
                    default:
                        break;
                }

                // Delegate combination keeps the caller's callback and runs it first, then starts
                // the slide, so the panel reaches full alpha before it moves.
                onComplete = onComplete + delegate
                {
                    int _rnd = rnd;
                    switch (tween)
                    {
                        case CanvasTween.fromTop:
                        case CanvasTween.fromBottom:
                            // Each slide returns the rect to 0 on the offset axis over half a
                            // second with an OutBack overshoot.
                            popupTools.parentCanvasTween.DOAnchorPosY(0, 0.5f).SetEase(Ease.OutBack);
                            break;
                        case CanvasTween.fromRight:
                        case CanvasTween.fromLeft:
                            popupTools.parentCanvasTween.DOAnchorPosX(0, 0.5f).SetEase(Ease.OutBack);
                            break;
                        case CanvasTween.fromRandom:
                            if (_rnd == 0 || _rnd == 1)
                            {
                                popupTools.parentCanvasTween.DOAnchorPosY(0, 0.5f).SetEase(Ease.OutBack);
                            }
                            else // 2 or 3
                            {
                                popupTools.parentCanvasTween.DOAnchorPosX(0, 0.5f).SetEase(Ease.OutBack);
                            }
                            break;
                        default:
                            break;
                    }
                };
                
            }

            // The fade runs as a coroutine because it waits a frame between placing the group and
            // showing it.
            StartCoroutine(ShowPanelInternalCR(group, onComplete));
        }

        private IEnumerator ShowPanelInternalCR (CanvasGroup group, UnityAction onComplete = null)
        {
            if (group == null)
                yield break;

            // Alpha is set to 0 before activation so the group never flashes at full opacity;
            // SetAsLastSibling puts it above its siblings, and it is deactivated again until the
            // next frame.
            group.alpha = 0f;
            group.gameObject.SetActive(true);
            group.transform.SetAsLastSibling ();
            group.gameObject.SetActive(false);

            yield return null;

            // Reactivates only if still inactive in the hierarchy; the group may have been
            // destroyed during the frame, which the null check covers.
            if (group && !group.gameObject.activeInHierarchy)
                group.gameObject.SetActive (true);

            // The callback is passed to OnComplete only when there is one, so it fires once the
            // alpha reaches 1.
            if (onComplete != null)
                group.DOFade(1, fadingTime).OnComplete(() => 
                    {
                        if (onComplete != null)
                            onComplete();
                    });
            else
                group.DOFade(1, fadingTime);

            PlayOpenPanelSound ();
        }

        /// <summary>
        /// Uses the same mid-fade guard as ShowPanel; the object is deactivated only when the fade
        /// to 0 completes, so it stays visible and active until then.
        /// </summary>
        public void     HidePanel (CanvasGroup group)
        {
            if (group == null)
                return;

            if(group.alpha > 0.05 && group.alpha < 0.95)
            {
                UnityEngine.Debug.Log("returning because of fading. current alpha when touched is " + group.alpha.ToString());
                return;
            }

            group.DOFade(0, fadingTime).OnComplete(() => group.gameObject.SetActive(false));

            PlayClosePanelSound ();
        }

        /// <summary>
        /// Overloads for CanvasTools components and plain GameObjects: each sets the Canvas sorting
        /// order to 10 and hides the object, doing nothing for a null reference.
        /// </summary>
        private void    SetSortingOrderAndDesactivate (CanvasTools canvasTools)
        {
            if (canvasTools)
            {
                canvasTools.GetComponent<Canvas>().sortingOrder = 10;
                canvasTools.gameObject.SetActive (false);
            }
        }
        private void    SetSortingOrderAndDesactivate (GameObject canvasObject)
        {
            if (canvasObject)
            {
                canvasObject.GetComponent<Canvas>().sortingOrder = 10;
                canvasObject.SetActive (false);
            }
        }

        /// <summary>
        /// Registers a for-parents canvas created after Start and gives it the sorting order Start
        /// gives the others; a missing Canvas component is tolerated.
        /// </summary>
        public void     SetThisAsForParentsCanvas(ForParentsMultimenu forParentsCanvas)
        {
            forParentsCanvasTools = forParentsCanvas;

            var canvas = forParentsCanvas.GetComponent<Canvas>();
            if(canvas) canvas.sortingOrder = 10;
        }

        /// <summary>
        /// Same registration for the full-version canvas, which only becomes reachable through
        /// GetFullVersionTools this way or from the inspector.
        /// </summary>
        public void SetGetFullVersionCanvas(CanvasTools getFullVersionCanvas)
        {
            this.getFullVersionCanvas = getFullVersionCanvas;

            var canvas = getFullVersionCanvas.GetComponent<Canvas>();
            if (canvas) canvas.sortingOrder = 10;
        }


        /// <summary>
        /// Read in OnAwake and saved back incremented; being static, it is shared by every
        /// instance.
        /// </summary>
        private static int m_numberOfSessionForPopups = 0; // Pas une constante car à terme n'importe qui pourra la modifier.





        #endregion

        #region ELLEDEX static

        /// <summary>
        /// Loaded from PlayerPrefs only in OnAwake, so SetAlreadyRated takes effect from the next
        /// launch.
        /// </summary>
        private static bool clickedOnRateUs = false;

        #region ELLEDEX methods
        public static void  PlayOpenPanelSound ()
        {
			ConsoleProDebug.LogToFilter ("ui sound not imported yet", "NotImplemented");
            return;
        }

        public static void  PlayClosePanelSound ()
        {
			ConsoleProDebug.LogToFilter ("ui sound not imported yet", "NotImplemented");
            return;
        }

        /// <summary>
        /// With the check requested, the opener is passed as the callback to
        /// WWWUtility.GetOnlineConnection; otherwise the page opens at once. OpenTermsOfUse and
        /// OpenYoutube follow the same pattern.
        /// </summary>
        public static void  OpenPrivacyPolicy(bool checkInternetConnection = false)
        {
            if (checkInternetConnection)
                WWWUtility.GetOnlineConnection (true, OpenPrivacyPolicyURL);
            else
                OpenPrivacyPolicyURL ();
        }

        public static void  OpenTermsOfUse(bool checkInternetConnection = false)
        {
            if (checkInternetConnection)
                WWWUtility.GetOnlineConnection (true, OpenTermsOfUseURL);
            else
                OpenTermsOfUseURL ();
        }

        private static void OpenPrivacyPolicyURL()
        {
            Application.OpenURL(kPrivacyPolicy);
        }

        private static void OpenTermsOfUseURL()
        {
            Application.OpenURL(kTermsOfUse);
        }

        public static void  OpenYoutube (bool checkInternetConnection = false)
        {
            if (checkInternetConnection)
                WWWUtility.GetOnlineConnection (true, OpenYoutubeIfConnected);
            else
                OpenYoutubeIfConnected ();
        }

        static void OpenYoutubeIfConnected ()
        {
            Application.OpenURL(Localization.Get (kYoutubeLocalizedLink));
        }

	    // Need to CAll it after the verification thing - so ...you should probably use a uiManager.sendEmail callback		
	    public static void  SendEmail (bool checkIfOnlineConnection = false)
	    {
            if (checkIfOnlineConnection)
                WWWUtility.GetOnlineConnection (true, SendEmailIfConnected);
            else
                SendEmailIfConnected ();
	    }

        public static void  AskForNotifications()
		{
            UnityEngine.Debug.LogError("NOT IMPLEMENTED");
		}

		/// <summary>
		/// Builds a mailto link whose subject and body are escaped with EscapeURL; any exception
		/// from opening it is caught and logged.
		/// </summary>
		static void SendEmailIfConnected ()
		{
			string subject = EscapeURL(kSubjectEmail + Constants.Apps.AppBundlesCode);
			// The body is the localized LIKE-3 text followed by an unescaped colon.
			string body = EscapeURL(Localization.Get("LIKE-3")) + ":";

			Debug.Log (body);

			try
			{
				Debug.Log ("sending email operation finished");
				string link = "mailto:feedback@company.example" + "?subject=" + subject + "&body=" + (body);
				Debug.Log (link);
				Application.OpenURL(link);
			}
			catch
			{
				Debug.LogError("something went wrong");
			}
		}

        /// <summary>
        /// Runs at most four times: counts 0 to 3 continue and are incremented, while once the
        /// stored count exceeds 3 the call goes straight to WriteGoodFeedback without a calculator
        /// and returns without counting.
        /// </summary>
        public static void RateAppIOSNative()
        {
            if (PlayerPrefs.GetInt(kRateUsIOSShown, 0) > 3)
            {
                WriteGoodFeedback(false, false);
                return;
            }

            // Keeps only the digits and dots of the OS string and stops at the second dot, so "iOS
            // 12.4.1" gives "12.4", which is parsed with the invariant culture to 12.4m.
            string operatingSystem = SystemInfo.operatingSystem;
            var sb = new StringBuilder();
            bool hasDecimalSeparator = false;
            foreach (char c in operatingSystem.Where(c => c == '.' || Char.IsDigit(c)))
            {
                if (c == '.')
                {
                    if (hasDecimalSeparator)
                        break;
                    hasDecimalSeparator = true;
                }
                sb.Append(c);
            }

            decimal iosVersion = Convert.ToDecimal(sb.ToString(), CultureInfo.InvariantCulture);
            if (iosVersion >= 10.30m)
            {
            }
            else
            {
                // Versions below 10.30, for example 9.3, open the like panel through PopupTools.
                PopupTools.OpenLikePanel();
            }

            // The stored count is reread and incremented after either branch.
            int nbTimesRated = PlayerPrefs.GetInt(kRateUsIOSShown, 0) + 1;
            PlayerPrefs.SetInt(kRateUsIOSShown, nbTimesRated);
        }

        /// <summary>
        /// Both paths try to open the URL and log success or the exception message to the Network
        /// filter; only the timing differs when the online check is requested.
        /// </summary>
        public static void  OpenURL(string path, bool checkInternetConnection = false)
        {
            if (checkInternetConnection)
                WWWUtility.GetOnlineConnection (true, () =>
                    {
                        try
                        {
                            Application.OpenURL (path);
                            ConsoleProDebug.LogToFilter ("Opening url: " + path, "Network");
                        }
                        catch (System.Exception e)
                        {
                            ConsoleProDebug.LogToFilter ("Error opening url: " + path + " // Exception: " + e.Message, "Network");
                        }
                    });
            else
            {
                try
                {
                    Application.OpenURL (path);
                    ConsoleProDebug.LogToFilter ("Opening url: " + path, "Network");
                }
                catch (System.Exception e)
                {
                    ConsoleProDebug.LogToFilter ("Error opening url: " + path + " // Exception: " + e.Message, "Network");
                }
            }
        }

        /// <summary>
        /// Uses a single URL for both platforms.
        /// </summary>
        public static void  OpenStore(string localizedStoreUrl, bool useCalculator, string identifier = "", bool checkInternetConnection = false)
        {
            OpenGameStore(localizedStoreUrl, localizedStoreUrl, useCalculator, identifier, checkInternetConnection);
        }

        public static void  OpenGameStore(string iosUrl, string androidUrl, bool useCalculator, string identifier = "", bool checkInternetConnection = false)
        {
            // iosUrl is opened on iOS devices and androidUrl elsewhere. An empty URL still logs
            // the redirection.
            UnityAction onGoodAnswer = () =>
                {
                    // The redirection is logged with the identifier before the URL is checked, so
                    // an empty URL still counts as a redirection.
                    string appIdentifier = identifier;
                    GAManager.LogOtherGamesRedirection(appIdentifier);

                    string storeUrl = Application.platform == RuntimePlatform.IPhonePlayer ? iosUrl : androidUrl;
                    if(!string.IsNullOrEmpty(storeUrl))
                    {
                        ConsoleProDebug.LogToFilter("Opening store: " + storeUrl, "Network");
                        Application.OpenURL(storeUrl);
                    }
                };
            // The online check, when requested, comes first and the calculator second;
            // onGoodAnswer runs only through the calculator's success callback when useCalculator
            // is set.
            if (checkInternetConnection)
                WWWUtility.GetOnlineConnection (true, () => 
                    {
                        if (useCalculator)
                            ParentsVerificationTools.OpenCalculator (onGoodAnswer, null);
                        else
                            onGoodAnswer.Invoke ();
                });
            else
            {
                if (useCalculator)
                    ParentsVerificationTools.OpenCalculator (onGoodAnswer, null);
                else
                    onGoodAnswer.Invoke ();
            }
        }

        /// <summary>
        /// Checks the connection first when asked, then optionally gates on the calculator, and
        /// finally opens the rating link.
        /// </summary>
        public static void  WriteGoodFeedback(bool useCalculator, bool checkInternetFirst = false)
        {
            Debug.Log("Good feedback");

            if (checkInternetFirst)
                WWWUtility.GetOnlineConnection (true, () =>
                {

                    if (useCalculator)
                        ParentsVerificationTools.OpenCalculator(OnWriteGoodFeedbackGoodAnswerCallback, null);
                    else
                        OnWriteGoodFeedbackGoodAnswerCallback();

                });
            else
            {
                if (useCalculator)
                    ParentsVerificationTools.OpenCalculator(OnWriteGoodFeedbackGoodAnswerCallback, null);
                else
                    OnWriteGoodFeedbackGoodAnswerCallback();
            }
            
        }

        /// <summary>
        /// Appends the ratings UTM suffix only when both the store link and the suffix are
        /// non-empty; a missing store link falls back to a fixed site address with no suffix.
        /// </summary>
        static void OnWriteGoodFeedbackGoodAnswerCallback()
        {
            string link = Store.GetCurrentAppStoreLink();
           

            if (!string.IsNullOrEmpty (link))
            {
                string ratingsUtm = Store.GetRatingsUTM();
                if (!string.IsNullOrEmpty(ratingsUtm))
                {
                    link = link + ratingsUtm;
                }
            }
            else
            {
                link = "https://www.company.example/";
            }

            ConsoleProDebug.LogToFilter("write good feedback: " + link, "Network");

            Application.OpenURL (link);

            // Then it is rated (a priori!)
            SetAlreadyRated();
        }

        /// <summary>
        /// Unlike WriteGoodFeedback, the calculator comes first here, and the optional online check
        /// happens afterwards inside SendEmail.
        /// </summary>
        public static void  WriteBadFeedback(bool useCalculator, bool checkIfInternetFirst = false)
        {
            Debug.Log("bad feedback");
            if (useCalculator)
            {
                ParentsVerificationTools.OpenCalculator(() =>
                    {
                        SendEmail(checkIfInternetFirst);
                    }, null);
            }
            else
            {
                SendEmail(checkIfInternetFirst);
            }
        }

        /// <summary>
        /// Only writes the flag; clickedOnRateUs in memory keeps its value until the next OnAwake.
        /// </summary>
        private static void SetAlreadyRated ()
        {
            PlayerPrefs.SetInt(kClickedOnRateUs, 1);
        }

	    static string EscapeURL (string url)
	    {
		    return WWW.EscapeURL(url).Replace("+","%20");
	    }

        #endregion
        #endregion
    }
}
