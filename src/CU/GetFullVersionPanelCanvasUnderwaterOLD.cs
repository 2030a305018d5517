/*
 * Drives an in-app purchase panel with one full-version offer, three pack rows (winter, night,
 * alien) and a restore button. Start wires the buttons and subscribes to IAPManager events, then
 * fills prices either at once or when the store reports it is initialized. A button click logs an
 * event and sets productBoughtIsGetFullVersion. When IAPManager reports a purchase,
 * OnProductBought reads that flag to choose between closing the panel and marking the bought pack.
 * Bought packs are also re-marked when the panel opens and when purchases are recuperated.
 * OnDestroy removes the listeners Start added.
 */
using CU.IAP;
using CU.Manager;
using ELLEDEX;
using ELLEDEX.IAP;
using ELLEDEX.Interfaces;
using Polyglot;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CU
{
    public class GetFullVersionPanelCanvasUnderwaterOLD : CanvasTools, IIapOnProductBoughtListener
    {
        /// <summary>
        /// Inspector-assigned references for one pack row. SetUIToBought moves the title and icons
        /// onto their "bought" anchors, recolors the title and background, shows the stars, and
        /// removes the purchase controls.
        /// </summary>
        [System.Serializable]
        public class PackMenu
        {
            public Text title;
            public Button buyButton;
            public Text priceText;
            public SVGImporter.SVGImage backgroundImage;
            public RectTransform subtitle;
            public RectTransform icons;
            public RectTransform plusIconsImage;
            public RectTransform buyButtonGroup;

            public RectTransform titleBoughtPosition;
            public RectTransform iconsBoughtPosition;
            public RectTransform boughtStars;

            public Color boughtTitleColor = Color.white;
            public Color boughtBackgroundColor = Color.white;

            public void SetUIToBought()
            {
                title.GetComponent<RectTransform>().position = titleBoughtPosition.position;
                title.color = boughtTitleColor;
                backgroundImage.color = boughtBackgroundColor;
                icons.position = iconsBoughtPosition.position;
                boughtStars.gameObject.SetActive(true);

                // In play mode inside the editor the purchase controls are only deactivated. In
                // any other case they are passed to Destroy.
                if (Application.isEditor && Application.isPlaying)
                {
                    subtitle.gameObject.SetActive(false);
                    buyButtonGroup.gameObject.SetActive(false);
                    plusIconsImage.gameObject.SetActive(false);
                    buyButton.gameObject.SetActive(false);
                }
                else
                {
                    Destroy(buyButtonGroup.gameObject);
                    Destroy(subtitle.gameObject);
                    Destroy(plusIconsImage.gameObject);
                    Destroy(buyButton);
                }
            }
        }

        
        [Header("Get Full Version Menu")]
        [SerializeField] private Button m_getFullVersionButton;
        [SerializeField] private Text m_fullProductPriceText;
        [SerializeField] private Text m_subtitlePriceText;

        [Header("Restore Purchases Menu")]
        [SerializeField] private Button m_restorePurchasesButton;

        [Header("Pack Menus")]
        [SerializeField] private PackMenu m_winterUI;
        [SerializeField] private PackMenu m_nightUI;
        [SerializeField] private PackMenu m_alienUI;

        /// <summary>
        /// Seconds between two bump animations of the full-version button; m_timer counts toward it
        /// in OnUpdate.
        /// </summary>
        [SerializeField] private float m_timeToBump = 4f;
        private float m_timer = 0f;

        /// <summary>
        /// Bump tween settings: scale factor, seconds per tween, and ping-pong loop count.
        /// </summary>
        [SerializeField] private float m_scaleMultiplier = 1.2f;
        [SerializeField] private float m_scaleTweenTime = 0.15f;
        [SerializeField] private int m_scaleLoopTimes = 3;

        
        
        /// <summary>
        /// Set by the button handlers before a purchase: true for the full-version button, false
        /// for any pack. OnProductBought reads it to decide whether to close the panel or update a
        /// single row.
        /// </summary>
        public bool productBoughtIsGetFullVersion = false;


        public override void OnAwake()
        {
            // Registers this panel with the UIManager singleton as soon as it wakes.
            Singleton<UIManager>.Instance.SetGetFullVersionCanvas(this);
        }

        void Start()
        {
            // The stars stay hidden until SetUIToBought activates them.
            if(m_winterUI.boughtStars)
                m_winterUI.boughtStars.gameObject.SetActive(false);
            if(m_nightUI.boughtStars)
                m_nightUI.boughtStars.gameObject.SetActive(false);
            if(m_alienUI.boughtStars)
                m_alienUI.boughtStars.gameObject.SetActive(false);

            // InitButton logs an error and skips a null button. The restore button is wired
            // directly without that check, so it must be assigned.
            InitButton(m_getFullVersionButton, GetFullVersion);
            InitButton(m_winterUI.buyButton, GetWinterPack);
            InitButton(m_nightUI.buyButton, GetNightPack);
            InitButton(m_alienUI.buyButton, GetAlienPack);
            m_restorePurchasesButton.onClick.AddListener(RestorePurchases);

            IAPManager.AddOnProductBoughtListener(this);
            IAPManager.OnProductRecuperated += UpdateUIFromProductRecuperated;
            IAPManager.OnProductCanceledCallback += LogEventOnProductCanceled;

            // If the store is already initialized, prices are filled now; otherwise filling waits
            // for the OnPurchaserInitialized event.
            if (Singleton<IAPManager>.Instance != null && Singleton<IAPManager>.Instance.IsInitialized())
                InitUIWithStoreData();
            else
                IAPManager.OnPurchaserInitialized += InitUIWithStoreData;

            SetSortingOrder();
        }

        private void OnEnable()
        {
            // Starting at 3 rather than 0 brings the first bump forward. With the default
            // m_timeToBump of 4, the first bump comes about 1 second after enabling and then every
            // 4 seconds.
            m_timer = 3f;
        }

        public override void OnUpdate()
        {
            // Without a button or its target graphic there is nothing to scale, so the timer does
            // not advance.
            if (m_getFullVersionButton == null || m_getFullVersionButton.targetGraphic == null) return;

            m_timer += Time.deltaTime;
            if (m_timer >= m_timeToBump)
            {
                // Scales the button graphic by 1.2 over 0.15 s, ping-ponging 3 loops with the
                // defaults, then restarts the countdown.
                Tween.LaunchScale(m_getFullVersionButton.targetGraphic.gameObject, m_scaleMultiplier, m_scaleTweenTime)
                    .setLoopPingPong(m_scaleLoopTimes)
                    .setEaseInOutSine();

                m_timer = 0f;
            }
        }

        private void OnDestroy()
        {
            // IAPManager's events are static, so unsubscribing stops them from calling into a
            // destroyed panel.
            IAPManager.RemoveOnProductBoughtListener(this);
            IAPManager.OnProductRecuperated -= UpdateUIFromProductRecuperated;
            IAPManager.OnProductCanceledCallback -= LogEventOnProductCanceled;
        }

        protected override void OnPanelOpened() 
        {
            // The bought state is reapplied on every open so that rows match purchases made while
            // the panel was closed.
            if (IAPUnderwater.WinterProductBought)
                m_winterUI.SetUIToBought();

            if (IAPUnderwater.NightProductBought)
                m_nightUI.SetUIToBought();

            if (IAPUnderwater.AlienProductBought)
                m_alienUI.SetUIToBought();

            // Closes the timing of the previous screen, passing true when GAManager classifies it
            // as "game". It then logs the start of "iappanel" and makes the full-version screen
            // current.
            GAManager.LogScreenTime(GAManagerUnderwater.ScreenTypeToScreenLogName(Singleton<GAManager>.Instance.CurrentScreen),
                                      GAManager.GetIsGameOrPanelFromScreenType(Singleton<GAManager>.Instance.CurrentScreen) == "game");
            GAManager.LogStartEvent("iappanel", true, true);
            GAManager.SetCurrentScreen(ScreenType.get_full_version_screen);
        }

        protected override void OnPanelClosed()
        {
            // Mirrors OnPanelOpened: ends the "iappanel" timing and returns the current screen to
            // the scene's screen.
            GAManager.LogScreenTime("iappanel");
            GAManager.LogReturnEvent("iappanel", true, true);
            GAManager.SetCurrentScreenSameAsSceneScreen();
        }

        #region Unity IAP Methods
        void InitUIWithStoreData()
        {
            // Each price lookup passes "***" as its second argument, which is the same token the
            // subtitle replaces below.
            if (m_winterUI != null)
                m_winterUI.priceText.text = Singleton<IAPManager>.Instance.GetLocalizedProductPriceString("cs_winter_product", "***");
            if (m_alienUI != null)
                m_alienUI.priceText.text = Singleton<IAPManager>.Instance.GetLocalizedProductPriceString("cs_alien_product", "***"); 
            if (m_nightUI != null)
                m_nightUI.priceText.text = Singleton<IAPManager>.Instance.GetLocalizedProductPriceString("cs_night_product", "***");

            if (m_fullProductPriceText)
                m_fullProductPriceText.text = Singleton<IAPManager>.Instance.GetLocalizedProductPriceString("cs_full_product", "***");

            if (m_subtitlePriceText)
            {
                Debug.Log("IAP - calculating three products price");

                // Sums the three pack prices as decimals and formats the total with the store
                // currency symbol. That result is substituted for "***" in the localized
                // IAP-FULLPACK-CTA2 text. For example, packs at 1.99, 2.99 and 0.99 give 5.97.
                decimal total = Singleton<IAPManager>.Instance.GetLocalizedProductPriceDecimal("cs_winter_product") +
                                Singleton<IAPManager>.Instance.GetLocalizedProductPriceDecimal("cs_night_product") +
                                Singleton<IAPManager>.Instance.GetLocalizedProductPriceDecimal("cs_alien_product");

                Debug.Log("IAP - price calculated is: " + total.ToString());

                string priceWithCurrency = Singleton<IAPManager>.Instance.GetPriceWithCurrencySymbol(total);

                Debug.Log("IAP - price with currency: " + priceWithCurrency);

                string subtitle = Localization.Get("IAP-FULLPACK-CTA2");

                Debug.Log("IAP - subtitle is: " + subtitle);

                string subtitleWithPriceReplaced = subtitle.Replace("***", priceWithCurrency);

                Debug.Log("IAP - subtitle text: " + subtitleWithPriceReplaced);

                m_subtitlePriceText.text = subtitleWithPriceReplaced;
            }
        }
        #endregion

        void InitButton(Button button, UnityEngine.Events.UnityAction call)
        {
            if (button == null)
            {
                Debug.LogError("Button is null", gameObject);
                return;
            }

            button.onClick.AddListener(call);
        }

        /// <summary>
        /// While IAPUnderwater.AllProductsBought is false, the parents-verification calculator is
        /// given a close action that sets the current screen back to get_full_version_screen.
        /// </summary>
        void SetCalculatorAction()
        {
            if(!IAPUnderwater.AllProductsBought)
                UIManager.ParentsVerificationTools.SetOnCloseCalculatorAction(() => { GAManager.SetCurrentScreen(ScreenType.get_full_version_screen); });
        }

        #region Button Actions
        /// <summary>
        /// Logs the click and sets the flag so a later OnProductBought closes the whole panel.
        /// Unlike the pack handlers, it sets no calculator close action.
        /// </summary>
        void GetFullVersion()
        {
            if (Singleton<IAPManager>.Instance && Singleton<IAPManager>.Instance.IsInitialized())
            {
                GAManager.LogIAPEvent("click_cs_full_product");
                productBoughtIsGetFullVersion = true;
            }
            else
            {
                OnStoreNotPrepared();
            }
        }

        /// <summary>
        /// The night and alien handlers follow the same steps: set the calculator close action, log
        /// a product-specific click, and clear the flag so a purchase updates only that row.
        /// </summary>
        void GetWinterPack()
        {
            if (Singleton<IAPManager>.Instance && Singleton<IAPManager>.Instance.IsInitialized())
            {
                SetCalculatorAction();
                GAManager.LogIAPEvent("click_cs_winter_product");
                productBoughtIsGetFullVersion = false;
            }
            else
            {
                OnStoreNotPrepared();
            }
        }

        void GetNightPack()
        {
            if (Singleton<IAPManager>.Instance && Singleton<IAPManager>.Instance.IsInitialized())
            {
                SetCalculatorAction();
                GAManager.LogIAPEvent("click_cs_night_product");
                productBoughtIsGetFullVersion = false;
            }
            else
            {
                OnStoreNotPrepared();
            }
        }

        void GetAlienPack()
        {
            if (Singleton<IAPManager>.Instance && Singleton<IAPManager>.Instance.IsInitialized())
            {
                SetCalculatorAction();
                GAManager.LogIAPEvent("click_cs_alien_product");
                productBoughtIsGetFullVersion = false;
            }
            else
            {
                OnStoreNotPrepared();
            }
        }

        /// <summary>
        /// Opens the calculator through UIManager.ParentsVerificationTools, passing
        /// IAPManager.RestorePurchases as its first argument and null as its second.
        /// </summary>
        void RestorePurchases()
        {
            if (Singleton<IAPManager>.Instance && Singleton<IAPManager>.Instance.IsInitialized())
            {
                SetCalculatorAction();
                GAManager.LogIAPEvent("click_restorepurchase");
                UIManager.ParentsVerificationTools.OpenCalculator(Singleton<IAPManager>.Instance.RestorePurchases, null);
            }
            else
            {
                OnStoreNotPrepared();
            }
        }

        /// <summary>
        /// Builds the event name by concatenation; for example, "cs_winter_product" becomes
        /// "purchase_completed_cs_winter_product".
        /// </summary>
        public void LogEventOnProductBought(string productName)
        {
            GAManager.LogIAPEvent("purchase_completed_"+productName);
        }

        /// <summary>
        /// The reason comes before the product. For example, reason "user" and product
        /// "cs_night_product" give "purchase_canceled_user_cs_night_product".
        /// </summary>
        public void LogEventOnProductCanceled(string productName, string reason)
        {
            GAManager.LogIAPEvent("purchase_canceled_"+reason+"_"+productName);
        }

        void OnStoreNotPrepared()
        {
            Debug.Log("Store note prepared!");
        }

        /// <summary>
        /// Handler for OnProductRecuperated. It closes the panel when
        /// IAPUnderwater.AllProductsBought is true, then marks each pack that IAPUnderwater reports
        /// as bought.
        /// </summary>
        void UpdateUIFromProductRecuperated(bool productRecuperated)
        {
            if (IAPUnderwater.AllProductsBought)
            {
                UIManager.GetFullVersionTools.Close();
            }

            if (IAPUnderwater.WinterProductBought)
                m_winterUI.SetUIToBought();

            if (IAPUnderwater.NightProductBought)
                m_nightUI.SetUIToBought();

            if (IAPUnderwater.AlienProductBought)
                m_alienUI.SetUIToBought();
        }
        #endregion

        /// <summary>
        /// Matches by substring, so any product id containing a pack's id marks that pack's row.
        /// </summary>
        void UpdateUI(string definitionId)
        {
            Debug.Log("Updating Get Full Versions UI with new product bought");
            
            if (definitionId.Contains("cs_winter_product"))
                m_winterUI.SetUIToBought();

            if (definitionId.Contains("cs_night_product"))
                m_nightUI.SetUIToBought();

            if (definitionId.Contains("cs_alien_product"))
                m_alienUI.SetUIToBought();

            // After the rows are marked, the panel closes once IAPUnderwater.AllProductsBought is
            // true.
            if (IAPUnderwater.AllProductsBought)
            {
                UIManager.GetFullVersionTools.Close();
            }
        }
        
        void CloseGetFullVersionPanel()
        {
            Debug.Log("called close get full version panel");
            UIManager.GetFullVersionTools.Close(true);
        }
        
        /// <summary>
        /// Called by IAPManager for each purchase. It always logs the purchase, then either closes
        /// the panel or updates the matching row, depending on which button set the flag last.
        /// </summary>
        public void OnProductBought(string productId)
        {
            LogEventOnProductBought(productId);

            if (productBoughtIsGetFullVersion)
                CloseGetFullVersionPanel();
            else
                UpdateUI(productId);
        }

        /// <summary>
        /// Accepts every product-bought callback and reports priority 2 to IAPManager.
        /// </summary>
        public bool CallOnProductBought(string productId) { return true; }

        public int OnProductBoughtPriority() { return 2; }
    }
}
