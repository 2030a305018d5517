/*
 * Drives the alpha of the SkeletonGraphic on this object from a serialized 0 to 1 value, also in
 * edit mode, so the inspector slider or SetAlpha fades the skeleton live.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

namespace JALRITO
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(SkeletonGraphic))]
    public class SkeletonGraphicAlphaController : MonoBehaviour
    {
        /// <summary>
        /// When set, each alpha change first copies the skeleton's current color, keeping tint
        /// changes made elsewhere; otherwise the color cached in OnEnable is reused.
        /// </summary>
        public bool updateColor;

        Renderer rend;
        SkeletonGraphic skeleton;

        [Range(0, 1)]
        [SerializeField]
        float alpha = 1;

        /// <summary>
        /// Starts at 1 to match the default alpha, so the color is written only once the value
        /// first changes.
        /// </summary>
        float m_lastAlpha = 1;
        Color color = Color.white;

        void OnEnable()
        {
            skeleton = GetComponent<SkeletonGraphic>();
            color = skeleton.color;
        }

        void Update()
        {
            if (skeleton == null)
                skeleton = GetComponent<SkeletonGraphic>();

            if (skeleton == null)
                return;

            // The color is written only on frames where alpha changed.
            if (m_lastAlpha != alpha)
            {
                if (updateColor)
                    color = skeleton.color;

                color.a = alpha;
                skeleton.color = color;
                m_lastAlpha = alpha;
            }
        }

        public void SetAlpha(float alpha)
        {
            this.alpha = alpha;
        }

        public float GetAlpha()
        {
            return this.alpha;
        }
    }
}
