/*
 * Subscription screen that shows localized prices for monthly, annual and lifetime plans and
 * switches each plan between a buy button and a subscribed marker. Start keeps a single instance
 * registered with UIManager as its full-version canvas, destroys duplicates and wires the buttons.
 * Price texts are rebuilt through ReloadPriceTexts when the purchaser is ready, when the panel is
 * enabled and when the language changes. Subscription events from IAPCarCityWorld call
 * UpdateUIDependingOnSubscriptions, which reads the PlayerPrefs subscription flags. Purchases and
 * external pages pass through the parental verification calculator before running.
 */
using ELLEDEX;
using ELLEDEX.IAP;
using JALRITO.Managers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using JALRITO.Constants;
using Buttons = System.Collections.Generic.List<UnityEngine.UI.Button>;
using RectTransforms = System.Collections.Generic.List<UnityEngine.RectTransform>;
using System.Text;

namespace JALRITO
{
    /// <summary>
    /// Sits in UIManager's full-version canvas slot and implements ILocalize so language changes
    /// reach OnLocalize.
    /// </summary>
    public class SubscribePanelJALRITO : CanvasTools, Polyglot.ILocalize
    {
        [Header("Subscription References")]
        public ScrollRect[] pageMovingGroups;
        public Button[] monthlyButtons;
        public RectTransform[] monthlySubscribedRT;
        public Text[] monthlyTexts;
        public Button[] annualButtons;
        public RectTransform[] annualSubscribedRT;
        public Text[] annualTexts;
        public Button[] lifetimeButtons;
        public RectTransform[] lifetimeSubscribedRT;
        public Text[] lifetimeTexts;
        public Text[] infoTexts;
        [Header("Other Buttons")]
        public Button[] privacyPolicyButtons;
        public Button[] termsOfUseButtons;
        public Button[] learnMoreButtons;
        public Button[] restorePurchasesButtons;
        public Text[] freeTrialTexts;

        [Header("Params")]
        // use '***' as the localized product price placeholder
        public string priceKey = "***";
        public string annualPriceTotalKey = "---";
        public string fallbackKey = "***";
        public string infoTextMonthKey = "[price-month]";
        public string infoTextYearKey = "[price-year]";

        private const string kJoinKey = "SUBSCRIPTION-BUTTON-JOIN-NOW";
        private const string kTryNowKey = "SUBSCRIPTION-BUTTON-7D-TEST";

        private static UnityAction rp;

        /// <summary>
        /// Sorting order 10 draws this canvas above canvases with a lower order on the same sorting
        /// layer. Subscribed markers start hidden until subscription state is known.
        /// </summary>
        public override void OnAwake()
        {
            GetComponent<Canvas>().sortingOrder = 10;
            for (int i = 0; i < monthlySubscribedRT.Length; i++)
                monthlySubscribedRT[i].gameObject.SetActive(false);
            for (int i = 0; i < annualSubscribedRT.Length; i++)
                annualSubscribedRT[i].gameObject.SetActive(false);
            for (int i = 0; i < lifetimeSubscribedRT.Length; i++)
                lifetimeSubscribedRT[i].gameObject.SetActive(false);

            IAPCarCityWorld.OnSubscribed += UpdateUIDependingOnSubscriptions;
            IAPCarCityWorld.OnSubscriptionsNotFoundCallback += UpdateUIDependingOnSubscriptions;
        }

        private void Start()
        {
            // Registered before the duplicate check, so a destroyed duplicate unregisters again in
            // OnDestroy.
            Polyglot.Localization.Instance.AddOnLocalizeEvent(this);
            //Adding this GetFullVersionLayout as GetFullVersionCanvas (UIManager)
            if (UIManager.Instance != null && UIManager.GetFullVersionTools != null && UIManager.GetFullVersionTools != this)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                if (UIManager.Instance != null)
                {
                    SetThisAsGetFullVersionPanel();
                }
                else
                {
                    // UIManager does not exist yet, so registration waits for its singleton to
                    // initialize.
                    Singleton<UIManager>.OnInitializedSingleton += SetThisAsGetFullVersionPanel;
                }
            }

            if (monthlyButtons != null)
            {
                for (int i = 0; i < monthlyButtons.Length; i++)
                    monthlyButtons[i].onClick.AddListener(BuyMonthlySubscription);
            }

            if (annualButtons != null)
            {
                for (int i = 0; i < annualButtons.Length; i++)
                    annualButtons[i].onClick.AddListener(BuyAnnualSubscription);
            }

            if (lifetimeButtons != null)
            {
                for (int i = 0; i < lifetimeButtons.Length; i++)
                    lifetimeButtons[i].onClick.AddListener(BuyLifetimeSubscription);
            }

            if (privacyPolicyButtons != null)
            {
                for (int i = 0; i < privacyPolicyButtons.Length; i++)
                    privacyPolicyButtons[i].onClick.AddListener(OpenPrivacyPolicy);
            }

            if (termsOfUseButtons != null)
            {
                for (int i = 0; i < termsOfUseButtons.Length; i++)
                    termsOfUseButtons[i].onClick.AddListener(OpenTermsOfUse);
            }

            if (learnMoreButtons != null)
            {
                for (int i = 0; i < learnMoreButtons.Length; i++)
                    learnMoreButtons[i].onClick.AddListener(OpenLearnMore);
            }

            if (restorePurchasesButtons != null)
            {
                for (int i = 0; i < restorePurchasesButtons.Length; i++)
                    restorePurchasesButtons[i].onClick.AddListener(RestorePurchases);
            }

            if (pageMovingGroups != null)
            {
                for (int i = 0; i < pageMovingGroups.Length; i++)
                {
                    pageMovingGroups[i].enabled = false;
                }
            }

            // If prices are not available yet, ReloadPriceTexts runs once the purchaser finishes
            // initializing; otherwise OnEnable loads them.
            if (!IAPManager.PurchaserIsInitialized())
            {
                IAPManager.OnPurchaserInitialized += ReloadPriceTexts;
            }

            for (int i = 0; i < freeTrialTexts.Length; i++)
            {
                // After the free trial has been used the buttons read as join-now, otherwise as
                // the seven-day trial.
                freeTrialTexts[i].text = PlayerPrefs.GetInt("free_trial_finished", 0) == 1 ? Polyglot.Localization.Get(kJoinKey) : Polyglot.Localization.Get(kTryNowKey);
            }

            // Hides the panel when Start runs within the first five seconds after the scene loads.
            if (Time.timeSinceLevelLoad < 5)
            {
                this.gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            if (IAPManager.PurchaserIsInitialized())
            {
                ReloadPriceTexts();
            }

            // Subscription state is only applied here when the user is subscribed; the
            // not-subscribed layout set up in OnAwake stays otherwise.
            if (IAPCarCityWorld.IsSubscribed)
            {
                UpdateUIDependingOnSubscriptions();
            }

            // Ensures the first child, not only the root, is visible whenever the panel opens.
            this.transform.GetChild(0).gameObject.SetActive(true);
        }

        private void OnDestroy()
        {
            IAPCarCityWorld.OnSubscribed -= UpdateUIDependingOnSubscriptions;
            if (IAPCarCityWorld.OnSubscriptionsNotFoundCallback != null)
                IAPCarCityWorld.OnSubscriptionsNotFoundCallback -= UpdateUIDependingOnSubscriptions;

            Polyglot.Localization.Instance.RemoveOnLocalizeEvent(this);
        }

        private void SetThisAsGetFullVersionPanel()
        {
            UIManager.Instance.SetGetFullVersionCanvas(this);
        }

        /// <summary>
        /// First restores the not-subscribed layout for every plan, so state from an earlier call
        /// cannot linger, then marks the active plan.
        /// </summary>
        private void UpdateUIDependingOnSubscriptions()
        {
            //Turning on the Subscription Buy Buttons
            for (int i = 0; i < monthlyButtons.Length; i++)
            {
                if (monthlyButtons[i] != null)
                    monthlyButtons[i].gameObject.SetActive(true);
            }
            for (int i = 0; i < annualButtons.Length; i++)
            {
                if (annualButtons[i] != null)
                    annualButtons[i].gameObject.SetActive(true);
            }
            for (int i = 0; i < lifetimeButtons.Length; i++)
            {
                if (lifetimeButtons[i] != null)
                    lifetimeButtons[i].gameObject.SetActive(true);
            }
            for (int i = 0; i < monthlyTexts.Length; i++)
                if (monthlyTexts[i])
                    monthlyTexts[i].gameObject.SetActive(true);
            for (int i = 0; i < annualTexts.Length; i++)
                if (annualTexts[i])
                    annualTexts[i].gameObject.SetActive(true);
            for (int i = 0; i < lifetimeTexts.Length; i++)
                if (lifetimeTexts[i])
                    lifetimeTexts[i].gameObject.SetActive(true);

            //Turning off the Subscribed Checks
            for (int i = 0; i < monthlySubscribedRT.Length; i++)
            {
                if (monthlySubscribedRT[i] != null)
                    monthlySubscribedRT[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < annualSubscribedRT.Length; i++)
            {
                if (annualSubscribedRT[i] != null)
                    annualSubscribedRT[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < lifetimeSubscribedRT.Length; i++)
            {
                if (lifetimeSubscribedRT[i] != null)
                    lifetimeSubscribedRT[i].gameObject.SetActive(false);
            }

            // 0 monthly, 1 annual, 2 lifetime, -1 none; the loops run in that order and later
            // matches overwrite earlier ones, so if both a yearly and a lifetime flag are 1 the
            // result is 2.
            int activeSubscriptionType = -1;

            for (int i = 0; i < IAP.kSubscriptionMonthList.Length; i++)
            {
                if (PlayerPrefs.GetInt(IAP.kSubscriptionMonthList[i]) == 1)
                    activeSubscriptionType = 0;
            }
            for (int i = 0; i < IAP.kSubscriptionYearList.Length; i++)
            {
                if (PlayerPrefs.GetInt(IAP.kSubscriptionYearList[i]) == 1)
                    activeSubscriptionType = 1;
            }
            for (int i = 0; i < IAP.kSubscriptionLifetimeList.Length; i++)
            {
                if (PlayerPrefs.GetInt(IAP.kSubscriptionLifetimeList[i]) == 1)
                    activeSubscriptionType = 2;
            }

            // Monthly: hide monthly buy buttons and texts, show its marker, and pass each yearly
            // product id to RemoveLocalSubscriptionIfMatch.
            if (activeSubscriptionType == 0)
            {
                for (int i = 0; i < monthlyButtons.Length; i++)
                    monthlyButtons[i].gameObject.SetActive(false);
                for (int i = 0; i < monthlySubscribedRT.Length; i++)
                    monthlySubscribedRT[i].gameObject.SetActive(true);
                for (int i = 0; i < IAP.kSubscriptionYearList.Length; i++)
                    IAPManager.RemoveLocalSubscriptionIfMatch(IAP.kSubscriptionYearList[i]);
                for (int i = 0; i < monthlyTexts.Length; i++)
                    if (monthlyTexts[i])
                        monthlyTexts[i].gameObject.SetActive(false);
            }
            else if (activeSubscriptionType == 1)
            {
                for (int i = 0; i < annualButtons.Length; i++)
                    annualButtons[i].gameObject.SetActive(false);
                for (int i = 0; i < annualSubscribedRT.Length; i++)
                    annualSubscribedRT[i].gameObject.SetActive(true);
                for (int i = 0; i < IAP.kSubscriptionMonthList.Length; i++)
                    IAPManager.RemoveLocalSubscriptionIfMatch(IAP.kSubscriptionMonthList[i]);
                for (int i = 0; i < annualTexts.Length; i++)
                    if (annualTexts[i])
                        annualTexts[i].gameObject.SetActive(false);
            }
            else if (activeSubscriptionType == 2)
            {
                for (int i = 0; i < lifetimeButtons.Length; i++)
                    lifetimeButtons[i].gameObject.SetActive(false);
                for (int i = 0; i < lifetimeSubscribedRT.Length; i++)
                    lifetimeSubscribedRT[i].gameObject.SetActive(true);
                for (int i = 0; i < monthlyButtons.Length; i++)
                    monthlyButtons[i].gameObject.SetActive(false);
                for (int i = 0; i < annualButtons.Length; i++)
                    annualButtons[i].gameObject.SetActive(false);
                for (int i = 0; i < IAP.kSubscriptionYearList.Length; i++)
                    IAPManager.RemoveLocalSubscriptionIfMatch(IAP.kSubscriptionYearList[i]);
                for (int i = 0; i < IAP.kSubscriptionMonthList.Length; i++)
                    IAPManager.RemoveLocalSubscriptionIfMatch(IAP.kSubscriptionMonthList[i]);
                for (int i = 0; i < lifetimeTexts.Length; i++)
                    if (lifetimeTexts[i])
                        lifetimeTexts[i].gameObject.SetActive(false);
            }

            // Refreshes the trial label, since a purchase may have changed the free_trial_finished
            // flag.
            for (int l = 0; l < freeTrialTexts.Length; l++)
            {
                if (freeTrialTexts[l] != null)
                {
                    freeTrialTexts[l].text = PlayerPrefs.GetInt("free_trial_finished", 0) == 1 ? Polyglot.Localization.Get(kJoinKey) : Polyglot.Localization.Get(kTryNowKey);
                }
            }
        }



        public void OnLocalize()
        {
            ReloadPriceTexts();
        }

        /// <summary>
        /// Rebuilds every price text from the store's localized prices; info texts are emptied
        /// first.
        /// </summary>
        private void ReloadPriceTexts()
        {
            ConsoleProDebug.LogToFilter("Setting localized prices ui text", "IAP");

            for (int i = 0; i < infoTexts.Length; i++)
            {
                infoTexts[i].text = string.Empty;
            }

            Text currentText;

            // Gets the price string for the monthly product, with fallbackKey passed as the
            // fallback value.
            string monthlyPriceString = IAPManager.Instance.GetLocalizedProductPriceString("jalrito_sub_monthly2", fallbackKey);
            StringBuilder monthlyPriceStringBuilder = new StringBuilder();
            for (int i = 0; i < monthlyTexts.Length; i++)
            {
                currentText = monthlyTexts[i];
                if (currentText)
                {
                    monthlyPriceStringBuilder.Append(currentText.text);

                    // Text written as [KEY] is read as a localization key: the brackets are
                    // stripped and the text becomes the localized string before the price replaces
                    // priceKey, e.g. "[MONTHLY]" becomes its translation with the price inserted.
                    // This check reads the first character, so each text must be non-empty.
                    if (currentText.text[0] == '[' && currentText.text[currentText.text.Length - 1] == ']')
                    {
                        monthlyPriceStringBuilder.Remove(0, 1);
                        monthlyPriceStringBuilder.Remove(monthlyPriceStringBuilder.Length - 1, 1);
                        monthlyPriceStringBuilder = new StringBuilder(Polyglot.Localization.Get(monthlyPriceStringBuilder.ToString()));
                    }

                    monthlyPriceStringBuilder.Replace(priceKey, monthlyPriceString);
                    monthlyTexts[i].text = monthlyPriceStringBuilder.ToString();
                    // Emptied so the next text starts from a blank builder.
                    monthlyPriceStringBuilder.Remove(0, monthlyPriceStringBuilder.Length);
                }
            }
            currentText = null;

            // Lifetime texts are not bracket-expanded; priceKey is replaced in their current text
            // directly.
            string lifetimePriceString = IAPManager.Instance.GetLocalizedProductPriceString("jalrito_lifetime1", fallbackKey);

            for (int i = 0; i < lifetimeTexts.Length; i++)
            {
                if (lifetimeTexts[i])
                    lifetimeTexts[i].text = lifetimeTexts[i].text.Replace(priceKey, lifetimePriceString);
            }

            // Annual texts reuse the monthly builder and get the full yearly price at
            // annualPriceTotalKey; priceKey is left for the per-month figure added below.
            string yearlyPriceString = IAPManager.Instance.GetLocalizedProductPriceString("jalrito_sub_year2", fallbackKey);
            for (int i = 0; i < annualTexts.Length; i++)
            {
                currentText = annualTexts[i];
                if (currentText)
                {
                    monthlyPriceStringBuilder.Append(currentText.text);

                    if (currentText.text[0] == '[' && currentText.text[currentText.text.Length - 1] == ']')
                    {
                        monthlyPriceStringBuilder.Remove(0, 1);
                        monthlyPriceStringBuilder.Remove(monthlyPriceStringBuilder.Length - 1, 1);
                        monthlyPriceStringBuilder = new StringBuilder(Polyglot.Localization.Get(monthlyPriceStringBuilder.ToString()));
                    }

                    monthlyPriceStringBuilder.Replace(annualPriceTotalKey, yearlyPriceString);
                    annualTexts[i].text = monthlyPriceStringBuilder.ToString();
                    monthlyPriceStringBuilder.Remove(0, monthlyPriceStringBuilder.Length);
                }
            }

            // The per-month figure is only written when the store reports a positive yearly price.
            double yearlyPrice = (double)IAPManager.Instance.GetLocalizedProductPriceDecimal("jalrito_sub_year2");
            if (yearlyPrice > 0)
            {
                bool isSymbolBeforePrice = IAPManager.Instance.CurrencySymbolPositionedBeforePrice(yearlyPriceString);
                string symbol = IAPManager.Instance.GetCurrencySymbolFromString(yearlyPriceString);
                // The per-month figure is cut to its first four characters, not rounded, e.g.
                // 29.99 / 12 = 2.49916... gives "2.49", and 120 / 12 gives "10"; the currency
                // symbol is placed before or after it to match the yearly price string.
                string monthlyPriceValue = (yearlyPrice / 12).ToString();
                string monthlyPriceTag = monthlyPriceValue.Substring(0, System.Math.Min(4, monthlyPriceValue.Length));

                for (int i = 0; i < annualTexts.Length; i++)
                    if (annualTexts[i])
                        annualTexts[i].text = annualTexts[i].text.Replace(priceKey, isSymbolBeforePrice ? symbol + monthlyPriceTag : monthlyPriceTag + symbol);
            }
        }

        /// <summary>
        /// Each purchase needs both IAP singletons and then waits for the parental calculator to
        /// pass before calling the matching IAPCarCityWorld buy method.
        /// </summary>
        private void BuyMonthlySubscription()
        {
            if (!HasIAPInstance())
                return;

            UIManager.ParentsVerificationTools.OpenCalculator(Singleton<IAPCarCityWorld>.Instance.BuySubscribeMonthly, null);
        }

        private void BuyAnnualSubscription()
        {
            if (!HasIAPInstance())
                return;

            UIManager.ParentsVerificationTools.OpenCalculator(Singleton<IAPCarCityWorld>.Instance.BuySubscribeAnnual, null);
        }

        private void BuyLifetimeSubscription()
        {
            if (!HasIAPInstance())
                return;

            UIManager.ParentsVerificationTools.OpenCalculator(Singleton<IAPCarCityWorld>.Instance.BuySubscribeLifetime, null);
        }

        /// <summary>
        /// Logs the parents click, then opens the policy only after the calculator is solved.
        /// </summary>
        private void OpenPrivacyPolicy()
        {
            if (!UIManagerInstance())
                return;

            GAManager.LogForParentsClick("privacypolicy");
            UIManager.ParentsVerificationTools.OpenCalculator(OpenPrivacyPolicyWithoutVerif, null);
        }

        /// <summary>
        /// Runs after verification, so it opens the page directly.
        /// </summary>
        private void OpenPrivacyPolicyWithoutVerif()
        {
            UIManager.OpenPrivacyPolicy(false);
        }

        private void OpenTermsOfUse()
        {
            if (!UIManagerInstance())
                return;

            GAManager.LogForParentsClick("termsofuse");
            UIManager.ParentsVerificationTools.OpenCalculator(OpenTermsOfUseWithoutVerif, null);
        }

        private void OpenTermsOfUseWithoutVerif()
        {
            UIManager.OpenTermsOfUse(false);
        }

        /// <summary>
        /// Same flow as privacy policy: log the click, then open the web page after the calculator.
        /// </summary>
        private void OpenLearnMore()
        {
            if (!UIManagerInstance())
                return;

            GAManager.LogForParentsClick("learnmore");
            UIManager.ParentsVerificationTools.OpenCalculator(() => UIManager.OpenURL("https://kids-studio.example/", false), null);
        }

        /// <summary>
        /// Restore runs at once, with no parental check or IAP instance check.
        /// </summary>
        private void RestorePurchases()
        {
            IAPManager.Instance.RestorePurchases();
        }

        /// <summary>
        /// True only when both the IAPManager and IAPCarCityWorld instances exist.
        /// </summary>
        private bool HasIAPInstance()
        {
            return IAPManager.Instance != null && IAPCarCityWorld.Instance != null;
        }
    }
}
