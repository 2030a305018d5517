// Stand-in for Unity IAP (UnityEngine.Purchasing.Security): the receipt types that
// CrossPlatformValidator returns, and IAPSecurityException.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException()
        {
        }

        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public enum GooglePlayPurchaseState
    {
        Purchased,
        Cancelled,
        Refunded
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public string packageName { get; private set; }
        public string purchaseToken { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public GooglePlayPurchaseState purchaseState { get; private set; }

        public GooglePlayReceipt(string productID, string transactionID, string packageName, string purchaseToken,
            DateTime purchaseTime, GooglePlayPurchaseState purchaseState)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.packageName = packageName;
            this.purchaseToken = purchaseToken;
            purchaseDate = purchaseTime;
            this.purchaseState = purchaseState;
        }
    }

    /// <summary>
    /// An App Store purchase; the stand-in store never issues one.
    /// </summary>
    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        /// <summary>
        /// No constructor or setter call fills these, so each keeps its default value; Unity IAP
        /// fills them from the parsed App Store receipt.
        /// </summary>
        public int quantity { get; private set; }
        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public string originalTransactionIdentifier { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public DateTime subscriptionExpirationDate { get; private set; }
        public DateTime cancellationDate { get; private set; }
    }

    /// <summary>
    /// A Unity Channel (Xiaomi) purchase; the stand-in store never issues one.
    /// </summary>
    public class UnityChannelReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public DateTime purchaseDate { get; private set; }
    }
}
