using DG.Tweening;
using UnityEngine;

/// <summary>
/// A background gradient made of the sprites under this object; its alpha fades them all together.
/// </summary>
public class SpriteGradient : MonoBehaviour
{
    [Range(0f, 1f)]
    public float alpha = 1f;

    private SpriteRenderer[] m_renderers;

    public void SetAlpha(float value)
    {
        alpha = value;

        if (m_renderers == null)
        {
            m_renderers = GetComponentsInChildren<SpriteRenderer>(true);
        }

        for (int i = 0; i < m_renderers.Length; i++)
        {
            Color color = m_renderers[i].color;
            color.a = alpha;
            m_renderers[i].color = color;
        }
    }

    public Tweener TweenAlpha(float target, float duration)
    {
        DOTween.Kill(this);
        return DOTween.To(() => alpha, SetAlpha, target, duration).SetTarget(this);
    }
}
