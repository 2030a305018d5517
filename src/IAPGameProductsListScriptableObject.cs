using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using ELLEDEX.IAP;

/// <summary>
/// An app's purchase catalogue: the full game and the products of each shop category.
/// </summary>
[CreateAssetMenu(fileName = "[GAME]_IAP_Catalogue.asset", menuName = "IAP/New Catalogue", order = 1)]
public class IAPGameProductsListScriptableObject : ScriptableObject
{
    [Serializable]
    public class Category
    {
        public string categoryId;
        public bool withStar;
        public List<IAPProductDataScriptableObject> products = new List<IAPProductDataScriptableObject>();
    }

    public IAPProductDataScriptableObject fullGame;
    public Category[] categories = new Category[0];

    /// <summary>
    /// Marks the full game product, so buying it unlocks everything.
    /// </summary>
    public void Initialize()
    {
        if (fullGame != null)
        {
            fullGame.isFullGame = true;
        }
    }

    /// <summary>
    /// Premium once the full game is bought.
    /// </summary>
    public TypeOfUser GetTypeOfUser()
    {
        return fullGame != null && fullGame.GetIsProductBought() ? TypeOfUser.PremiumUser : TypeOfUser.FREE;
    }

    public void AddProductsToBuilder(ConfigurationBuilder builder)
    {
        if (fullGame != null)
        {
            fullGame.AddProductToBuilder(builder);
        }
        for (int i = 0; i < categories.Length; i++)
        {
            for (int j = 0; j < categories[i].products.Count; j++)
            {
                if (categories[i].products[j] != null)
                {
                    categories[i].products[j].AddProductToBuilder(builder);
                }
            }
        }
    }
}
