// Stand-in for Unity IAP (UnityEngine.Purchasing): SubscriptionManager and SubscriptionInfo, read
// from the Google Play receipt of a subscription product.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Thrown when a product's receipt cannot give subscription information.
    /// </summary>
    public class ReceiptParserException : Exception
    {
        public ReceiptParserException(string message) : base(message)
        {
        }
    }

    public class SubscriptionManager
    {
        private readonly Product m_Product;

        /// <summary>
        /// intro_json carries Apple's introductory prices; Google Play receipts do not need it.
        /// </summary>
        public SubscriptionManager(Product product, string intro_json)
        {
            m_Product = product;
        }

        /// <summary>
        /// Throws ReceiptParserException for a product that is not a subscription, has no receipt,
        /// or whose receipt is not a Google Play one (the only store the stand-in speaks).
        /// </summary>
        public SubscriptionInfo getSubscriptionInfo()
        {
            if (m_Product == null || !m_Product.hasReceipt)
            {
                throw new ReceiptParserException("The product has no receipt");
            }
            if (m_Product.definition.type != ProductType.Subscription)
            {
                throw new ReceiptParserException(m_Product.definition.id + " is not a subscription product");
            }

            Dictionary<string, object> wrapper = MiniJson.JsonDecode(m_Product.receipt) as Dictionary<string, object>;
            if (wrapper == null || GetString(wrapper, "Store") != "GooglePlay")
            {
                throw new ReceiptParserException("Only Google Play subscription receipts can be read");
            }

            Dictionary<string, object> payload = Decode(GetString(wrapper, "Payload"));
            Dictionary<string, object> purchase = Decode(GetString(payload, "json"));
            Dictionary<string, object> skuDetails = Decode(GetString(payload, "skuDetails"));
            Dictionary<string, object> developerPayload = MiniJson.JsonDecode(GetString(purchase, "developerPayload")) as Dictionary<string, object>;
            if (developerPayload == null)
            {
                developerPayload = new Dictionary<string, object>();
            }

            object purchaseTime;
            if (!purchase.TryGetValue("purchaseTime", out purchaseTime) || !(purchaseTime is long))
            {
                throw new ReceiptParserException("The receipt has no purchase time");
            }

            DateTime purchaseDate = DateTimeOffset.FromUnixTimeMilliseconds((long)purchaseTime).UtcDateTime;
            return new SubscriptionInfo(
                GetString(purchase, "productId"),
                purchaseDate,
                GetBool(purchase, "autoRenewing"),
                GetBool(developerPayload, "is_free_trial"),
                GetBool(developerPayload, "has_introductory_price_trial"),
                GetString(skuDetails, "subscriptionPeriod"),
                GetString(skuDetails, "freeTrialPeriod"),
                GetString(skuDetails, "introductoryPrice"),
                GetString(skuDetails, "introductoryPricePeriod"),
                GetLong(skuDetails, "introductoryPriceCycles"));
        }

        private static Dictionary<string, object> Decode(string json)
        {
            Dictionary<string, object> result = MiniJson.JsonDecode(json) as Dictionary<string, object>;
            if (result == null)
            {
                throw new ReceiptParserException("The receipt payload is not readable");
            }
            return result;
        }

        private static string GetString(Dictionary<string, object> dictionary, string key)
        {
            object value;
            return dictionary.TryGetValue(key, out value) ? value as string : null;
        }

        private static bool GetBool(Dictionary<string, object> dictionary, string key)
        {
            object value;
            return dictionary.TryGetValue(key, out value) && value is bool && (bool)value;
        }

        private static long GetLong(Dictionary<string, object> dictionary, string key)
        {
            object value;
            return dictionary.TryGetValue(key, out value) && value is long ? (long)value : 0;
        }
    }

    /// <summary>
    /// Unity IAP's SubscriptionInfo also has getCancelDate, getSubscriptionPeriod and
    /// getFreeTrialPeriod, and this stub has none of them.
    /// </summary>
    public class SubscriptionInfo
    {
        private readonly string m_ProductId;
        private readonly DateTime m_PurchaseDate;
        private readonly DateTime m_ExpireDate;
        private readonly bool m_IsExpired;
        private readonly bool m_IsAutoRenewing;
        private readonly bool m_IsFreeTrial;
        private readonly bool m_IsIntroductoryPricePeriod;
        private readonly string m_IntroductoryPrice;
        private readonly TimeSpan m_IntroductoryPricePeriod;
        private readonly long m_IntroductoryPriceCycles;

        internal SubscriptionInfo(string productId, DateTime purchaseDate, bool isAutoRenewing, bool isFreeTrial,
            bool hasIntroductoryPrice, string subscriptionPeriod, string freeTrialPeriod, string introductoryPrice,
            string introductoryPricePeriod, long introductoryPriceCycles)
        {
            DateTime now = DateTime.UtcNow;

            m_ProductId = productId;
            m_PurchaseDate = purchaseDate;
            m_IsAutoRenewing = isAutoRenewing;
            m_IsFreeTrial = isFreeTrial;

            // The paid period starts after the free trial; an auto-renewing subscription is renewed
            // period after period up to now.
            DateTime expire = isFreeTrial ? AddPeriod(purchaseDate, freeTrialPeriod, 1) : purchaseDate;
            expire = AddPeriod(expire, subscriptionPeriod, 1);
            while (isAutoRenewing && expire <= now && expire > purchaseDate)
            {
                expire = AddPeriod(expire, subscriptionPeriod, 1);
            }
            m_ExpireDate = expire;
            m_IsExpired = expire <= now;

            m_IntroductoryPrice = string.IsNullOrEmpty(introductoryPrice) ? "not available" : introductoryPrice;
            m_IntroductoryPricePeriod = AddPeriod(purchaseDate, introductoryPricePeriod, 1) - purchaseDate;
            m_IntroductoryPriceCycles = introductoryPriceCycles;
            m_IsIntroductoryPricePeriod = hasIntroductoryPrice && !string.IsNullOrEmpty(introductoryPrice)
                && now < AddPeriod(purchaseDate, introductoryPricePeriod, (int)introductoryPriceCycles);
        }

        public string getProductId()
        {
            return m_ProductId;
        }

        public DateTime getPurchaseDate()
        {
            return m_PurchaseDate;
        }

        public DateTime getExpireDate()
        {
            return m_ExpireDate;
        }

        public Result isSubscribed()
        {
            return m_IsExpired ? Result.False : Result.True;
        }

        public Result isExpired()
        {
            return m_IsExpired ? Result.True : Result.False;
        }

        public Result isCancelled()
        {
            return m_IsAutoRenewing ? Result.False : Result.True;
        }

        public Result isFreeTrial()
        {
            return m_IsFreeTrial ? Result.True : Result.False;
        }

        public Result isAutoRenewing()
        {
            return m_IsAutoRenewing ? Result.True : Result.False;
        }

        public TimeSpan getRemainingTime()
        {
            TimeSpan remaining = m_ExpireDate - DateTime.UtcNow;
            return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
        }

        public Result isIntroductoryPricePeriod()
        {
            return m_IsIntroductoryPricePeriod ? Result.True : Result.False;
        }

        public string getIntroductoryPrice()
        {
            return m_IntroductoryPrice;
        }

        public TimeSpan getIntroductoryPricePeriod()
        {
            return m_IntroductoryPricePeriod;
        }

        public long getIntroductoryPricePeriodCycles()
        {
            return m_IntroductoryPriceCycles;
        }

        /// <summary>
        /// Adds an ISO 8601 period such as "P1W", "P1M", "P1Y" or "P3D" (times count); an empty
        /// or unreadable period adds nothing.
        /// </summary>
        private static DateTime AddPeriod(DateTime date, string period, int times)
        {
            if (string.IsNullOrEmpty(period) || period[0] != 'P' || times <= 0)
            {
                return date;
            }

            int number = 0;
            for (int i = 1; i < period.Length; i++)
            {
                char c = period[i];
                if (char.IsDigit(c))
                {
                    number = number * 10 + (c - '0');
                    continue;
                }

                switch (c)
                {
                    case 'Y':
                        date = date.AddYears(number * times);
                        break;
                    case 'M':
                        date = date.AddMonths(number * times);
                        break;
                    case 'W':
                        date = date.AddDays(7.0 * number * times);
                        break;
                    case 'D':
                        date = date.AddDays((double)number * times);
                        break;
                    default:
                        return date;
                }
                number = 0;
            }
            return date;
        }
    }
}
