// Stand-in for Unity IAP (UnityEngine.Purchasing): the enums the game's scripts use.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum AppStore
    {
        NotSpecified,
        GooglePlay,
        AmazonAppStore,
        AppleAppStore,
        MacAppStore
    }

    public enum AppleStorePromotionVisibility
    {
        Default,
        Hide,
        Show
    }

    /// <summary>
    /// Answer of the SubscriptionInfo queries.
    /// </summary>
    public enum Result
    {
        True,
        False,
        Unsupported
    }
}
