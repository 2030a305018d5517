// Stand-in for Unity IAP (UnityEngine.Purchasing): the listener, controller, extension and
// configuration interfaces the game's scripts use.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    /// <summary>
    /// Unity IAP's interface has more members, such as RefreshAppReceipt; only these are declared.
    /// </summary>
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
        Dictionary<string, string> GetIntroductoryPriceDictionary();
        void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible);
        void ContinuePromotionalPurchases();
    }

    /// <summary>
    /// Google Play's extension: the game only obtains it.
    /// </summary>
    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
    }

    public interface IAppleConfiguration : IStoreConfiguration
    {
        void SetApplePromotionalPurchaseInterceptorCallback(Action<Product> callback);
    }
}
