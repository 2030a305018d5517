using UnityEngine;
using UnityEngine.UI;

namespace CCDRAWING
{
    /// <summary>
    /// One brush of the drawing game: its kind, the line renderer and the sprite it draws with,
    /// the stroke width, and the button image showing the option chosen for it.
    /// </summary>
    public class DrawingBrushSelector : MonoBehaviour
    {
        public enum BrushType
        {
            Pencil,
            Tampon,
            Pattern,
            Eraser
        }

        public BrushType brushType = BrushType.Pencil;
        public LineRenderer lineRenderer;
        public SpriteRenderer spriteToInstantiate;
        public float lineWidth = 1.0f;
        public Image imageToSetForSelectedBrushFeedback;

        /// <summary>
        /// The brush draws from then on with the given line renderer and stamps the given sprite.
        /// </summary>
        public void SetBrushValues(LineRenderer lineRenderer, SpriteRenderer spriteToInstantiate)
        {
            this.lineRenderer = lineRenderer;
            this.spriteToInstantiate = spriteToInstantiate;
        }
    }
}
