using ELLEDEX.Interfaces;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A Spine character that plays its tap animation when tapped through TouchManager (it needs a
/// Collider2D), goes back to its idle animation, and tells OnTappedCallback. Taps are ignored
/// while allowTouch is off.
/// </summary>
public class LaunchAnimationOnTap : MonoBehaviour, ITouchTapOnObject
{
    public SkeletonAnimation skeleton;
    [SpineAnimation] public string idleAnimation = "idle";
    [SpineAnimation] public string tapAnimation = "action";
    public bool allowTouch = true;

    public UnityAction<LaunchAnimationOnTap, Vector3> OnTappedCallback;

    void Awake()
    {
        if (skeleton == null)
        {
            skeleton = GetComponent<SkeletonAnimation>();
        }
    }

    public bool OnTapOnObject(Vector3 worldPos)
    {
        if (!allowTouch || !isActiveAndEnabled)
        {
            return false;
        }

        if (skeleton != null)
        {
            skeleton.AnimationState.SetAnimation(0, tapAnimation, false);
            skeleton.AnimationState.AddAnimation(0, idleAnimation, true, 0f);
        }

        if (OnTappedCallback != null)
        {
            OnTappedCallback(this, worldPos);
        }
        return true;
    }
}
