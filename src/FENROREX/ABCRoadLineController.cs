/*
 * Grows the first SpriteRenderer found on this object or its children from zero back to its
 * authored scale after a delay.
 */
using UnityEngine;
using DG.Tweening;


namespace FENROREX
{
    public class ABCRoadLineController : MonoBehaviour
    {
        public float delay = 0.15f;
        public float animationTime = 0.25f;

        private void Start()
        {
            SpriteRenderer childSpriteRenderer = GetComponentInChildren<SpriteRenderer>();

            // Saved before zeroing; the tween targets it.
            Vector3 childScale = childSpriteRenderer.transform.localScale;
            childSpriteRenderer.transform.localScale = ELLEDEX.Constants.Vectors.Zero;

            childSpriteRenderer.transform.DOScale(childScale, animationTime).SetDelay(delay).SetEase(Ease.OutSine);
        }
    }
}
