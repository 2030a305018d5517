/*
 * Drives one tile in the drawing selection grid. Initialize wires the button and shows the
 * drawing's current SVG at once, then starts a coroutine that swaps in the asset once Addressables
 * delivers it. On a click, the tile is raised above its siblings while a punch tween plays, and is
 * then put back in its slot. If the drawing is available, or the tile is the drawing of the week,
 * it plays a sound, stores the drawing on the game manager and fades into the game scene.
 * Otherwise it opens the full-version panel. Initialize must run before any click, since the
 * handler reads the data it sets.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using static ELLEDEX.Constants;
using UnityEngine.UI;
using UnityEngine.Events;
using ELLEDEX;
using SVGImporter;

namespace CCDRAWING
{
    public class DrawingSelectPaintingAndLoadGameScene : MonoBehaviour
    {
        [Header("UI")]
        public Button button;
        public Transform tweenParent;
        public SVGImage image;
        public SVGImage paperImage;
        public RectTransform maskForSavedDrawing;
        public RawImage savedDrawingRawImage;
        public float screenYSavedImage = 950;
        public Color notAvailableBackgroundColor = Color.gray;
        public bool isDrawingOfTheWeek;
        [Header("Data")]
        public DrawingElementData drawingElementData;
        public string onClickedSound = "drawings_sfx_pencil_surface_one_shot.ogg";

        private SVGAsset m_drawingsSVGAsset;
        private int m_siblingIndex = -1;

        /// <summary>
        /// Call once per tile, because each call adds another click listener. A missing button or
        /// image falls back to this object's own components, and a missing tween parent falls back
        /// to its first child.
        /// </summary>
        public void Initialize(DrawingElementData drawingElementData)
        {
            this.drawingElementData = drawingElementData;

            if (button == null)
                button = GetComponent<Button>();

            if (image == null)
                image = GetComponent<SVGImage>();

            button.onClick.AddListener(LoadMainGameOrOpenGetFullVersion);
            
            // Shows whatever SVG the data already holds until the Addressables load below replaces
            // it.
            image.vectorGraphics = drawingElementData.svgAsset;

            if (tweenParent == null)
                tweenParent = transform.GetChild(0);

            UpdateUIDependingOnIsAvailable();

            StartCoroutine(AssignDrawingAsset());

            // Only one saved-drawing element is hidden: the raw image is hidden only when no mask
            // is assigned.
            if (maskForSavedDrawing)
                maskForSavedDrawing.gameObject.SetActive(false);
            else if (savedDrawingRawImage)
                savedDrawingRawImage.gameObject.SetActive(false);

        }

        private void OnDestroy()
        {
        }

        public void UpdateUIDependingOnIsAvailable()
        {
            // A locked drawing gets the grey paper colour, but the drawing of the week is painted
            // white whatever GetIsAvailable returns.
            bool isAvailable = drawingElementData.GetIsAvailable();
            if (isDrawingOfTheWeek)
                isAvailable = true;

            if(paperImage != null)
                paperImage.color = isAvailable ? Colors.White : notAvailableBackgroundColor;
        }

        private IEnumerator AssignDrawingAsset()
        {
            yield return drawingElementData.LoadSVGAssetFromAddressables(SetDrawingTexture);
        }

        private void SetDrawingTexture(SVGAsset svgAsset)
        {
            // The loaded asset is kept even if the image has gone, and the image is updated only
            // when it still exists.
            m_drawingsSVGAsset = svgAsset;
            if (image != null)
                image.vectorGraphics = m_drawingsSVGAsset;
        }

        public IEnumerator AssignSavedDrawings()
        {
            ConsoleProDebug.LogToFilter("Drawings saved in local data!", "NotImplemented");
            yield break;
        }

        void LoadMainGameOrOpenGetFullVersion()
        {
            StopCoroutine(AssignSavedDrawings());
            bool isAvailable = drawingElementData.GetIsAvailable();
            if (tweenParent != null)
            {
                // The home index is recorded only on the first click. If a second click lands
                // during the tween, the tile is already last, and recording again would make that
                // raised position its home slot.
                if (m_siblingIndex < 0)
                {
                    m_siblingIndex = transform.GetSiblingIndex();
                }

                // Putting the tile last draws it over its neighbours while it punches;
                // ResetSibling restores its slot when the tween completes.
                transform.SetAsLastSibling();

                tweenParent.DOClickedPunch(0.5f).OnComplete(ResetSibling);
            }

            if (isDrawingOfTheWeek)
            {
                isAvailable = true;
                // The weekly drawing is opened with no category set on the game manager.
                GameManagerAppDrawing.Instance.CurrentCategory = null;
            }

            if (isAvailable)
            {
                ELLEDEX.SoundManager.PlaySound(onClickedSound, false);
                GameManagerAppDrawing.Instance.SelectedDrawing = drawingElementData;
                ScenesManager.Instance.FadeAndLoadSceneAddressable("Drawings_Game");
            }
            else
            {
                UIManager.GetFullVersionTools.Open(false, UIManager.CanvasTween.fromBottom);
            }
        }

        void ResetSibling()
        {
            if(m_siblingIndex >= 0)
            {
                transform.SetSiblingIndex(m_siblingIndex);
            }
        }


    }
}
