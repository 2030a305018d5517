using DG.Tweening;
using ELLEDEX;
using UnityEngine;

/// <summary>
/// Pops each child cloud in one after another with a staggered delay, then keeps each one turning a
/// full circle every rotationTweenTime seconds.
/// </summary>
public class ABCCloudsController : MonoBehaviour
{
    private Transform[] children;
    public float startScaleDelayBetweenClouds = 0.1f;
    public float startTweenTime = 0.25f;
    public float rotationTweenTime = 5f;

    private void Start()
    {
        children = new Transform[transform.childCount];
        float delay = 0;
        for (int i = 0; i < children.Length; i++)
        {
            children[i] = transform.GetChild(i);
            
            Vector3 scale = children[i].localScale;
            Vector3 eulers = children[i].eulerAngles;
            // Turns 360 degrees past the current angle. FastBeyond360 keeps this from being read
            // as no rotation.
            eulers.z += 360;

            children[i].localScale = Constants.Vectors.Zero;

            children[i].DOScale(scale, startTweenTime).SetEase(Ease.OutBack).SetDelay(delay);
            children[i].DORotate(eulers, rotationTweenTime, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
            // The delay grows linearly: with a step of 0.1, the fourth cloud starts after 0.3 s.
            delay += startScaleDelayBetweenClouds;
        }
    }
}
