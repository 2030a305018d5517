using System.Collections;
using ELLEDEX;
using Polyglot;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

/// <summary>
/// One product of the shop panel: its localized title, description and price, its icon loaded by
/// address, and a buy button; a bought product shows as bought and cannot be bought again.
/// </summary>
public class IAPButtonBehaviour : MonoBehaviour
{
    public Image iconImage;
    public Text titleText;
    public Text descriptionText;
    public Text priceText;
    public Button buyButton;
    public GameObject boughtFeedback;
    public GameObject salesFeedback;

    private IAPProductDataScriptableObject m_product;

    void Awake()
    {
        if (buyButton != null)
        {
            // This is added once. Initialize may be called again with another product.
            buyButton.onClick.AddListener(Buy);
        }
    }

    public IEnumerator Initialize(IAPProductDataScriptableObject product)
    {
        m_product = product;
        // A null product leaves the texts, icon and feedback as they were.
        if (product == null)
        {
            yield break;
        }
        OnLocalize();
        SetUIDependingOnProductBoughtAndSalesState();
        if (iconImage != null && !string.IsNullOrEmpty(product.iconAddress))
        {
            IAsyncOperation<Sprite> op = AddressablesManager.LoadAsset<Sprite>(product.iconAddress);
            yield return op;
            // If Initialize was called again with another product during the load, this late icon
            // is dropped.
            if (op.Status == AsyncOperationStatus.Succeeded && m_product == product)
            {
                iconImage.sprite = op.Result;
            }
        }
    }

    /// <summary>
    /// This refreshes the texts only. The icon and the bought state are left alone.
    /// </summary>
    public void OnLocalize()
    {
        if (m_product == null)
        {
            return;
        }
        if (titleText != null)
        {
            titleText.text = Localization.Get(m_product.titleLocalizedKey);
        }
        if (descriptionText != null)
        {
            descriptionText.text = Localization.Get(m_product.descriptionLocalizedKey);
        }
        if (priceText != null)
        {
            priceText.text = m_product.GetLocalizedPriceString();
        }
    }

    public void SetUIDependingOnProductBoughtAndSalesState()
    {
        if (m_product == null)
        {
            return;
        }
        bool bought = m_product.GetIsProductBought();
        if (buyButton != null)
        {
            buyButton.interactable = !bought;
        }
        if (boughtFeedback != null)
        {
            boughtFeedback.SetActive(bought);
        }
        if (salesFeedback != null)
        {
            // The sale badge is hidden once the product is bought.
            salesFeedback.SetActive(!bought && m_product.onSales);
        }
    }

    public void Buy()
    {
        // Buy does nothing without a product or once it is bought, whether the button or other
        // code calls it.
        if (m_product != null && !m_product.GetIsProductBought())
        {
            m_product.BuyProduct();
        }
    }
}
