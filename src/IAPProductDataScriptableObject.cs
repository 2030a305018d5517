using System;
using UnityEngine;
using UnityEngine.Purchasing;

using ELLEDEX.IAP;
using ELLEDEX;
using ELLEDEX.Interfaces;


[CreateAssetMenu(fileName = "[GAME]_[PRODUCTID].asset", menuName = "IAP/New Product", order = 0)]
public class IAPProductDataScriptableObject : ScriptableObject, IIapOnProductBoughtListener
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    };

    public string storeProductId; // the IAP platform productID, not the game internal one.
    public bool useStoreProductIdAlternative; // some games have products on different platforms with different IDs.
    public string storeProductIdAlternative;
    public ProductType productType = ProductType.NonConsumable;
    public IAPProductDataScriptableObject[] packedProducts;

    public string titleLocalizedKey;
    public string descriptionLocalizedKey;
    public string iconAddress;
    public bool onSales;
    public bool showStar;

    [HideInInspector]
    public bool isFullGame;

    // Runtime flags
    private bool m_addedListener;
    private string m_iconAssetName = string.Empty;

    public string GetLocalizedPriceString()
    {
        return IAPManager.Instance.GetLocalizedProductPriceString(storeProductId, "***");
    }
    /// <summary>
    /// Returns true if product has been bought.
    /// This is done by checking if 'full_game' or the product itself has been bought
    /// </summary>
    public bool GetIsProductBought()
    {
        // if we bought full game, return true, otherwise variables don't matter
        bool boughtFullGame = PlayerPrefs.GetInt("full_game", 0) >= 1;

        return boughtFullGame ||
                PlayerPrefs.GetInt(storeProductId, 0) >= 1 ||
                PlayerPrefs.GetInt(storeProductIdAlternative, 0) >= 1;
    }

    public void AddProductToBuilder(ConfigurationBuilder builder)
    {
        // sanity check
        if (!string.IsNullOrEmpty(storeProductId))
        {
            ConsoleProDebug.LogToFilter("Adding product '" + storeProductId + "' to builder", "IAP");
            builder.AddProduct(storeProductId, GetPurchasingProductType(productType));
        }
        else
        {
            ConsoleProDebug.LogToFilter("ERROR: trying to add an empty product to IAP builder", "IAP");
        }

        if (!string.IsNullOrEmpty(storeProductIdAlternative))
        {
            ConsoleProDebug.LogToFilter("Adding product '" + storeProductIdAlternative + "' to builder (alternative)", "IAP");
            builder.AddProduct(storeProductIdAlternative, GetPurchasingProductType(productType));
        }
    }

    public void BuyProduct()
    {
        // Registered before the purchase starts so the bought callback reaches this asset. The
        // flag lets ReleaseUnneededDataOnClose remove it.
        IAPManager.AddOnProductBoughtListener(this);
        m_addedListener = true;

        // The ID used for buying follows the flag, but OnProductBought and CallOnProductBought
        // accept either ID.
        if (useStoreProductIdAlternative)
        {
            IAPManager.Instance.BuyProductWithID(storeProductIdAlternative);
        }
        else
        {
            IAPManager.Instance.BuyProductWithID(storeProductId);
        }
    }

    public void ReleaseUnneededDataOnClose()
    {
        if (string.IsNullOrEmpty(m_iconAssetName) && !string.IsNullOrEmpty(iconAddress))
        {
            // now assign asset name. We are sure this line only happens once, as it stores the data
            string[] iconPathArray = iconAddress.Split('/');
            m_iconAssetName = iconPathArray[iconPathArray.Length - 1];

            // remove extension potentially
            if (m_iconAssetName.EndsWith(".png") || m_iconAssetName.EndsWith(".jpg"))
            {
                // Keeps only the text before the first dot, so "a.b.png" -> "a".
                string[] arr = m_iconAssetName.Split('.');
                m_iconAssetName = arr[0];
            }
        }

        if (!string.IsNullOrEmpty(m_iconAssetName))
        {
            AddressablesManager.ReleaseAsset(m_iconAssetName);
        }

        RemoveOnProductBoughtListenerIfFound();
    }

    /// <summary>
    /// Check that our listener has been correctly removed from the IAP manager and remove it if not.
    /// If the product bought is inside IAPShop or IAPBundle we are sure to remove it properly.
    /// However, some scripts can just buy products. In this case, this scriptable object is left
    /// with the listener flagged.
    /// </summary>
    private void RemoveOnProductBoughtListenerIfFound()
    {
        if (m_addedListener)
        {
            IAPManager.RemoveOnProductBoughtListener(this);
            m_addedListener = false;
        }
    }

    /**
     * IIapOnProductBoughtListener
    *
    */
    public void OnProductBought(string productId)
    {
        if (isFullGame)
        {
            SetPlayerPrefsIdToBought("full_game");
        }

        // Both IDs are marked so GetIsProductBought is true under either. Packed products get the
        // same treatment.
        SetPlayerPrefsIdToBought(storeProductId);
        SetPlayerPrefsIdToBought(storeProductIdAlternative);

        if (packedProducts != null)
        {
            for (int i = 0; i < packedProducts.Length; i++)
            {
                // in case of bundles, the packed products can be null in case we can't see the sprite in the safe mode CC
                if (packedProducts[i] != null)
                {
                    // Null entries are skipped; each packed product's empty IDs are skipped inside
                    // SetPlayerPrefsIdToBought.
                    SetPlayerPrefsIdToBought(packedProducts[i].storeProductId);
                    SetPlayerPrefsIdToBought(packedProducts[i].storeProductIdAlternative);
                }
            }
        }
    }

    public bool CallOnProductBought(string productId)
    {
        return productId == storeProductId || productId == storeProductIdAlternative;
    }

    public int OnProductBoughtPriority()
    {
        return 0;
    }

    private void SetPlayerPrefsIdToBought(string id)
    {
        // Empty or null IDs never create a PlayerPrefs key.
        if (!string.IsNullOrEmpty(id))
        {
            PlayerPrefs.SetInt(id, 1);
        }
    }

    private UnityEngine.Purchasing.ProductType GetPurchasingProductType(ProductType productType)
    {
        switch (productType)
        {
            case ProductType.Consumable:
                return UnityEngine.Purchasing.ProductType.Consumable;
            case ProductType.NonConsumable:
                return UnityEngine.Purchasing.ProductType.NonConsumable;
            case ProductType.Subscription:
                return UnityEngine.Purchasing.ProductType.Subscription;
            // Unknown enum values register as NonConsumable.
            default:
                return UnityEngine.Purchasing.ProductType.NonConsumable;
        }
    }
}
