using System;
using System.Collections;
using ELLEDEX;
using ELLEDEX.Functions;
using SVGImporter;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace CCDRAWING
{
    /// <summary>
    /// One drawing of the catalogue: its SVG, loaded by address, and the painting saved for it.
    /// </summary>
    [Serializable]
    public class DrawingElementData
    {
        public string id;
        public bool isFree;
        public string svgAssetAddress;
        public SVGAsset svgAsset;

        [NonSerialized] public Texture2D savedDrawingTexture2D;
        [NonSerialized] public Sprite savedDrawingSprite;

        /// <summary>
        /// Same rule as the categories: free drawings are always open; in the CarCityWorld app
        /// the rest need a subscription, and in every other app all are open.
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
        /// Loads the SVG once and hands it to the callback (null when it cannot be loaded).
        /// </summary>
        public IEnumerator LoadSVGAssetFromAddressables(Action<SVGAsset> onLoaded)
        {
            if (svgAsset == null && !string.IsNullOrEmpty(svgAssetAddress))
            {
                IAsyncOperation<SVGAsset> op = AddressablesManager.LoadAsset<SVGAsset>(svgAssetAddress);
                yield return op;
                if (op.Status == AsyncOperationStatus.Succeeded)
                {
                    svgAsset = op.Result;
                }
            }
            if (onLoaded != null)
            {
                onLoaded(svgAsset);
            }
        }
    }

    /// <summary>
    /// A drawing featured between two dates (dd-MM-yyyy, both included).
    /// </summary>
    [Serializable]
    public class DrawingOfTheWeekContainer
    {
        public string startDate;
        public string endDate;
        public DrawingElementData data;

        public bool IsInRange()
        {
            return Date.DateIsBetweenRange(DateTime.Today, startDate.ToDateTime(), endDate.ToDateTime());
        }
    }
}
