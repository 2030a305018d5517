/*
 * Drives one category tile in the puzzle menu. Initialize stores the data and looks up any
 * components left unassigned: an SVG image in the children, a child named "Box_Image", and a
 * button on the tile itself or else in its children. It then sets the vector graphic, wires the
 * click and applies the "new" markers and the availability tint. Start registers with IAPManager
 * so that a purchase refreshes the tint. Clicking an available category punches the tile and then
 * either loads that category or reopens the puzzle menu without loading it. Clicking an
 * unavailable category opens the full-version screen.
 */
using UnityEngine;
using SVGImporter;
using DG.Tweening;
using ELLEDEX;
using ELLEDEX.Interfaces;
using ELLEDEX.IAP;
using static ELLEDEX.Constants;
using RENVOZO.Managers;

namespace RENVOZO {
  public class PuzzlesCategorySelectorUI : MonoBehaviour, IIapOnProductBoughtListener {

    public SVGImage categorySVGImage;
    public Transform tweenParent;
    public GameObject[] newDrawingSpecialGameObjects;
    public UnityEngine.UI.Button openCategoryButton;
    public UnityEngine.UI.Image boxImage;

    public CategoryPuzzlesData categoryData;
    public string categoryDataId = string.Empty;

    /// <summary>
    /// -1 means the original sibling index has not been captured; the first click stores it so that
    /// each punch can restore the same slot.
    /// </summary>
    int m_siblingIndex = -1;

    void Start() {
      IAPManager.AddOnProductBoughtListener(this);
    }

    private void OnDestroy() {
      IAPManager.RemoveOnProductBoughtListener(this);
    }

    public void Initialize(CategoryPuzzlesData categoryData) {
      this.categoryData = categoryData;
      if (categorySVGImage == null) {
        categorySVGImage = transform.GetComponentInChildren<SVGImage>();
      }
      if (boxImage == null) {
        Transform boxImageTransform = transform.Find("Box_Image");
        if (boxImageTransform) {
          boxImage = boxImageTransform.GetComponent<UnityEngine.UI.Image>();
        }
      }
      if (openCategoryButton == null) {
        openCategoryButton = GetComponent<UnityEngine.UI.Button>();
        if (openCategoryButton == null) {
          openCategoryButton = GetComponentInChildren<UnityEngine.UI.Button>();
        }
      }
      if (categorySVGImage) {
        categorySVGImage.vectorGraphics = categoryData.categorySVGAssetImage;
      }
      openCategoryButton.onClick.AddListener(OpenPuzzlesMenu);
      UpdateIsNewUI();
      UpdateIsAvailableUI();
    }

    public void UpdateIsNewUI() {
      if (newDrawingSpecialGameObjects != null) {
        for (int i = 0; i < newDrawingSpecialGameObjects.Length; i++) {
          // Every marker object follows the same isNew flag, so all of them are shown or hidden
          // together.
          newDrawingSpecialGameObjects[i].SetActive(categoryData.isNew);
        }
      }
    }

    public void UpdateIsAvailableUI() {
      // A missing category is treated as available and logged, so the tile stays in full colour
      // instead of turning gray.
      bool isAvailable = categoryData != null ? categoryData.GetIsAvailable() : true;
      if (categoryData == null) {
        ConsoleProDebug.LogToFilter("Category: null - ERROR! no data found, setting available to default = true!", "Debug");
      } else {
        ConsoleProDebug.LogToFilter(string.Format("Category {0} is available: {1}", categoryData.id, isAvailable), "Debug");
      }
      if (isAvailable) {
        if (categorySVGImage) {
          categorySVGImage.color = Colors.White;
        }
        if (boxImage) {
          boxImage.color = Colors.White;
        }
      } else {
        if (categorySVGImage) {
          categorySVGImage.color = ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.unavailableGrayColor;
        }
        if (boxImage) {
          boxImage.color = ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.unavailableGrayColor;
        }
      }
    }

    public void OpenPuzzlesMenu() {
      bool isAvailable = categoryData != null ? categoryData.GetIsAvailable() : true;
      if (categoryData == null) {
        ConsoleProDebug.LogToFilter("Clicked category: null - ERROR! no data found, setting available to default = true!", "Debug");
      }
      else {
        ConsoleProDebug.LogToFilter(string.Format("Clicked category: {0} - is available: {1}", categoryData.id, isAvailable.ToString()), "Debug");
      }
      if (isAvailable) {
        if (tweenParent) {
          if (m_siblingIndex == -1) {
            m_siblingIndex = transform.GetSiblingIndex();
          }
          // Moving the tile to the last sibling lets the punch draw over its neighbours until
          // ResetSiblingOrder returns it.
          transform.SetAsLastSibling();
          tweenParent.DOClickedPunch(0.5f).OnComplete(ResetSiblingOrder);
        }
        SoundManager.Settings.PlayOpenPositivePopupSound();
        // The check short-circuits, so a null current category skips the id comparison. For
        // example, if the current category is "A", clicking "A" reopens the menu without
        // reloading, and clicking "B" reloads.
        if (PuzzleSelectionMenuController.Instance.CurrentCategory == null || categoryData.id != PuzzleSelectionMenuController.Instance.CurrentCategory.id) {
          // This runs while CurrentCategory still points at the previous category, before it is
          // replaced on the next line.
          PuzzleSelectionMenuController.Instance.UnloadAddressableTextures();
          PuzzleSelectionMenuController.Instance.CurrentCategory = categoryData;
          GameManagerAppPuzzles.Instance.CurrentCategoryID = categoryData.id;
          PuzzleSelectionMenuController.Instance.OpenSelectPuzzleMenuLoadingCategory();
        }
        else {
          PuzzleSelectionMenuController.Instance.OpenSelectPuzzleMenuWithoutLoadingCategory();
        }
      } else {
        UIManager.GetFullVersionTools.Open();
      }
      // This also runs for unavailable categories, so tapping a locked category still clears its
      // "new" markers and saves that change.
      if (categoryData.isNew) {
        categoryData.isNew = false;
        UpdateIsNewUI();
        ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.SaveCategoriesToJson();
      }
    }

    public void ResetSiblingOrder() {
      transform.SetSiblingIndex(m_siblingIndex);
    }

    public void OnProductBought(string productId) {
      UpdateIsAvailableUI();
    }

    /// <summary>
    /// Returns true for every product id, so any purchase refreshes the tint.
    /// </summary>
    public bool CallOnProductBought(string productId) {
      return true;
    }

    public int OnProductBoughtPriority() {
      return 2;
    }

  }
}
