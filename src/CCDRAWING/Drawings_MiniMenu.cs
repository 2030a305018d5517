/*
 * Runs a brush-picking mini menu. The controller owns an array of ButtonAndBrush entries, each
 * pairing a button and icon with a line renderer and a sprite object. Initialize links the
 * controller to a DrawingBrushSelector, numbers the entries and wires each button to Select, which
 * calls back into the controller. The controller then hands the entry's renderers to the brush,
 * copies its sprite to the brush's feedback image and moves the highlight marker over the button.
 * Close hides the close button and the menu, and OnEnable shows the close button again.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using ELLEDEX;
using UnityEngine.Events;

namespace CCDRAWING
{
    public class BrushSelectorMiniMenuController : MonoBehaviour
    {
        [SerializeField]
        private RectTransform m_selectedFeedbackRectTrans = null;
        [SerializeField]
        private Button closeButton = null;
        [SerializeField]
        private ButtonAndBrush[] m_selectors = null;

        /// <summary>
        /// Null until an entry is selected.
        /// </summary>
        private ButtonAndBrush m_currentSelector;
        private DrawingBrushSelector m_drawingBrush;
        /// <summary>
        /// Set only by Initialize; callers can check it through IsInitialized before wiring again.
        /// </summary>
        private bool m_initialized;

        void Start()
        {
            if (closeButton)
            {
                closeButton.onClick.AddListener(Close);
            }
        }

        private void OnEnable()
        {
            if (closeButton)
            {
                closeButton.gameObject.SetActive(true);
            }
        }

        public bool IsInitialized()
        {
            return m_initialized;
        }

        /// <summary>
        /// Each entry's index equals its array position. Calling this twice adds a second Select
        /// listener to every button.
        /// </summary>
        public void Initialize(DrawingBrushSelector drawingBrush)
        {
            SetDrawingBrush(drawingBrush);
            for (int i = 0; i < m_selectors.Length; i++)
            {
                m_selectors[i].index = i;
                m_selectors[i].Init(this);
            }
            m_initialized = true;
        }


        public void SetDrawingBrush(DrawingBrushSelector drawingBrush)
        {
            m_drawingBrush = drawingBrush;
        }

        /// <summary>
        /// The brush is updated only once SetDrawingBrush or Initialize has supplied one. The
        /// marker takes the button's world position, so the entry's button must be assigned.
        /// </summary>
        public void SetSelectedButtonAndBrush(ButtonAndBrush buttonAndBrush)
        {
            m_currentSelector = buttonAndBrush;
            if (m_drawingBrush != null)
            {
                m_drawingBrush.SetBrushValues(m_currentSelector.lineRenderer, m_currentSelector.objectToInstantiate);
                if(m_drawingBrush.imageToSetForSelectedBrushFeedback != null)
                {
                    m_drawingBrush.imageToSetForSelectedBrushFeedback.sprite = m_currentSelector.sprite;
                }
            }
            if (m_selectedFeedbackRectTrans)
            {
                m_selectedFeedbackRectTrans.position = m_currentSelector.button.GetComponent<RectTransform>().position;
            }
        }

        /// <summary>
        /// Works only after Initialize, because Select uses the controller link set there. The
        /// index must be non-negative; indices at or past the array length are ignored.
        /// </summary>
        public void SelectBrushByIndex(int index)
        {
            if(m_selectors != null && index < m_selectors.Length)
            {
                m_currentSelector = m_selectors[index];
                m_currentSelector.Select();
            }
        }


        /// <summary>
        /// Hides the close button first; OnEnable restores it when the menu is shown again.
        /// </summary>
        public void Close()
        {
            if (closeButton != null)
            {
                closeButton.gameObject.SetActive(false);
            }
            gameObject.SetActive(false);
        }

        public ButtonAndBrush GetSelectedBrush()
        {
            return m_currentSelector;
        }
    }


    [Serializable]
    public class ButtonAndBrush
    {
        public Sprite sprite;
        public Image imageRenderer;
        public SVGImporter.SVGImage svgImageRenderer;
        public SVGImporter.SVGAsset svgAsset;
        public Button button;
        public LineRenderer lineRenderer;
        public SpriteRenderer objectToInstantiate;
        /// <summary>
        /// Stays -1 until Initialize assigns the array position.
        /// </summary>
        public int index = -1;

        private BrushSelectorMiniMenuController m_miniMenuController;
        public void Init(BrushSelectorMiniMenuController miniMenuController)
        {
            // A sprite with an Image wins; the SVG asset is used only when that pair is
            // incomplete.
            m_miniMenuController = miniMenuController;
            if (sprite != null && imageRenderer != null)
            {
                imageRenderer.sprite = sprite;
            }
            else if (svgAsset != null && svgImageRenderer != null)
            {
                svgImageRenderer.vectorGraphics = svgAsset;
            }
            button.onClick.AddListener(Select);
        }

        public void Select()
        {
            m_miniMenuController.SetSelectedButtonAndBrush(this);
        }
    }
}
