/*
 * Tracks whether the player owns any of four store products and mirrors that in PlayerPrefs keys
 * and the static IsSubscribed flag. On awake it hooks the IAP manager's found, not-found and
 * init-failed events and restores the flag from saved keys. Only then does it start store
 * initialization, passing itself as the handler that registers products and receives purchases.
 * Store receipts, local receipt files and completed purchases all end in Subscribe, which leaves
 * exactly one saved product key at 1 and notifies listeners. Lapsed or missing receipts clear keys
 * and raise the not-found callback.
 */
using System;
using System.Collections.Generic;
using ELLEDEX;
using ELLEDEX.IAP;
using ELLEDEX.Interfaces;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace JALRITO.Managers
{
    public class IAPCarCityWorld : Singleton<IAPCarCityWorld>, IIapAppHandler
    {
        /// <summary>
        /// Raised by Subscribe each time a product is accepted, including repeated acceptances of
        /// the same product.
        /// </summary>
        public static UnityAction OnSubscribed;
        public static UnityAction OnSubscriptionsNotFoundCallback;

        /// <summary>
        /// Static, so it can be read through the class without an instance and already holds the
        /// saved state before the store answers.
        /// </summary>
        public static bool IsSubscribed = false;
        /// <summary>
        /// Id most recently passed to Subscribe; if several valid receipts arrive together, the
        /// last one in the list wins.
        /// </summary>
        public string lastSubscriptionFound = string.Empty;

        override protected void OnAwake()
        {
            IAPManager.OnSubscriptionsFound += OnSubscriptionsFound;
            IAPManager.OnSubscriptionsNOTFound += OnSubscriptionsNotFound;
            IAPManager.OnPurchaserInitializationFailed += this.GetLocalSubscriptionsFromJsonsAndSubscribeIfFoundMatch;

            // Gives an immediate answer from saved keys so content can be unlocked before store
            // receipts are checked.
            IsSubscribed = ProductFoundInPlayerPrefs();

            DebugIAPCarCityWorldCanvas.LogText("Got IsSubscribed from PlayerPrefs: " + IsSubscribed);

            if (IsSubscribed)
            {
                // Priority when several keys are 1 is lifetime, then monthly, then yearly;
                // Subscribe then clears the others, so only the chosen key survives.
                string subscriptionId = string.Empty;
                if (PlayerPrefs.GetInt("jalrito_lifetime1") == 1)
                {
                    subscriptionId = "jalrito_lifetime1";
                }
                else if (PlayerPrefs.GetInt("jalrito_sub_monthly2") == 1)
                {
                    subscriptionId = "jalrito_sub_monthly2";
                }
                else if (PlayerPrefs.GetInt("jalrito_sub_year2") == 1)
                {
                    subscriptionId = "jalrito_sub_year2";
                }

                DebugIAPCarCityWorldCanvas.LogText("Subscription found from PlayerPrefs: " + IsSubscribed);

                if (string.IsNullOrEmpty(subscriptionId) == false)
                {
                    Subscribe(subscriptionId);
                }
            }

            // The editor has no real store, so fake local receipts saved by the Buy methods are
            // checked here instead.
            if (Application.isEditor)
            {
                GetLocalSubscriptionsFromJsonsAndSubscribeIfFoundMatch();
            }

            // Must come after the event hooks above, or found and not-found results produced
            // during initialization would not reach this object.
            IAPManager.Instance.InitializeStore(this);
        }

        /// <summary>
        /// Zeroes every product key and the free trial flag, then runs the shared not-found path,
        /// which also deletes the local monthly and yearly receipts.
        /// </summary>
        static void RestoreSubscriptions()
        {
            PlayerPrefs.SetInt("jalrito_sub_monthly2", 0);
            PlayerPrefs.SetInt("free_trial_finished", 0);
            PlayerPrefs.SetInt("jalrito_sub_year2", 0);
            PlayerPrefs.SetInt("jalrito_lifetime1", 0);

            IAPCarCityWorld.IsSubscribed = false;

            IAPCarCityWorld.OnSubscriptionsNotFound();
        }

        void OnDestroy()
        {
            IAPManager.OnSubscriptionsFound -= OnSubscriptionsFound;
            IAPManager.OnSubscriptionsNOTFound -= OnSubscriptionsNotFound;
        }

        /// <summary>
        /// FULL whenever IsSubscribed is set, whichever product set it.
        /// </summary>
        public TypeOfUser GetTypeOfUser()
        {
            return IsSubscribed ? TypeOfUser.FULL : TypeOfUser.FREE;
        }

        /// <summary>
        /// Guards against registering the products twice if the IAP manager asks for them more than
        /// once.
        /// </summary>
        private bool m_addedProductsToBuilder = false;

        public void AddProductsToBuilder(ConfigurationBuilder builder)
        {
            if (m_addedProductsToBuilder)
            {
                ConsoleProDebug.LogToFilter("products already added to builder!", "IAP");
                return;
            }

            m_addedProductsToBuilder = true;

            ConsoleProDebug.LogToFilter("adding jalrito products to builder", "IAP");

            // Weekly, monthly and yearly are subscriptions; lifetime is non-consumable, a single
            // purchase that is kept.
            builder.AddProduct("jalrito_sub_week1", ProductType.Subscription);
            builder.AddProduct("jalrito_sub_monthly2", ProductType.Subscription);
            builder.AddProduct("jalrito_sub_year2", ProductType.Subscription);
            builder.AddProduct("jalrito_lifetime1", ProductType.NonConsumable);
        }

        /// <summary>
        /// Returns true and subscribes for any of the four ids; any other product returns false
        /// with no state change here.
        /// </summary>
        public bool OnProductBoughtComplete(Product p)
        {
            bool subscribedFound = false;

            if (p.definition.id == "jalrito_sub_week1")
            {
                subscribedFound = true;
                ConsoleProDebug.LogToFilter("Subscribed weekly!", "IAP");
            }
            else if (p.definition.id == "jalrito_sub_monthly2")
            {
                subscribedFound = true;
                ConsoleProDebug.LogToFilter("subscribed monthly", "IAP");
            }
            else if (p.definition.id == "jalrito_sub_year2")
            {
                subscribedFound = true;
                ConsoleProDebug.LogToFilter("subscribed yearly", "IAP");
            }
            else if (p.definition.id == "jalrito_lifetime1")
            {
                subscribedFound = true;
                ConsoleProDebug.LogToFilter("lifetime bought", "IAP");
            }

            if (subscribedFound)
            {
                Subscribe(p.definition.id);
                return true;
            }

            return false;
        }

        public void OnProductRecuperated()
        {
            GAManager.LogIAPEvent("restorepurchase_completed");
        }

        public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
        {
        }

        /// <summary>
        /// Builds a receipt for the editor that starts now and finishes exactly one day later.
        /// Because OnSubscriptionsFound accepts a receipt only while now is before its finish time,
        /// a fake purchase unlocks content for 24 hours.
        /// </summary>
        void SaveFakeReceiptForEditor(string productId)
        {
            ELLEDEX.IAP.IAPManager.SubscriptionReceiptInfo sInfo = new ELLEDEX.IAP.IAPManager.SubscriptionReceiptInfo();
            sInfo.productId = productId;
            sInfo.nowDateTime = DateTime.Now;
            sInfo.nowDateFileTime = sInfo.nowDateTime.ToFileTime();

            sInfo.finishDateTime = sInfo.nowDateTime;
            sInfo.finishDateTime = sInfo.finishDateTime.Add(new TimeSpan(1, 0, 0, 0));
            sInfo.remainingTime = new TimeSpan(1, 0, 0, 0);
            sInfo.finishDateFileTime = sInfo.finishDateTime.ToFileTime();
            ELLEDEX.IAP.IAPManager.Instance.SaveLocalSubscriptionReceipt(sInfo);
        }

        /// <summary>
        /// In the editor, the fake receipt is saved right after the purchase request so that the
        /// next local receipt check finds it.
        /// </summary>
        public void BuySubscribeMonthly()
        {
            ELLEDEX.IAP.IAPManager.Instance.BuyProductWithID("jalrito_sub_monthly2");
            if (Application.isEditor)
            {
                this.SaveFakeReceiptForEditor("jalrito_sub_monthly2");
            }
        }

        public void BuySubscribeAnnual()
        {
            ELLEDEX.IAP.IAPManager.Instance.BuyProductWithID("jalrito_sub_year2");
            if (Application.isEditor)
            {
                this.SaveFakeReceiptForEditor("jalrito_sub_year2");
            }
        }

        /// <summary>
        /// Unlike monthly and yearly, no fake receipt is saved here; in the editor, ownership of
        /// this product rests on the lifetime key alone.
        /// </summary>
        public void BuySubscribeLifetime()
        {
            ELLEDEX.IAP.IAPManager.Instance.BuyProductWithID("jalrito_lifetime1");
        }

        /// <summary>
        /// Central unlock path: sets the flag, records the id, saves it, notifies listeners and
        /// closes the full version panel when one exists.
        /// </summary>
        private void Subscribe(string subscriptionId)
        {
            IAPCarCityWorld.IsSubscribed = true;
            this.lastSubscriptionFound = subscriptionId;

            // Clearing these keys first means that after this call exactly one of the monthly,
            // yearly or lifetime keys is 1, so the priority order in OnAwake never meets two set
            // keys left behind by this method.
            PlayerPrefs.SetInt("jalrito_sub_monthly2", 0);
            PlayerPrefs.SetInt("jalrito_sub_year2", 0);
            PlayerPrefs.SetInt("jalrito_lifetime1", 0);

            DebugIAPCarCityWorldCanvas.LogText("reseted all playerprefs");
            DebugIAPCarCityWorldCanvas.LogText("Subscribed and set playerpref to 1: " + subscriptionId);

            PlayerPrefs.SetInt(subscriptionId, 1);

            if (IAPCarCityWorld.OnSubscribed != null)
            {
                ConsoleProDebug.LogToFilter("Calling OnSubscribed", "IAP");
                IAPCarCityWorld.OnSubscribed();
            }

            // Closes the full version panel only when one is available.
            if (UIManager.GetFullVersionTools != null)
            {
                UIManager.GetFullVersionTools.Close();
            }
        }

        /// <summary>
        /// Handles receipts from the store or from local files. A saved lifetime key wins outright
        /// and skips the list.
        /// </summary>
        public void OnSubscriptionsFound(List<IAPManager.SubscriptionReceiptInfo> subsInfo)
        {
            ConsoleProDebug.LogToFilter("Some subscriptions were found when initializing iap! ", "IAP");

            if (PlayerPrefs.GetInt("jalrito_lifetime1", 0) >= 1)
            {
                ConsoleProDebug.LogToFilter("Lifetime bought", "IAP");
                Subscribe("jalrito_lifetime1");
                return;
            }

            // Each entry is checked on its own. For example, with an expired yearly receipt
            // followed by a valid monthly one, the yearly key and its local file are cleared, then
            // monthly is subscribed.
            int count = subsInfo.Count;

            for (int i = 0; i < count; ++i)
            {
                if (subsInfo[i] != null)
                {
                    if (subsInfo[i].productId == "jalrito_sub_week1"
                        || subsInfo[i].productId == "jalrito_sub_monthly2"
                        || subsInfo[i].productId == "jalrito_sub_year2"
                        || subsInfo[i].productId == "jalrito_lifetime1")
                    {
                        // Any receipt that is unsubscribed, expired or cancelled has its key
                        // zeroed and any matching local receipt file removed.
                        if (subsInfo[i].isSubscribed == false
                            || subsInfo[i].isExpired == true
                            || subsInfo[i].isCancelled == true)
                        {
                            DebugIAPCarCityWorldCanvas.LogText("Unsubscribed from: " + subsInfo[i].productId);

                            PlayerPrefs.SetInt(subsInfo[i].productId, 0);

                            ELLEDEX.IAP.IAPManager.RemoveLocalSubscriptionIfMatch(subsInfo[i].productId);
                        }
                        else
                        {
                            if (subsInfo[i].isSubscribed == true && subsInfo[i].isExpired == false)
                            {
                                DateTime now = System.DateTime.Now;

                                DateTime fftDateTime = System.DateTime.FromFileTime(subsInfo[i].finishDateFileTime);

                                ConsoleProDebug.LogToFilter("Found receipt with valid params for product: " + subsInfo[i].productId + " // finish date time = " + fftDateTime.ToLongDateString(), "IAP");

                                // Receipt dates are stored as Windows file times and are compared
                                // in local time; a finish time equal to now counts as lapsed.
                                if (now < fftDateTime)
                                {
                                    // A paid period that is still running also marks the free
                                    // trial as used up.
                                    if (subsInfo[i].isFreeTrial == false)
                                    {
                                        PlayerPrefs.SetInt("free_trial_finished", 1);
                                    }

                                    ConsoleProDebug.LogToFilter("Receipt is valid. Subscribing! ", "IAP");

                                    Subscribe(subsInfo[i].productId);
                                }
                                else
                                {
                                    ConsoleProDebug.LogToFilter("Receipt was not in valid days!", "IAP");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Static so that RestoreSubscriptions and the IAP event can call it without an instance.
        /// It clears only the monthly and yearly keys and receipts, so a saved lifetime key
        /// survives and suppresses the callback.
        /// </summary>
        public static void OnSubscriptionsNotFound()
        {
            DebugIAPCarCityWorldCanvas.LogText("No subscriptions found, reseting subscriptions playerprefs and removing subscriptions");

            PlayerPrefs.SetInt("jalrito_sub_monthly2", 0);
            PlayerPrefs.SetInt("jalrito_sub_year2", 0);

            ELLEDEX.IAP.IAPManager.RemoveLocalSubscriptionIfMatch("jalrito_sub_monthly2");
            ELLEDEX.IAP.IAPManager.RemoveLocalSubscriptionIfMatch("jalrito_sub_year2");

            if (PlayerPrefs.GetInt("jalrito_lifetime1", 0) == 1)
            {
                DebugIAPCarCityWorldCanvas.LogText("It actually is lifetime product bought!, so nothing gets desactivated");
            }
            else
            {
                DebugIAPCarCityWorldCanvas.LogText("Calling OnSubscriptionsNotFound Callback");
                // Skipped outside play mode or when no instance exists, so the callback does not
                // fire from editor code or during teardown.
                if (Application.isPlaying && Singleton<IAPCarCityWorld>.Instance != null)
                {
                    if (OnSubscriptionsNotFoundCallback != null)
                    {
                        OnSubscriptionsNotFoundCallback.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// True if any of the monthly, yearly or lifetime keys is exactly 1.
        /// </summary>
        public static bool ProductFoundInPlayerPrefs()
        {
            return (PlayerPrefs.GetInt("jalrito_sub_monthly2", 0) == 1 ||
                PlayerPrefs.GetInt("jalrito_sub_year2", 0) == 1 ||
                PlayerPrefs.GetInt("jalrito_lifetime1", 0) == 1);
        }

        /// <summary>
        /// Used to call subscriptions found callbacks
        /// for editors in better time
        /// </summary>
        void GetLocalSubscriptionsFromJsonsAndSubscribeIfFoundMatch()
        {
            // On a device with a working store this returns at once, leaving the decision to the
            // store's receipts; it runs in the editor and after store initialization fails.
            if (Application.isEditor == false && IAPManager.Instance.IsInitialized())
            {
                return;
            }

            if (Application.isEditor)
            {
                DebugIAPCarCityWorldCanvas.LogText("Is Editor, checking fake receipts!");
            }
            else
            {
                DebugIAPCarCityWorldCanvas.LogText("No IAP, trying to get local receipts");
            }

            // Only the yearly and monthly local receipts are looked up here.
            List<ELLEDEX.IAP.IAPManager.SubscriptionReceiptInfo> subsToCheck = new List<IAPManager.SubscriptionReceiptInfo>();

            ELLEDEX.IAP.IAPManager.SubscriptionReceiptInfo receipt = IAPManager.Instance.GetLocalSubscription("jalrito_sub_year2");
            if (receipt != null)
            {
                subsToCheck.Add(receipt);
                receipt = null;
            }

            receipt = IAPManager.Instance.GetLocalSubscription("jalrito_sub_monthly2");

            if (receipt != null)
            {
                subsToCheck.Add(receipt);
                receipt = null;
            }
            
            // Finding none goes through the same reset as the store's not-found event.
            if (subsToCheck.Count > 0)
            {
                this.OnSubscriptionsFound(subsToCheck);
            }
            else
            {
                OnSubscriptionsNotFound();
            }
        }
    }
}
