using System;
using System.Collections;
using ELLEDEX;
using SVGImporter;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace RENVOZO
{
    /// <summary>
    /// One puzzle of the catalogue: its picture, loaded by address while its thumbnail is shown.
    /// </summary>
    [Serializable]
    public class PuzzleElementData
    {
        public string id;
        public bool isFree;
        public string textureAddress;

        [NonSerialized] public Texture2D texture;

        /// <summary>
        /// Same rule as the drawings: free puzzles are always open; in the CarCityWorld app the
        /// rest need a subscription, and in every other app all are open.
        /// </summary>
        public bool GetIsAvailable()
        {
            if (isFree)
            {
                return true;
            }
            if (ELLEDEX.Constants.Apps.IsCarCityWorld)
            {
                return JALRITO.Managers.IAPCarCityWorld.IsSubscribed;
            }
            return true;
        }

        /// <summary>
        /// Loads the picture once and hands it to the callback (null when it cannot be loaded).
        /// </summary>
        public IEnumerator LoadTextureFromAddressables(UnityAction<Texture2D> onLoaded)
        {
            if (texture == null && !string.IsNullOrEmpty(textureAddress))
            {
                IAsyncOperation<Texture2D> op = AddressablesManager.LoadAsset<Texture2D>(textureAddress);
                yield return op;
                if (op.Status == AsyncOperationStatus.Succeeded)
                {
                    texture = op.Result;
                }
            }
            if (onLoaded != null)
            {
                onLoaded(texture);
            }
        }
    }

    [Serializable]
    public class CategoryPuzzlesData
    {
        public string id;
        public bool isFreeCategory;
        public bool isNew;
        public SVGAsset categorySVGAssetImage;
        public PuzzleElementData[] puzzles;
        public string productIdKey = string.Empty;

        public bool GetIsAvailable()
        {
            if (isFreeCategory)
            {
                return true;
            }
            if (ELLEDEX.Constants.Apps.IsCarCityWorld)
            {
                return JALRITO.Managers.IAPCarCityWorld.IsSubscribed;
            }
            return true;
        }

        public string[] GetPuzzleIds()
        {
            string[] ids = new string[puzzles.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = !string.IsNullOrEmpty(puzzles[i].id) ? puzzles[i].id : "null";
            }
            return ids;
        }
    }
}
