/*
 * Represents one selectable option for the stamp, pattern or eraser tools. Selecting it pushes its
 * line renderer and sprite, or its eraser width, onto the brush currently selected on the drawing
 * controller. It also copies its UI sprite onto the feedback image of the brushes of its kind, and
 * becomes the controller's selected option of that kind, unselecting the one it replaces. Init
 * runs lazily, from Start or from the first Select, and ends by hiding the selection marker.
 * Selection is shown only by the marker child's active state, while the controller keeps one
 * current option per kind.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace CCDRAWING
{
    public class DrawingsPatternSelector : MonoBehaviour
    {
        [Header("Main Params")]
        public LineRenderer lineRenderer;
        public SpriteRenderer spriteRendToInstantiate;
        public float eraserWidth;
        public string selectionSound;

        [Header("Optional / Auto Params")]
        public Button button;
        public Sprite spriteForUI;
        public RectTransform selectedFeedbackRectTrans;

        /// <summary>
        /// Lets Select run before Start and keeps Init from adding the click listener twice.
        /// </summary>
        bool m_init = false;

        public float patternLineWidth = 1.0f;
        public DrawingBrushSelector.BrushType type = DrawingBrushSelector.BrushType.Tampon;
        public float selectionSoundPitch = 1;

        private void Start()
        {
            if (!m_init)
                Init();
        }

        void Init()
        {

            if (button == null)
                button = GetComponent<Button>();

            if (spriteForUI == null && GetComponent<Image>() != null)
                spriteForUI = GetComponent<Image>().sprite;

            // With no marker assigned, the first child is used if the object has one.
            if (selectedFeedbackRectTrans == null && transform.childCount >= 1)
                selectedFeedbackRectTrans = transform.GetChild(0).GetComponent<RectTransform>();

            if(button)
                button.onClick.AddListener(Select);

            // Hides the marker at setup. When Init is reached from Select, the end of Select shows
            // it again.
            Unselect();

            m_init = true;
        }

        public void Select()
        {
            Select(true);
        }

        /// <summary>
        /// Passing false selects silently, for code that sets a choice without user input.
        /// </summary>
        public void Select(bool playSound)
        {
            if (!m_init)
                Init();

            // Any other option type is rejected before anything on the controller is changed.
            if (type != DrawingBrushSelector.BrushType.Tampon &&
                type != DrawingBrushSelector.BrushType.Pattern &&
                type != DrawingBrushSelector.BrushType.Eraser)
            {
                Debug.LogError("Not a valid type!");
                return;
            }

            if(playSound && !string.IsNullOrEmpty(selectionSound))
            {
                ELLEDEX.SoundManager.PlaySound(selectionSound, false).SetPitch(selectionSoundPitch);
            }

            // The selected brush's own type, not this option's type, decides what is applied. A
            // pattern option chosen while a stamp brush is active still hands its renderer and
            // sprite to that stamp brush.
            DrawingBrushSelector brush = DrawingController.Instance.selectedBrush;
            if(brush != null)
            {
                // Only a stamp, pattern or eraser brush takes an option; any other brush (the
                // pencil) is left as it is.
                if (brush.brushType == DrawingBrushSelector.BrushType.Tampon ||
                    brush.brushType == DrawingBrushSelector.BrushType.Pattern ||
                    brush.brushType == DrawingBrushSelector.BrushType.Eraser)
                {
                    if (brush.brushType == DrawingBrushSelector.BrushType.Pattern || brush.brushType == DrawingBrushSelector.BrushType.Tampon)
                    {
                        brush.SetBrushValues(lineRenderer, spriteRendToInstantiate);

                        if(brush.brushType == DrawingBrushSelector.BrushType.Pattern)
                        {
                            brush.lineWidth = patternLineWidth;
                            brush.lineRenderer.widthMultiplier = patternLineWidth;
                            brush.lineRenderer.startWidth = 1;
                            brush.lineRenderer.endWidth = 1;
                        }
                    }
                    else
                    {
                        if (brush.lineRenderer != null)
                        {
                            // An eraser brush takes only the width, and only when it has a line
                            // renderer.
                            brush.lineWidth = eraserWidth;
                        }
                    }
                    DrawingController.Instance.selectedBrush = brush;
                }
            }

            //set the feedback sprite of the brushes of the same type
            for (int i = 0; i < DrawingController.Instance.brushes.Length; i++)
            {
                // Only stamp and pattern brushes get a feedback sprite, so each such brush in the
                // controller's list needs a feedback image assigned.
                if (type == DrawingBrushSelector.BrushType.Tampon && DrawingController.Instance.brushes[i].brushType == DrawingBrushSelector.BrushType.Tampon)
                {
                    DrawingController.Instance.brushes[i].imageToSetForSelectedBrushFeedback.sprite = spriteForUI;
                }
                else if (type == DrawingBrushSelector.BrushType.Pattern && DrawingController.Instance.brushes[i].brushType == DrawingBrushSelector.BrushType.Pattern)
                {
                    DrawingController.Instance.brushes[i].imageToSetForSelectedBrushFeedback.sprite = spriteForUI;
                }
            }


            if (type == DrawingBrushSelector.BrushType.Pattern)
            {
                // Reselecting the current option first hides its own marker; the end of this
                // method then shows it again.
                if (DrawingController.Instance.selectedPattern != null)
                {
                    DrawingController.Instance.selectedPattern.Unselect();
                }
                DrawingController.Instance.selectedPattern = this;
            }
            else if (type == DrawingBrushSelector.BrushType.Tampon)
            {
                if (DrawingController.Instance.selectedTampon != null)
                {
                    DrawingController.Instance.selectedTampon.Unselect();
                }
                DrawingController.Instance.selectedTampon = this;
            }
            else if (type == DrawingBrushSelector.BrushType.Eraser)
            {
                if (DrawingController.Instance.selectedEraser != null)
                {
                    DrawingController.Instance.selectedEraser.Unselect();
                }
                DrawingController.Instance.selectedEraser = this;
            }

            if (selectedFeedbackRectTrans)
                selectedFeedbackRectTrans.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only hides the marker and leaves the controller's selected slot unchanged.
        /// </summary>
        public void Unselect()
        {
            if (selectedFeedbackRectTrans)
                selectedFeedbackRectTrans.gameObject.SetActive(false);
        }
    }
}
