using UnityEngine;

namespace CU
{
    /// <summary>
    /// Applies alpha to the wave's sprites (the renderers are looked up again when asked).
    /// </summary>
    public class WaveAlphaController : MonoBehaviour
    {
        public float alpha = 1f;

        private SpriteRenderer[] m_renderers;

        public void UpdateShader(bool findRenderers = true)
        {
            if (findRenderers || m_renderers == null)
            {
                m_renderers = GetComponentsInChildren<SpriteRenderer>(true);
            }
            for (int i = 0; i < m_renderers.Length; i++)
            {
                Color color = m_renderers[i].color;
                color.a = Mathf.Clamp01(alpha);
                m_renderers[i].color = color;
            }
        }
    }
}
