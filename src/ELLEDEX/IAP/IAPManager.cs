/*
 * Wraps Unity IAP for the app: InitializeStore takes an IIapAppHandler, lets it register products
 * on the configuration builder, and starts UnityPurchasing with this object as the store listener.
 * OnInitialized stores the controller and extensions, reads subscription receipts into
 * SubscriptionReceiptInfo records that are encrypted to local files, and fires one-shot static
 * callbacks. Purchases start in BuyProductWithID and end in ProcessPurchase or OnPurchaseFailed;
 * receipts are validated on Google Play and Apple platforms before the handler, static callbacks
 * and priority-ordered listeners are told. Shared flags tie purchase, restore and popup timing
 * together, and the price helpers format store prices by currency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;
using static ELLEDEX.UIManager;
using ELLEDEX.Interfaces;

namespace ELLEDEX.IAP
{
    public class IAPManager : Singleton<IAPManager>, IStoreListener
    {
        /// <summary>
        /// Plain serializable snapshot of one subscription's state, stored as encrypted JSON in a
        /// per-product ".data" file. The long file-time fields carry the dates, since Unity's
        /// JsonUtility does not serialize DateTime or TimeSpan members.
        /// </summary>
        [Serializable]
        public class SubscriptionReceiptInfo
        {
            public string productId;
            public bool isSubscribed;
            public bool isExpired;
            public bool isCancelled;
            public bool isFreeTrial;
            public bool isAutoRenewing;
            public DateTime finishDateTime;
            public DateTime nowDateTime;
            public long nowDateFileTime;
            public TimeSpan remainingTime;
            public long finishDateFileTime;

            /// <summary>
            /// Parameterless constructor starts a record as subscribed and with every other status
            /// flag false; the date fields keep their defaults.
            /// </summary>
            public SubscriptionReceiptInfo()
            {
                isSubscribed = true;
                isExpired = false;
                isCancelled = false;
                isFreeTrial = false;
                isAutoRenewing = false;
            }

            /// <summary>
            /// Copies each Result flag as a bool, where only Result.True gives true, so
            /// Result.False and Result.Unsupported both become false.
            /// </summary>
            public SubscriptionReceiptInfo(SubscriptionInfo si)
            {
                productId = si.getProductId();
                isSubscribed = si.isSubscribed() == Result.True;
                isExpired = si.isExpired() == Result.True;
                isCancelled = si.isCancelled() == Result.True;
                isFreeTrial = si.isFreeTrial() == Result.True;
                isAutoRenewing = si.isAutoRenewing() == Result.True;
                remainingTime = si.getRemainingTime();
                nowDateTime = DateTime.Now;
                nowDateFileTime = nowDateTime.ToFileTime();
                // The finish date is computed from the local clock, not read from the receipt: a
                // remaining time of 10 days captured now gives a finish 10 days from now.
                finishDateTime = nowDateTime;
                finishDateTime = finishDateTime.Add(remainingTime);
                ConsoleProDebug.LogToFilter("Saved Finish date time to: " + finishDateTime.ToLongDateString(), "IAP");

                // ToFileTime turns the local time into a UTC count of 100-nanosecond ticks since
                // 1601, a number that survives the JSON round trip.
                finishDateFileTime = finishDateTime.ToFileTime();
            }
        }

        /// <summary>
        /// Static and lazily created, so listeners can register before any instance exists; kept
        /// sorted by OnProductBoughtPriority on every add.
        /// </summary>
        private static List<IIapOnProductBoughtListener> m_onProductBoughtListeners;
        private IStoreController m_Controller;
        private IAppleExtensions m_AppleExtensions;
        private IGooglePlayStoreExtensions m_GooglePlayStoreExtensions;

        /// <summary>
        /// Only true on an Android device whose standard module reports Google Play; together with
        /// the Apple platform checks it decides whether ProcessPurchase validates receipts.
        /// </summary>
        private bool m_IsGooglePlayStoreSelected;
        private bool m_IsSamsungAppsStoreSelected;
        private bool m_IsCloudMoolahStoreSelected;
        private bool m_IsUnityChannelSelected;
        private bool m_FetchReceiptPayloadOnPurchase;

        /// <summary>
        /// Set by BuyProductWithID and cleared only by ProcessPurchase or OnPurchaseFailed; while
        /// it is set, new purchases are refused and Update runs the popup timeout.
        /// </summary>
        private bool m_PurchaseInProgress;

        private CrossPlatformValidator validator;
        /// <summary>
        /// True from InitializeStore until three seconds after OnInitialized, so purchases the
        /// store replays at startup do not open the "bought" popup.
        /// </summary>
        public bool firstRestauration;

        /// <summary>
        /// Static one-shot and multi-use hooks for other code; the initialized,
        /// initialization-failed, not-found and canceled hooks are set to null after they fire, so
        /// subscribers must register again for each event.
        /// </summary>
        public static UnityAction<Product> OnProductBoughtCallbackProduct;
        public static UnityAction<string, string> OnProductCanceledCallback;
        public static UnityAction OnPurchaserInitialized;
        public static UnityAction OnPurchaserInitializationFailed;
        public static UnityAction<List<SubscriptionReceiptInfo>> OnSubscriptionsFound;
        public static UnityAction OnSubscriptionsNOTFound;

        public static UnityAction<bool> OnProductRecuperated;

        /// <summary>
        /// Filled only during OnInitialized and set to null at its end.
        /// </summary>
        public List<SubscriptionReceiptInfo> subscriptionsInfo = new List<SubscriptionReceiptInfo>();

        /// <summary>
        /// Seconds spent waiting on the current purchase, compared against the 60 second timeout in
        /// Update.
        /// </summary>
        private float m_purchasingTimer = 0f;
        private bool m_closedPurchasingMango = false;

        /// <summary>
        /// recuperatingProduct marks a user-started restore; recuperatedProductFound holds the
        /// handler's answer for the latest bought or restored product and decides which restore
        /// popup appears.
        /// </summary>
        private bool recuperatingProduct = false;
        private bool recuperatedProductFound = false;

        public IIapAppHandler IAPHandler { get; private set; }
        
        void Start()
        {
        }

        /// <summary>
        /// Call this method to configure and start IAP module
        /// </summary>
        /// <param name="handler"></param>
        public void InitializeStore(IIapAppHandler handler)
        {
            // Once a controller exists a second call is ignored, so the handler given first stays
            // in use.
            if (IsInitialized())
            {
                return;
            }

            if (handler == null)
            {
                Debug.LogError("IAP handler is null!");
                return;
            }

            // The handler must be set before AddProductsToBuilder, which asks it to register the
            // products.
            IAPHandler = handler;

            firstRestauration = true;

            var m_StandardPurchasingModule = StandardPurchasingModule.Instance();

            var builder = ConfigurationBuilder.Instance(m_StandardPurchasingModule);

            // Cloud Moolah, Unity Channel and Samsung are fixed to false here, so only the Google
            // Play and platform checks affect validation and the button helpers.
            m_IsGooglePlayStoreSelected = Application.platform == RuntimePlatform.Android && m_StandardPurchasingModule.appStore == AppStore.GooglePlay;
            m_IsCloudMoolahStoreSelected = false;
            m_IsUnityChannelSelected = false;

            //setting up the store
            if(Singleton<IAPManager>.Instance.IAPHandler != null)
            {
                AddProductsToBuilder(builder);
            }
            else
            {
                Debug.LogError("IAP is Empty!!!!");
            }

            m_IsSamsungAppsStoreSelected = false;

            // Apple promotional purchases are held by the interceptor and resumed in
            // ContinuePromotionalPurchases after a one second delay.
            builder.Configure<IAppleConfiguration>().SetApplePromotionalPurchaseInterceptorCallback(OnPromotionalPurchase);
            ConsoleProDebug.LogToFilter("Apple promotional purchase interceptor callback set", "IAP");

            string androidBundleId = Application.identifier;

            // The validator checks receipts against the generated Google Play, Apple and Unity
            // Channel tangle data, and uses the app identifier as the bundle id.
            validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), UnityChannelTangle.Data(), androidBundleId);
            
            //init the store
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Timeout for the waiting popup: after more than 60 seconds of frames with a purchase
        /// pending, the popup is closed once. m_PurchaseInProgress stays true, so new purchases are
        /// still refused until the store answers.
        /// </summary>
        private void Update()
        {
            if (m_PurchaseInProgress && !m_closedPurchasingMango)
            {
                m_purchasingTimer += Time.deltaTime;
                if (m_purchasingTimer > 60f)
                {
                    PopupTools.CloseWaitingMango(null);
                    m_closedPurchasingMango = true;
                    m_purchasingTimer = 0f;
                }
            }
        }

	   /// <summary>
        /// Add item callback.
        /// </summary>
        /// <param name="listener"></param>
        public static void AddOnProductBoughtListener(IIapOnProductBoughtListener listener)
        {
            // A null listener is ignored; duplicates are dropped by reference equality through
            // Contains.
            if(listener == null)
            {
                return;
            }
            if (m_onProductBoughtListeners == null)
            {
                m_onProductBoughtListeners = new List<IIapOnProductBoughtListener>();
            }

            if (!m_onProductBoughtListeners.Contains(listener))
            {
                m_onProductBoughtListeners.Add(listener);
                // Re-sorting on every add keeps InvokeOnProductBoughtLiseners walking listeners
                // from lowest to highest priority value.
                OrderOnProductBoughtListeners();
            }
        }

        /// <summary>
        /// Removal needs no re-sort because taking an item out of a sorted list leaves it sorted;
        /// unknown or null listeners are ignored.
        /// </summary>
        public static void RemoveOnProductBoughtListener(IIapOnProductBoughtListener listener)
        {
            if (listener == null)
            {
                return;
            }

            if (m_onProductBoughtListeners != null)
            {
                if (m_onProductBoughtListeners.Contains(listener))
                {
                    m_onProductBoughtListeners.Remove(listener);
                }
            }
        }

        /// <summary>
        /// Before a handler is set, the user counts as PremiumUser, so early callers see premium
        /// access until InitializeStore has run with a handler.
        /// </summary>
        public static TypeOfUser GetTypeOfUser()
        {
            if (Singleton<IAPManager>.Instance && Singleton<IAPManager>.Instance.IAPHandler != null)
            {
                var result = Singleton<IAPManager>.Instance.IAPHandler.GetTypeOfUser();
                ConsoleProDebug.LogToFilter("Requested Type Of User IAP: " + result.ToString(), "IAP");
                return result;
            }
            
            ConsoleProDebug.LogToFilter("Requested Type Of User BEFORE IAP Initialization. NO IAP Type set to: Premium User", "IAP");
            return TypeOfUser.PremiumUser;
        }

        /// <summary>
        /// Any type other than FREE counts as premium, including the PremiumUser default returned
        /// before initialization.
        /// </summary>
        public static bool IsPremiumUser()
        {
            return GetTypeOfUser() != TypeOfUser.FREE;
        }

        /// <summary>
        /// Deletes the cached receipt file named by the subscription id plus ".data" under the
        /// persistent data path; it does nothing when the file is absent.
        /// </summary>
        public static void RemoveLocalSubscriptionIfMatch(string subsId)
        {
            string fileName = subsId + ".data";
            string filePath = Constants.LocalUrls.PersistentDataPath + fileName;

            if (File.Exists(filePath))
            {
                DebugIAPCarCityWorldCanvas.LogText("Removing subscription local file: " + subsId);
                File.Delete(filePath);
            }
        }
        
        /// <summary>
        /// Returns null when the file is missing or empty; otherwise decrypts with StringCipher and
        /// parses the JSON written by SaveLocalSubscriptionReceipt, so both methods must use the
        /// same cipher and file naming.
        /// </summary>
        public SubscriptionReceiptInfo GetLocalSubscription(string subsProductId)
        {
            string fileName = subsProductId + ".data";

            string filePath = Constants.LocalUrls.PersistentDataPath + fileName;

            if (File.Exists(filePath))
            {
                string encryptedJsonString = File.ReadAllText(filePath);

                if (!string.IsNullOrEmpty(encryptedJsonString))
                {
                    DebugIAPCarCityWorldCanvas.LogText("found local subscription: " + subsProductId);

                    string decryptedJsonData = StringCipher.Decrypt(encryptedJsonString);

                    SubscriptionReceiptInfo sri = JsonUtility.FromJson<SubscriptionReceiptInfo>(decryptedJsonData);

                    return sri;
                }
            }

            return null;
        }

        public void SaveLocalSubscriptionReceipt(SubscriptionReceiptInfo sri)
        {
            // A record without a product id would have no file name, so it is skipped; an existing
            // file for the same product is overwritten.
            if (sri != null && !string.IsNullOrEmpty(sri.productId))
            {
                string jsonString = JsonUtility.ToJson(sri);

                string encryptedJsonString = StringCipher.Encrypt(jsonString);

                string fileName = sri.productId + ".data";
                File.WriteAllText(Constants.LocalUrls.PersistentDataPath + fileName, encryptedJsonString);
            }
        }

        //
        // --- IStoreListener
        //
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            ConsoleProDebug.LogToFilter("IAP Initialized. Calling callback function!", "IAP");
            // Overall Purchasing system, configured with products for this application.
            m_Controller = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
            // Both extensions are fetched whatever the platform. Later calls such as
            // RestorePurchases and ContinuePromotionalPurchases rely on m_AppleExtensions being
            // set here.
            m_GooglePlayStoreExtensions = extensions.GetExtension<IGooglePlayStoreExtensions>();

            // Starts the three second window after which firstRestauration turns false and bought
            // popups may appear.
            StartCoroutine(SetRestoringFalse(3f));

            m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
            // Maps store-specific ids to introductory price JSON; SubscriptionManager receives
            // null when a product has no entry.
            var dict = m_AppleExtensions.GetIntroductoryPriceDictionary();
            foreach (var item in controller.products.all)
            {
                if (item.availableToPurchase)
                {
                    ConsoleProDebug.LogToFilter(string.Join(" - ",
                        new[]
                        {
                                item.metadata.localizedTitle,
                                item.metadata.localizedDescription,
                                item.metadata.isoCurrencyCode,
                                item.metadata.localizedPrice.ToString(),
                                item.metadata.localizedPriceString,
                                item.transactionID,
                                item.receipt,
                                "has_receipt:" + item.hasReceipt.ToString()
                        }), "IAP");

                    m_AppleExtensions.SetStorePromotionVisibility(item, AppleStorePromotionVisibility.Show);


                    // A subscription record is made only when the product is purchasable, has a
                    // receipt, is of Subscription type and its receipt passes
                    // checkIfProductIsAvailableForSubscriptionManager; every other case only logs.
                    if (item.receipt != null)
                    {
                        if (item.definition.type == ProductType.Subscription)
                        {
                            if (checkIfProductIsAvailableForSubscriptionManager(item.receipt))
                            {
                                string intro_json = (dict == null || !dict.ContainsKey(item.definition.storeSpecificId)) ? null : dict[item.definition.storeSpecificId];
                                SubscriptionManager p = new SubscriptionManager(item, intro_json);
                                SubscriptionInfo info = p.getSubscriptionInfo();
                                SubscriptionReceiptInfo sri = new SubscriptionReceiptInfo(info);

                                // Each found subscription is both collected for
                                // OnSubscriptionsFound and cached to disk, so GetLocalSubscription
                                // can read it later without the store.
                                subscriptionsInfo.Add(sri);

                                SaveLocalSubscriptionReceipt(sri);

                                ConsoleProDebug.LogToFilter("product id is: " + info.getProductId(), "IAP");
                                ConsoleProDebug.LogToFilter("purchase date is: " + info.getPurchaseDate(), "IAP");
                                ConsoleProDebug.LogToFilter("subscription next billing date is: " + info.getExpireDate(), "IAP");
                                ConsoleProDebug.LogToFilter("is subscribed? " + info.isSubscribed().ToString(), "IAP");
                                ConsoleProDebug.LogToFilter("is expired? " + info.isExpired().ToString(), "IAP");
                                ConsoleProDebug.LogToFilter("is cancelled? " + info.isCancelled(), "IAP");
                                ConsoleProDebug.LogToFilter("product is in free trial peroid? " + info.isFreeTrial(), "IAP");
                                ConsoleProDebug.LogToFilter("product is auto renewing? " + info.isAutoRenewing(), "IAP");
                                ConsoleProDebug.LogToFilter("subscription remaining valid time until next billing date is: " + info.getRemainingTime(), "IAP");
                                ConsoleProDebug.LogToFilter("is this product in introductory price period? " + info.isIntroductoryPricePeriod(), "IAP");
                                ConsoleProDebug.LogToFilter("the product introductory localized price is: " + info.getIntroductoryPrice(), "IAP");
                                ConsoleProDebug.LogToFilter("the product introductory price period is: " + info.getIntroductoryPricePeriod(), "IAP");
                                ConsoleProDebug.LogToFilter("the number of product introductory price period cycles is: " + info.getIntroductoryPricePeriodCycles(), "IAP");
                            }
                            else
                            {
                                ConsoleProDebug.LogToFilter(item.definition.id + ": this product is not available for SubscriptionManager class, only products that are purchase by 1.19+ SDK can use this class.", "IAP");
                            }
                        }
                        else
                        {
                            ConsoleProDebug.LogToFilter(item.definition.id + ": the product is not a subscription product", "IAP");
                        }
                    }
                    else
                    {
                        ConsoleProDebug.LogToFilter(item.definition.id + ": no receipt found for product", "IAP");
                    }
                }
            }

            // The initialized hook fires once and is then cleared, so a later initialization does
            // not reach the same subscribers again.
            if(OnPurchaserInitialized != null)
            {
                OnPurchaserInitialized();
                ConsoleProDebug.LogToFilter("Callback function called!", "IAP");
                OnPurchaserInitialized = null;
            }

            // OnSubscriptionsFound is not cleared after firing; the not-found hook is skipped in
            // the editor and cleared after it fires.
            if (subscriptionsInfo != null && subscriptionsInfo.Count > 0 && OnSubscriptionsFound != null)
            {
                DebugIAPCarCityWorldCanvas.LogText("Subscription found!");
                OnSubscriptionsFound(subscriptionsInfo);
            }
            else
            {
                if (!Application.isEditor && OnSubscriptionsNOTFound != null)
                {
                    DebugIAPCarCityWorldCanvas.LogText("Subscription not found!");
                    OnSubscriptionsNOTFound();
                    OnSubscriptionsNOTFound = null;
                }
            }
            // Subscribers must copy what they need during the callback, since the field is set to
            // null here.
            subscriptionsInfo = null;
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            ConsoleProDebug.LogToFilter("Purchase OK: " + e.purchasedProduct.definition.id, "IAP");
            ConsoleProDebug.LogToFilter("Receipt: " + e.purchasedProduct.receipt, "IAP");

            // The pending state is cleared before validation, so even a rejected receipt ends the
            // purchase and resets the popup timer.
            m_PurchaseInProgress = false;

            m_closedPurchasingMango = false;
            m_purchasingTimer = 0f;

            ConsoleProDebug.LogToFilter("Validating receipts!", "IAP");

            // The && binds tighter than ||, so validation runs on Google Play, or when Unity
            // Channel is selected with payload fetching, or on iPhone, macOS and tvOS players;
            // other stores skip straight to granting the product.
            if (m_IsGooglePlayStoreSelected ||
               (m_IsUnityChannelSelected && m_FetchReceiptPayloadOnPurchase ||
                Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.tvOS))
            {
                try
                {
                    // Validate throws IAPSecurityException for a receipt that fails the check;
                    // otherwise it returns every purchase receipt inside, which are only logged
                    // here.
                    var result = validator.Validate(e.purchasedProduct.receipt);
                    ConsoleProDebug.LogToFilter("Receipt is valid. Contents:", "IAP");
                    foreach (IPurchaseReceipt productReceipt in result)
                    {
                        ConsoleProDebug.LogToFilter(productReceipt.productID, "IAP");
                        ConsoleProDebug.LogToFilter(productReceipt.purchaseDate.ToString(), "IAP");
                        ConsoleProDebug.LogToFilter(productReceipt.transactionID, "IAP");

                        GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                        if (null != google)
                        {
                            ConsoleProDebug.LogToFilter(google.purchaseState.ToString(), "IAP");
                            ConsoleProDebug.LogToFilter(google.purchaseToken, "IAP");
                        }

                        UnityChannelReceipt unity = productReceipt as UnityChannelReceipt;
                        if (null != unity)
                        {
                            ConsoleProDebug.LogToFilter(unity.productID, "IAP");
                            ConsoleProDebug.LogToFilter(unity.purchaseDate.ToString(), "IAP");
                            ConsoleProDebug.LogToFilter(unity.transactionID, "IAP");
                        }

                        AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
                        if (null != apple)
                        {
                            ConsoleProDebug.LogToFilter(apple.originalTransactionIdentifier, "IAP");
                            ConsoleProDebug.LogToFilter(apple.subscriptionExpirationDate.ToString(), "IAP");
                            ConsoleProDebug.LogToFilter(apple.cancellationDate.ToString(), "IAP");
                            ConsoleProDebug.LogToFilter(apple.quantity.ToString(), "IAP");
                        }
                    }
                }
                catch (IAPSecurityException ex)
                {
                    ConsoleProDebug.LogToFilter("Invalid receipt, not unlocking content. " + ex, "IAP");
                    // Returning Complete tells Unity IAP the transaction is finished, so a
                    // rejected receipt is not delivered again and no content is granted.
                    return PurchaseProcessingResult.Complete;
                }
            }

            OnProductBoughtComplete(e.purchasedProduct);

            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Grants a product: marks it in PlayerPrefs under its id with value 1, then informs the
        /// static callback, the handler and the ordered listeners in that order.
        /// </summary>
        private void OnProductBoughtComplete(Product p)
        {
            ConsoleProDebug.LogToFilter("Product bought successfully: " + p.definition.id, "IAP");
            DebugIAPCarCityWorldCanvas.LogText("Product bought: " + p.definition.id);

            // Reset first so a handler returning false leaves the flag false; during a restore
            // with several products the last product decides the flag.
            recuperatedProductFound = false;

            PlayerPrefs.SetInt(p.definition.id, 1);

            if (OnProductBoughtCallbackProduct != null)
            {
                OnProductBoughtCallbackProduct(p);
            }

            if (IAPHandler != null)
            {
                // The handler's return value decides both the bought popup here and the found or
                // not-found popup at the end of a restore.
                recuperatedProductFound = IAPHandler.OnProductBoughtComplete(p);
            }

            InvokeOnProductBoughtLiseners(p.definition.id);

            // ShowPopupsForProductBought further suppresses the popup during the startup window
            // and during a user restore.
            if(recuperatedProductFound)
                ShowPopupsForProductBought();
        }
        
        /// <summary>
        /// Informs the handler and the one-shot cancel callback, opens the not-bought panel, then
        /// clears the pending state so BuyProductWithID accepts a new purchase.
        /// </summary>
        public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
        {
            ConsoleProDebug.LogToFilter("Purchase failed: " + item.definition.id + ", reason: " + r.ToString(), "IAP");
            
            if(IAPHandler != null)
            {
                IAPHandler.OnPurchaseFailed(item, r);
            }

            if (OnProductCanceledCallback != null)
            {
                OnProductCanceledCallback(item.definition.id, r.ToString());
            }

            // Cleared even when it was null, so a cancel subscriber hears about at most one
            // failure.
            OnProductCanceledCallback = null;

            PopupTools.OpenProductNotBoughtPanel();
            
            m_PurchaseInProgress = false;
            
            m_closedPurchasingMango = false;
            m_purchasingTimer = 0f;
        }

        //
        // --- IStoreListener
        //
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            ConsoleProDebug.LogToFilter("Billing failed to initialize!", "IAP");
            // Only three reasons get a specific log line; any other reason is reported just by the
            // general message above.
            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                    ConsoleProDebug.LogToFilter("ERROR IAP NOT INIT: Is your App correctly uploaded on the relevant publisher console?", "IAP");
                    break;
                case InitializationFailureReason.PurchasingUnavailable:
                    // Ask the user if billing is disabled in device settings.
                    ConsoleProDebug.LogToFilter("ERROR IAP NOT INIT: Billing disabled!", "IAP");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    // Developer configuration error; check product metadata.
                    ConsoleProDebug.LogToFilter("ERROR IAP NOT INIT: No products available for purchase!", "IAP");
                    break;
            }

            // The failure hook fires once and is cleared, like the success hook in OnInitialized.
            if (OnPurchaserInitializationFailed != null)
            {
                OnPurchaserInitializationFailed();
                OnPurchaserInitializationFailed = null;
            }
        }

        /// <summary>
        /// Callback for the Apple restore. A failed restore clears recuperatingProduct, which
        /// forces the not-recuperated popup; on success the popup depends on what ProcessPurchase
        /// found for the replayed transactions.
        /// </summary>
        private void OnTransactionsRestored(bool success)
        {
            if (!success)
            {
                recuperatingProduct = false;
            }
            ConsoleProDebug.LogToFilter("RestorePurchases continuing: " + success + ". If no further messages, no purchases available to restore.", "IAP");
            ConsoleProDebug.LogToFilter("...RestorePurchases ended", "IAP");

            StartCoroutine(OnProductRecuperatedCR());
        }

        /// <summary>
        /// The handler and OnProductRecuperated hear the found flag at once; the 1.76 second wait
        /// comes before the popup is picked, and both restore flags are reset at the end.
        /// </summary>
        private IEnumerator OnProductRecuperatedCR()
        {
            ConsoleProDebug.LogToFilter("calling OnProductRecuperated", "IAP");
            if (IAPHandler != null)
            {
                IAPHandler.OnProductRecuperated();
            }

            if (OnProductRecuperated != null)
            {
                OnProductRecuperated(recuperatedProductFound);
            }
            yield return new WaitForSeconds(1.76f);

            // The recuperated popup needs both a user-started restore still marked active and a
            // product the handler accepted.
            if (recuperatingProduct && recuperatedProductFound)
            {
                ConsoleProDebug.LogToFilter("something bought found", "IAP");
                PopupTools.OpenProductRecuperated();
            }
            else
            {
                ConsoleProDebug.LogToFilter("nothing bought found", "IAP");
                PopupTools.OpenProductNotRecuperated();
            }

            recuperatingProduct = false;
            recuperatedProductFound = false;
        }

        private void OnDeferred(Product item)
        {
            ConsoleProDebug.LogToFilter("Purchase deferred: " + item.definition.id, "IAP");
        }

        /// <summary>
        /// Called by the interceptor set in InitializeStore instead of starting the promotional
        /// purchase at once.
        /// </summary>
        private void OnPromotionalPurchase(Product item)
        {
            ConsoleProDebug.LogToFilter("Attempted promotional purchase: " + item.definition.id, "IAP");
            // Promotional purchase has been detected.
            StartCoroutine(ContinuePromotionalPurchases());
        }
        // Use this call to continue previously initiated promotional purchases.
        // Even if you don't have promotional purchases, calling this method doesn't cause any issues.
        // If no promotional purchases are pending, or if you don't need to show additional custom UI,
        // this method call is ignored.
        private IEnumerator ContinuePromotionalPurchases()
        {
            ConsoleProDebug.LogToFilter("Continuing promotional purchases in 1 seconds", "IAP");
            yield return new WaitForSeconds(1);
            ConsoleProDebug.LogToFilter("Continuing promotional purchases now", "IAP");
            // Needs OnInitialized to have set m_AppleExtensions before the one second wait ends.
            m_AppleExtensions.ContinuePromotionalPurchases();
        }

        /// <summary>
        /// Add products to the builder
        /// </summary>
        /// <param name="builder"> builder of Configuration type</param>
        private void AddProductsToBuilder(ConfigurationBuilder builder)
        {
            ConsoleProDebug.LogToFilter("Adding products to builder", "IAP");
            ConsoleProDebug.LogToFilter("IAP handler is"+ IAPHandler, "IAP");

            if(IAPHandler != null)
            {
                // The handler decides which products, ids and types the store is configured with.
                IAPHandler.AddProductsToBuilder(builder);
            } else {
                Debug.LogError("No IAP handler assigned!!");
            }
        }

        /// <summary>
        /// Start to buy the product with corresponding product ID
        /// </summary>
        /// <param name="productID"></param>
        public void BuyProductWithID(string productID)
        {
            // The guards run in order and each one rejects by opening the not-bought panel: a
            // pending purchase, an uninitialized store, then an unknown product id.
            if (m_PurchaseInProgress == true)
            {
                ConsoleProDebug.LogToFilter("Please wait, purchase in progress", "IAP");
                PopupTools.OpenProductNotBoughtPanel();
                return;
            }

            if (m_Controller == null)
            {
                ConsoleProDebug.LogToFilter("Purchasing is not initialized", "IAP");
                PopupTools.OpenProductNotBoughtPanel();
                return;
            }

            if (m_Controller.products.WithID(productID) == null)
            {
                ConsoleProDebug.LogToFilter("No product has id " + productID, "IAP");
                PopupTools.OpenProductNotBoughtPanel();
                return;
            }

            // The flag is set and the waiting popup opened before the store call, so a result
            // arriving in the same frame still clears them.
            m_PurchaseInProgress = true;
            PopupTools.OpenWaitingMango(true);
            ConsoleProDebug.LogToFilter("Initiating Purchase for Product: " + productID, "IAP");
            m_Controller.InitiatePurchase(m_Controller.products.WithID(productID));
        }

        /// <summary>
        /// Call this method when a purchase is successful
        /// </summary>
        public void ShowPopupsForProductBought()
        {
            // Skips the popup during the three second startup window and during a user restore,
            // where OnProductRecuperatedCR opens its own popup.
            if (!firstRestauration && !recuperatingProduct)
            {
                StartCoroutine(OpenProductBoughtAfterTime(1f));
            }
        }

        private IEnumerator OpenProductBoughtAfterTime(float time)
        {
            yield return new WaitForSeconds(time);
            PopupTools.OpenProductBoughtPanel();
        }

        /// <summary>
        /// Purchase restoration ios only
        /// </summary>
        public void RestorePurchases()
        {
            ConsoleProDebug.LogToFilter("recuperate product button clicked", "IAP");

            PopupTools.OpenWaitingMango(true);
            recuperatingProduct = true;
            recuperatedProductFound = false;

            m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);
        }

        public void Login()
        {
        }

        /// <summary>
        /// With Unity Channel fixed to false in InitializeStore, this only logs and returns.
        /// </summary>
        public void ValidateReceipt()
        {
            if (m_IsUnityChannelSelected == false)
            {
                Debug.Log("Remote purchase validation is only supported for the Xiaomi store");
                return;
            }
        }

        private void UpdateProductPendingUI(Product p, int secondsRemaining)
        {
            Debug.Log("pending time, seconds remaining: " + secondsRemaining.ToString());
        }

        /// <summary>
        /// Instance check: true once this object's OnInitialized has stored a controller.
        /// </summary>
        public bool IsInitialized()
        {
            return Singleton<IAPManager>.Instance != null && m_Controller != null;
        }

        /// <summary>
        /// Static form that checks the controller of the Singleton instance, for callers without a
        /// reference.
        /// </summary>
        public static bool PurchaserIsInitialized()
        {
            return Singleton<IAPManager>.Instance != null && Singleton<IAPManager>.Instance.m_Controller != null;
        }

        /// <summary>
        /// Decodes the Unity receipt wrapper, which must hold Store and Payload. For GooglePlay the
        /// payload's json field must contain a developerPayload whose JSON has both is_free_trial
        /// and has_introductory_price_trial; AppleAppStore, AmazonApps and MacAppStore pass without
        /// further checks, and any other store returns false.
        /// </summary>
        private bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
        {
            var receipt_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
            if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload"))
            {
                ConsoleProDebug.LogToFilter("The product receipt does not contain enough information", "IAP");
                return false;
            }
            var store = (string)receipt_wrapper["Store"];
            var payload = (string)receipt_wrapper["Payload"];

            if (payload != null)
            {
                switch (store)
                {
                    case "GooglePlay":
                        var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                        if (!payload_wrapper.ContainsKey("json"))
                        {
                            ConsoleProDebug.LogToFilter("The product receipt does not contain enough information, the 'json' field is missing", "IAP");
                            return false;
                        }
                        var original_json_payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload_wrapper["json"]);
                        if (original_json_payload_wrapper == null || !original_json_payload_wrapper.ContainsKey("developerPayload"))
                        {
                            ConsoleProDebug.LogToFilter("The product receipt does not contain enough information, the 'developerPayload' field is missing", "IAP");
                            return false;
                        }
                        var developerPayloadJSON = (string)original_json_payload_wrapper["developerPayload"];
                        var developerPayload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(developerPayloadJSON);
                        if (developerPayload_wrapper == null || !developerPayload_wrapper.ContainsKey("is_free_trial") || !developerPayload_wrapper.ContainsKey("has_introductory_price_trial"))
                        {
                            ConsoleProDebug.LogToFilter("The product receipt does not contain enough information, the product is not purchased using 1.19 or later", "IAP");
                            return false;
                        }
                        return true;
                    case "AppleAppStore":
                    case "AmazonApps":
                    case "MacAppStore":
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// True on Apple and Windows Store players, plus the Samsung and Cloud Moolah flags, which
        /// InitializeStore sets to false.
        /// </summary>
        bool NeedRestoreButton()
        {
            return (Application.platform == RuntimePlatform.IPhonePlayer ||
               Application.platform == RuntimePlatform.OSXPlayer ||
               Application.platform == RuntimePlatform.tvOS ||
               Application.platform == RuntimePlatform.WSAPlayerX64 ||
               Application.platform == RuntimePlatform.WSAPlayerX86 ||
               Application.platform == RuntimePlatform.WSAPlayerARM ||
               m_IsSamsungAppsStoreSelected ||
               m_IsCloudMoolahStoreSelected);
        }

        /// <summary>
        /// Both button helpers follow the Unity Channel flag, which InitializeStore sets to false.
        /// </summary>
        bool NeedLoginButton()
        {
            return m_IsUnityChannelSelected;
        }

        bool NeedValidateButton()
        {
            return m_IsUnityChannelSelected;
        }

        // For orderden the listeners for listening if product is bought
        private static void OrderOnProductBoughtListeners()
        {
            if (m_onProductBoughtListeners != null)
            {
                if (m_onProductBoughtListeners.Count >= 2)
                {
                    // OrderBy sorts ascending and keeps equal priorities in insertion order; it
                    // builds a new list, so the field is replaced, not changed in place.
                    m_onProductBoughtListeners = m_onProductBoughtListeners.OrderBy(o => o.OnProductBoughtPriority()).ToList();
                }
            }
        }

        // Invoke callbacks from liseners of getting product bought
        private void InvokeOnProductBoughtLiseners(string productId)
        {
            if (m_onProductBoughtListeners != null)
            {
                // Each listener first decides through CallOnProductBought whether it wants the
                // product id; only then is OnProductBought called on it.
                int numListeners = m_onProductBoughtListeners.Count;

                for (int i = 0; i < numListeners; i++)
                {
                    if (m_onProductBoughtListeners[i].CallOnProductBought(productId))
                    {
                        m_onProductBoughtListeners[i].OnProductBought(productId);
                    }
                }
            }
        }

        public Decimal GetLocalizedProductPriceDecimal(string productId)
        {

            // Zero means either the store is not ready or no product matched.
            if (!IsInitialized() || m_Controller.products == null ||
                m_Controller.products.all.Length <= 0)
            {
                ConsoleProDebug.LogToFilter("store not prepared", "IAP");
                return new Decimal(0);
            }

            for (int i = 0; i < m_Controller.products.all.Length; i++)
            {
                if (m_Controller.products.all[i] != null)
                {
                    // Matches by substring, not equality, so the first product in store order
                    // whose id contains productId wins: asking for "coins" would return the price
                    // of "coins_100" if it comes first.
                    if (m_Controller.products.all[i].definition.id.Contains(productId))
                    {
                        return m_Controller.products.all[i].metadata.localizedPrice;
                    }
                }
            }
            return new Decimal(0);

        }

        /// <summary>
        /// Looks up an exact id match, where a later duplicate would override an earlier one. It
        /// formats the price with a culture found from the currency code, and falls back to the
        /// store's own price string when no culture matches. An unknown id or a zero price returns
        /// localizedPriceString, which is fallbackText when no product matched.
        /// </summary>
        public string GetLocalizedProductPriceString(string productId, string fallbackText = "***")
        {

            if (!IsInitialized() || m_Controller.products == null ||
                m_Controller.products.all.Length <= 0)
            {
                return fallbackText;
            }
            var price = new Decimal(0);
            var currencyISOSymbol = string.Empty;
            var localizedPriceString = fallbackText;

            for (int i = 0; i < m_Controller.products.all.Length; i++)
            {
                if (m_Controller.products.all[i] != null)
                {
                    if (m_Controller.products.all[i].definition.id.Equals(productId))
                    {
                        price = m_Controller.products.all[i].metadata.localizedPrice;
                        // In the editor the currency is forced to EUR so the culture lookup has a
                        // real code to work with.
                        currencyISOSymbol = (Application.isEditor ? "EUR" : m_Controller.products.all[i].metadata.isoCurrencyCode);
                        localizedPriceString = m_Controller.products.all[i].metadata.localizedPriceString;

                        ConsoleProDebug.LogToFilter("iso currency code: " + currencyISOSymbol, "Debug");
                    }
                }
            }

            if (price != new Decimal(0))
            {
                var ci = CultureInfoFromCurrencyISO(currencyISOSymbol);

                if (Application.isEditor && ci != null)
                {
                    ConsoleProDebug.LogToFilter("culture info from isoCurrencyCode: " + ci.EnglishName, "Debug");
                }

                if (ci != null)
                {
                    // "C" formats with the culture's currency symbol and decimals; for a price of
                    // 4.99 with a euro culture the symbol and separators follow that culture.
                    return price.ToString("C", ci);
                }

                return localizedPriceString;
            }
            ConsoleProDebug.LogToFilter("not found localized price", "Debug");

            return localizedPriceString;
        }

        public string GetPriceWithCurrencySymbol(Decimal price)
        {
            if (!IsInitialized() || m_Controller.products == null ||
                m_Controller.products.all.Length <= 0)
            {
                Debug.Log("store not prepared");
                return "***";
            }

            // The currency of the first store product is assumed for any price passed in; the
            // editor forces EUR.
            string currencyISOSymbol = Application.isEditor ? "EUR" : m_Controller.products.all[0].metadata.isoCurrencyCode;

            var ci = CultureInfoFromCurrencyISO(currencyISOSymbol);

            if (Application.isEditor && ci != null)
            {
                ConsoleProDebug.LogToFilter("culture info from isoCurrencyCode: " + ci.EnglishName, "Debug");
            }

            if (ci != null)
            {
                return price.ToString("C", ci);
            }

            // With no matching culture the number is returned bare, without any symbol.
            return price.ToString();
        }

        /// <summary>
        /// Returns the first specific culture whose region uses the given ISO code; several
        /// cultures share a currency such as EUR, so the result depends on enumeration order.
        /// Unknown codes return null.
        /// </summary>
        private CultureInfo CultureInfoFromCurrencyISO(string isoCode)
        {
            var Cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            foreach (System.Globalization.CultureInfo ci in Cultures)
            {
                var rg = new System.Globalization.RegionInfo(ci.Name);
                if (rg.ISOCurrencySymbol == isoCode)
                {
                    return ci;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns an empty string before the store is ready and "€" in the editor. Otherwise it
        /// keeps every character of the first product's price string that is not a digit, '.', ','
        /// or a space: "$4.99" gives "$" and "4,99 €" gives "€".
        /// </summary>
        public string GetCurrencySymbol()
        {
            var currencySymbol = string.Empty;

            if (!IsInitialized() || m_Controller.products == null ||
                m_Controller.products.all.Length <= 0)
            {
                return currencySymbol;
            }

            if (Application.isEditor)
            {
                return "€";
            }

            var localizedPriceString = m_Controller.products.all[0].metadata.localizedPriceString;
            for (int i = 0; i < localizedPriceString.Length; i++)
            {
                if (localizedPriceString[i] != '.' &&
                    localizedPriceString[i] != ',' &&
                    localizedPriceString[i] != '1' &&
                    localizedPriceString[i] != '2' &&
                    localizedPriceString[i] != '3' &&
                    localizedPriceString[i] != '4' &&
                    localizedPriceString[i] != '5' &&
                    localizedPriceString[i] != '6' &&
                    localizedPriceString[i] != '7' &&
                    localizedPriceString[i] != '8' &&
                    localizedPriceString[i] != '9' &&
                    localizedPriceString[i] != '0' &&
                    localizedPriceString[i] != ' '
                    )
                {
                    currencySymbol += localizedPriceString[i];
                }
            }
            return currencySymbol;
        }

        // New method for currency Symbol
        public string GetCurrencySymbolFromString(string priceString = null)
        {
            var currencySymbol = string.Empty;

            if (!IsInitialized() || m_Controller.products == null ||
                m_Controller.products.all.Length <= 0)
            {
                return currencySymbol;
            }

            if (Application.isEditor)
            {
                return "€";
            }

            // A caller's string replaces the first product's price string; the character filter is
            // the same as in GetCurrencySymbol.
            var localizedPriceString = (priceString == null) ? m_Controller.products.all[0].metadata.localizedPriceString: priceString;

            Debug.Log("Check priccing !!! : " + localizedPriceString);

            for (int i = 0; i < localizedPriceString.Length; i++)
            {
                if (localizedPriceString[i] != '.' &&
                    localizedPriceString[i] != ',' &&
                    localizedPriceString[i] != '1' &&
                    localizedPriceString[i] != '2' &&
                    localizedPriceString[i] != '3' &&
                    localizedPriceString[i] != '4' &&
                    localizedPriceString[i] != '5' &&
                    localizedPriceString[i] != '6' &&
                    localizedPriceString[i] != '7' &&
                    localizedPriceString[i] != '8' &&
                    localizedPriceString[i] != '9' &&
                    localizedPriceString[i] != '0' &&
                    localizedPriceString[i] != ' '
                    )
                {
                    currencySymbol += localizedPriceString[i];
                }
            }
            return currencySymbol;
        }

        // For estimate if currency symbol is located before price
        public bool CurrencySymbolPositionedBeforePrice(string priceString = null)
        {


            if (!IsInitialized() || m_Controller.products == null ||
                m_Controller.products.all.Length <= 0)
            {
                return true;
            }

            if (Application.isEditor)
            {
                return false;
            }

            var localizedPriceString = (priceString == null) ? m_Controller.products.all[0].metadata.localizedPriceString : priceString;

            Debug.Log("Check priccing !!! : " + localizedPriceString);

            int currencyCharactersEnd = 0;
            for (int i = 0; i < localizedPriceString.Length; i++)
            {
                if (localizedPriceString[i] != '.' &&
                    localizedPriceString[i] != ',' &&
                    localizedPriceString[i] != '1' &&
                    localizedPriceString[i] != '2' &&
                    localizedPriceString[i] != '3' &&
                    localizedPriceString[i] != '4' &&
                    localizedPriceString[i] != '5' &&
                    localizedPriceString[i] != '6' &&
                    localizedPriceString[i] != '7' &&
                    localizedPriceString[i] != '8' &&
                    localizedPriceString[i] != '9' &&
                    localizedPriceString[i] != '0' &&
                    localizedPriceString[i] != ' '
                    )
                {
                    currencyCharactersEnd = i;
                }
            }
            
            return currencyCharactersEnd < localizedPriceString.Length / 2;
        }

        public string GetCurrencySymbol(string code)
        {
            // Searches installed Win32 cultures for a region whose ISO currency matches code
            // without regard to case. First throws InvalidOperationException when nothing matches,
            // so callers must pass a known code.
            RegionInfo region = CultureInfo.GetCultures(CultureTypes.InstalledWin32Cultures)
                .Where(culture => culture.Name.Length > 0 && !culture.IsNeutralCulture)
                .Select(culture => new { culture, region = new RegionInfo(culture.LCID) })
                .Where(a => string.Equals(a.region.ISOCurrencySymbol, code, StringComparison.InvariantCultureIgnoreCase))
                .Select(a => a.region).First();

            return region.CurrencySymbol;
        }

        private void LogProductDefinitions()
        {
            // Reads m_Controller directly, so it needs OnInitialized to have run first.
            var products = m_Controller.products.all;
            foreach (var product in products)
            {
                ConsoleProDebug.LogToFilter(string.Format("id: {0}\nstore-specific id: {1}\ntype: {2}\nenabled: {3}\n",
                    product.definition.id,
                    product.definition.storeSpecificId,
                    product.definition.type.ToString(),
                    product.definition.enabled ? "enabled" : "disabled"), "IAP");

            }
        }

        /// <summary>
        /// Started by OnInitialized; after the wait, bought popups are no longer suppressed as
        /// startup replays.
        /// </summary>
        private IEnumerator SetRestoringFalse(float timeToWait)
        {
            yield return new WaitForSeconds(timeToWait);
            firstRestauration = false;
            ConsoleProDebug.LogToFilter("restoring purchase finished with success", "IAP");
        }

    }
}
