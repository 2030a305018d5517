// Stand-in for Unity IAP (UnityEngine.Purchasing): the store behind UnityPurchasing. It answers
// unpaid: every purchase is declined and every restore finds nothing, unless a test has called
// StandInStore.AllowNextPurchase(productId), which lets exactly one purchase of that product
// through. StandInStore is not part of Unity IAP; only tests call it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public static class StandInStore
    {
        private const decimal kPlaceholderPrice = 0.99m;
        private const string kPlaceholderPriceString = "$0.99";
        private const string kPlaceholderCurrency = "USD";
        private const string kPlaceholderSubscriptionPeriod = "P1M";

        private static readonly object s_Lock = new object();
        private static readonly Dictionary<string, int> s_Allowances = new Dictionary<string, int>();
        private static int s_TransactionCount;

        /// <summary>
        /// Test hook: the next purchase of this product goes through (once per call).
        /// </summary>
        public static void AllowNextPurchase(string productId)
        {
            if (string.IsNullOrEmpty(productId))
            {
                throw new ArgumentException("Product id must not be empty", "productId");
            }

            lock (s_Lock)
            {
                int count;
                s_Allowances.TryGetValue(productId, out count);
                s_Allowances[productId] = count + 1;
            }
            Log("test allows one purchase of '" + productId + "'");
        }

        /// <summary>
        /// Test hook: withdraws every allowance not used yet.
        /// </summary>
        public static void Reset()
        {
            lock (s_Lock)
            {
                s_Allowances.Clear();
            }
        }

        internal static bool TakeAllowance(string productId)
        {
            lock (s_Lock)
            {
                int count;
                if (!s_Allowances.TryGetValue(productId, out count) || count <= 0)
                {
                    return false;
                }

                if (count == 1)
                {
                    s_Allowances.Remove(productId);
                }
                else
                {
                    s_Allowances[productId] = count - 1;
                }
                return true;
            }
        }

        internal static void Log(string message)
        {
            Console.WriteLine("[UnityIAP stand-in] " + message);
        }

        internal static ProductMetadata PlaceholderMetadata(ProductDefinition definition)
        {
            // Every product gets the same price and currency, its id as title and an empty
            // description; Unity IAP reads these from the store listing.
            return new ProductMetadata(kPlaceholderPriceString, definition.id, string.Empty, kPlaceholderCurrency, kPlaceholderPrice);
        }

        /// <summary>
        /// Makes the unified receipt `{"Store":"GooglePlay","TransactionID":..,"Payload":..}` that
        /// Unity IAP writes for a Google Play purchase.
        /// </summary>
        internal static string MakeGooglePlayReceipt(Product product, out string transactionId)
        {
            int number;
            lock (s_Lock)
            {
                number = ++s_TransactionCount;
            }

            bool isSubscription = product.definition.type == ProductType.Subscription;
            transactionId = string.Format(CultureInfo.InvariantCulture, "GPA.0000-0000-0000-{0:00000}", number);

            Dictionary<string, object> developerPayload = new Dictionary<string, object>
            {
                { "developerPayload", string.Empty },
                { "is_free_trial", false },
                { "has_introductory_price_trial", false },
                { "is_updated", false },
                { "accountId", string.Empty }
            };

            Dictionary<string, object> purchase = new Dictionary<string, object>
            {
                { "orderId", transactionId },
                { "packageName", string.Empty },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "developerPayload", JsonConvert.SerializeObject(developerPayload) },
                { "purchaseToken", Guid.NewGuid().ToString("N") }
            };
            if (isSubscription)
            {
                purchase["autoRenewing"] = true;
            }
            string purchaseJson = JsonConvert.SerializeObject(purchase);

            Dictionary<string, object> skuDetails = new Dictionary<string, object>
            {
                { "productId", product.definition.storeSpecificId },
                { "type", isSubscription ? "subs" : "inapp" },
                { "price", product.metadata.localizedPriceString },
                { "price_amount_micros", (long)(product.metadata.localizedPrice * 1000000m) },
                { "price_currency_code", product.metadata.isoCurrencyCode },
                { "title", product.metadata.localizedTitle },
                { "description", product.metadata.localizedDescription }
            };
            if (isSubscription)
            {
                skuDetails["subscriptionPeriod"] = kPlaceholderSubscriptionPeriod;
                skuDetails["freeTrialPeriod"] = string.Empty;
                skuDetails["introductoryPrice"] = string.Empty;
                skuDetails["introductoryPricePeriod"] = string.Empty;
                skuDetails["introductoryPriceCycles"] = 0;
            }

            Dictionary<string, object> payload = new Dictionary<string, object>
            {
                { "json", purchaseJson },
                { "signature", Convert.ToBase64String(Encoding.UTF8.GetBytes("stand-in")) },
                { "skuDetails", JsonConvert.SerializeObject(skuDetails) },
                { "isPurchaseHistorySupported", true }
            };

            Dictionary<string, object> receipt = new Dictionary<string, object>
            {
                { "Store", "GooglePlay" },
                { "TransactionID", transactionId },
                { "Payload", JsonConvert.SerializeObject(payload) }
            };
            return JsonConvert.SerializeObject(receipt);
        }
    }

    internal class StandInStoreController : IStoreController
    {
        private readonly IStoreListener m_Listener;
        private readonly ProductCollection m_Products;

        internal StandInStoreController(IStoreListener listener, ProductCollection products)
        {
            m_Listener = listener;
            m_Products = products;
        }

        public ProductCollection products
        {
            get { return m_Products; }
        }

        /// <summary>
        /// Declined (PaymentDeclined) unless a test allowed this product's next purchase; an
        /// allowed purchase gets a receipt and is handed to ProcessPurchase.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                StandInStore.Log("trying to purchase a null product");
                return;
            }

            string id = product.definition.id;
            if (m_Products.WithID(id) != product || !product.availableToPurchase)
            {
                StandInStore.Log("purchase of '" + id + "' failed: product unavailable");
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }

            if (product.definition.type != ProductType.Consumable && product.hasReceipt)
            {
                StandInStore.Log("purchase of '" + id + "' failed: already owned");
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
                return;
            }

            if (!StandInStore.TakeAllowance(id))
            {
                StandInStore.Log("purchase of '" + id + "' declined: unpaid");
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            string transactionId;
            product.receipt = StandInStore.MakeGooglePlayReceipt(product, out transactionId);
            product.transactionID = transactionId;
            StandInStore.Log("purchase of '" + id + "' went through (test allowance), transaction " + transactionId);

            // The result is only logged, so Pending is never followed up; Unity IAP keeps a
            // pending purchase open until ConfirmPendingPurchase is called.
            PurchaseProcessingResult result = m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
            StandInStore.Log("ProcessPurchase('" + id + "') returned " + result);
        }
    }

    internal class StandInExtensionProvider : IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
    {
        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T)
            {
                return (T)(object)this;
            }
            return default(T);
        }

        /// <summary>
        /// Finds nothing to restore: the callback gets true and no purchase is processed.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            // This answers at once, on the caller's thread, while Unity IAP calls back only after
            // the store replies.
            StandInStore.Log("restore: no purchases found");
            if (callback != null)
            {
                callback(true);
            }
        }

        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
            // No purchase is ever deferred.
        }

        public Dictionary<string, string> GetIntroductoryPriceDictionary()
        {
            // This is always empty, while Unity IAP returns the store's introductory price data
            // for each product.
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Both arguments are ignored; Unity IAP passes the visibility on to the App Store.
        /// </summary>
        public void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible)
        {
        }

        public void ContinuePromotionalPurchases()
        {
            // No promotional purchase is ever pending.
        }
    }

    internal class StandInAppleConfiguration : IAppleConfiguration
    {
        public void SetApplePromotionalPurchaseInterceptorCallback(Action<Product> callback)
        {
            // Never called back: the stand-in store has no promotional purchases.
        }
    }
}
