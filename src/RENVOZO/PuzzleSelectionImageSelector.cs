/*
 * Drives one puzzle thumbnail in the selection menu. Initialize is a coroutine: it stores the
 * data, wires the click handler and tints the frame and image by availability, then waits while
 * the texture loads from Addressables into SetPuzzleTexture. Start registers with IAPManager so
 * that a purchase re-runs the tint, and OnDestroy unregisters and releases the loaded texture.
 * Clicking an available puzzle punches the tween parent, hands the texture to the game manager and
 * opens the game-mode menu; clicking an unavailable one opens the full-version screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ELLEDEX;
using ELLEDEX.IAP;
using ELLEDEX.Interfaces;
using static ELLEDEX.Constants;
using RENVOZO.Managers;
using UnityEngine.AddressableAssets;

namespace RENVOZO {
  public class PuzzleSelectionImageSelector : MonoBehaviour, IIapOnProductBoughtListener {

    public bool isPuzzleOfTheWeek;

    /// <summary>
    /// -1 means the original sibling index has not been captured yet; the first click records it,
    /// and every later punch restores that same index.
    /// </summary>
    int m_siblingIndex = -1;

    public UnityEngine.UI.Button button;
    public Transform parentTween;
    public UnityEngine.UI.RawImage image;
    public UnityEngine.UI.Image frameImage;
    public Texture puzzleTexture;
    public PuzzleElementData puzzleData;

    /// <summary>
    /// UpdateAvailableUI reads puzzleData immediately, so the tint is applied before the texture
    /// has finished loading.
    /// </summary>
    public IEnumerator Initialize(PuzzleElementData puzzleData) {
      this.puzzleData = puzzleData;
      if (button == null) {
        button = GetComponent<UnityEngine.UI.Button>();
      }
      if (button) {
        button.onClick.AddListener(OnPuzzleClicked);
      }
      UpdateAvailableUI();

      yield return puzzleData.LoadTextureFromAddressables(SetPuzzleTexture);
    }

    void Start() {
      IAPManager.AddOnProductBoughtListener(this);
    }

    private void OnDestroy() {
      // Setting the field to null after the release means a later check on this data object finds
      // nothing to release.
      if (puzzleData != null && puzzleData.texture != null) {
        ELLEDEX.AddressablesManager.ReleaseAsset<Texture2D>(puzzleData.texture);
        puzzleData.texture = null;
      }
      IAPManager.RemoveOnProductBoughtListener(this);
    }

    private void UpdateAvailableUI() {
      bool isAvailable = puzzleData.GetIsAvailable();
      if (isAvailable) {
        if (frameImage) {
          frameImage.color = ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.availableFrameColor;
        }
        image.color = Colors.White;
      }
      else {
        if (frameImage) {
          frameImage.color = ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.unavailableGrayColor;
        }
        image.color = ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.unavailableGrayColor;
      }
    }

    private void OnPuzzleClicked() {
      bool isAvailable = puzzleData.GetIsAvailable();
      if (isAvailable) {
        if (parentTween) {
          if (m_siblingIndex == -1) {
            m_siblingIndex = transform.GetSiblingIndex();
          }
          // Moving the item to the last sibling draws the punch above its neighbours until
          // ResetSiblingOrder puts it back.
          transform.SetAsLastSibling();
          parentTween.DOClickedPunch(0.5f).OnComplete(ResetSiblingOrder);
        }
        SoundManager.Settings.PlayOpenPositivePopupSound();
        GameManagerAppPuzzles.Instance.SelectedPuzzleTexture = puzzleTexture;
        PuzzleSelectionMenuController.Instance.OpenSelectGameModeMenu();
      }
      else {
        UIManager.GetFullVersionTools.Open();
      }
      // This runs whether or not the puzzle is available.
      if (isPuzzleOfTheWeek) {
        PuzzleSelectionMenuController.Instance.CurrentCategory = null;
      }
    }

    private void SetPuzzleTexture(Texture2D texture) {
      puzzleTexture = texture;
      if (image != null) {
        image.texture = puzzleTexture;
      }
    }


    public void OnProductBought(string productId) {
      UpdateAvailableUI();
    }

    public bool CallOnProductBought(string productId) {
      return true;
    }

    public int OnProductBoughtPriority() {
      return 2;
    }

    void ResetSiblingOrder() {
      transform.SetSiblingIndex(m_siblingIndex);
    }

  }
}
