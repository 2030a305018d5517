using UnityEngine.Purchasing;

namespace ELLEDEX.IAP
{
    /// <summary>
    /// What kind of user the app's purchase handler reports.
    /// </summary>
    public enum TypeOfUser
    {
        FREE,
        FULL,
        PremiumUser
    }

    /// <summary>
    /// The app's purchase handler: gives IAPManager the products to sell and hears the outcome.
    /// OnProductBoughtComplete returns true when the product was recognised.
    /// </summary>
    public interface IIapAppHandler
    {
        TypeOfUser GetTypeOfUser();
        void AddProductsToBuilder(ConfigurationBuilder builder);
        bool OnProductBoughtComplete(Product product);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
        void OnProductRecuperated();
    }

    /// <summary>
    /// Told of a bought product when CallOnProductBought(id) is true, in ascending priority order.
    /// </summary>
    public interface IIapOnProductBoughtListener
    {
        int OnProductBoughtPriority();
        bool CallOnProductBought(string productId);
        void OnProductBought(string productId);
    }
}
