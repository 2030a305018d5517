/*
 * Defines the saved data for one drawing category and the UI tile that shows it. Init gives the
 * tile its data, sets its vector graphic and name, hooks the button to OpenCategory, greys the
 * paper when the category is unavailable and toggles the "new" markers. A click raises the tile
 * above its siblings for a punch tween and puts it back when the tween ends. It then either makes
 * this category current and opens the drawing menu, clearing and saving the new flag, or opens the
 * full-version panel.
 */
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ELLEDEX;
using System;
using Polyglot;


namespace CCDRAWING
{
    [System.Serializable]
    public class CategoryDrawingData
    {
        [Header("Params")]
        public string id;
        public bool isFreeCategory = false;
        public bool isNew = false;

        public SVGImporter.SVGAsset categorySVGAsset = null;
        public string categoryUISpriteAddress;

        [Header("Drawings")]
        public DrawingElementData[] drawings;

        [Header("Read Only")]
        public string productIdKey = string.Empty;
        public string productIdAlternativeKey = string.Empty;


        public CategoryDrawingData() 
        {
        }


        /// <summary>
        /// Free categories are always available. Otherwise the subscription flag decides, but only
        /// when IsCarCityWorld is true; every other app treats the category as available.
        /// </summary>
        public bool GetIsAvailable()
        {
            if(isFreeCategory)
            {
                return true;
            }
            if(ELLEDEX.Constants.Apps.IsCarCityWorld)
            {
                return JALRITO.Managers.IAPCarCityWorld.IsSubscribed;
            }
            return true;
        }

        private bool GetProductBought(string playerPrefsKey)
        {
            if (!string.IsNullOrEmpty(playerPrefsKey))
            {
                return PlayerPrefs.GetInt(playerPrefsKey, 0) >= 1;
            }
            return false;
        }

        /// <summary>
        /// Returns one entry per drawing, in the same order. Null or empty ids become string.Empty,
        /// so {"a", null} gives {"a", ""}. drawings must be assigned.
        /// </summary>
        public string[] GetDrawingIds()
        {
            string[] ids = new string[drawings.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = !string.IsNullOrEmpty(drawings[i].id) ? drawings[i].id : string.Empty;
            }
            return ids;
        }
    }

    public class CategoryDrawingSelector : MonoBehaviour
    {
        public SVGImage imageRenderer;
        public Transform tweenParent;
        public SVGImage paperImage;
        public GameObject[] newDrawingSpecialGameObjects;
        public Button button;

        public CategoryDrawingData data;

        public Color notAvailableColor = Color.gray;

        /// <summary>
        /// The tile's original sibling position, captured on the first click. While it is -1,
        /// ResetSibling leaves the order unchanged.
        /// </summary>
        private int m_siblingIndex = -1;

        /// <summary>
        /// Must run before the other methods, since they all read data. Calling it again adds
        /// OpenCategory to the button a second time.
        /// </summary>
        public void Init(CategoryDrawingData data)
        {
            // Falls back to the first child as the tween target.
            if (tweenParent == null) { tweenParent = transform.GetChild(0); }
            this.data = data;
            imageRenderer.vectorGraphics = data.categorySVGAsset;

            gameObject.name = "category_" + data.id;
            button.onClick.AddListener(OpenCategory);

            UpdateIsAvailableUI();

            UpdateIsNewUI();
        }

        public void UpdateIsNewUI()
        {
            if(newDrawingSpecialGameObjects != null)
            {
                for (int i = 0; i < newDrawingSpecialGameObjects.Length; i++)
                {
                    ConsoleProDebug.LogToFilter("updating ui for element: " + data.id + ". Is new: " + data.isNew, "Player");
                    newDrawingSpecialGameObjects[i].SetActive(data.isNew);
                }
            }
        }

        /// <summary>
        /// paperImage is optional; when it is missing, nothing changes.
        /// </summary>
        public void UpdateIsAvailableUI()
        {
            bool isAvailable = data.GetIsAvailable();

            if (isAvailable && paperImage)
            {
                paperImage.color = ELLEDEX.Constants.Colors.White;
            }
            else if(paperImage)
            {
                paperImage.color = notAvailableColor;
            }
        }

        private void OpenCategory()
        {
            bool isAvailable = data.GetIsAvailable();

            if (tweenParent != null)
            {
                // Captured only once, so a second click while the tile is already last does not
                // record the last position as the original.
                if(m_siblingIndex < 0) { m_siblingIndex = transform.GetSiblingIndex(); }
                // Drawn last so the tile appears above its neighbours during the punch.
                transform.SetAsLastSibling();
                tweenParent.DOClickedPunch(0.5f).OnComplete(ResetSibling);
            }
            if (isAvailable)
            {
                GameManagerAppDrawing.Instance.CurrentCategory = data;
                DrawingGameSelectorController.Instance.OpenDrawingMenu();
                // The flag is cleared and saved only on the first successful open of a new
                // category.
                if (data.isNew)
                {
                    data.isNew = false;
                    UpdateIsNewUI();
                    ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.SaveCategoriesToJson();
                }
            }
            else
            {
                // Unavailable categories still get the punch feedback before the full-version
                // panel slides in from the bottom.
                UIManager.GetFullVersionTools.Open(false, UIManager.CanvasTween.fromBottom);
            }

        }

        private void ResetSibling()
        {
            if (m_siblingIndex >= 0)
            {
                this.transform.SetSiblingIndex(m_siblingIndex);
            }
        }
    }
}
