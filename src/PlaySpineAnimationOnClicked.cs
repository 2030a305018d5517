/*
 * Plays a looping idle animation on track 0. On each tap it plays a one-shot touch animation with
 * an optional delayed sound, then returns to idle.
 */
using Spine.Unity;
using UnityEngine;
using ELLEDEX;

[RequireComponent(typeof(SkeletonAnimation))]
public class PlaySpineAnimationOnClicked : MonoBehaviour, ELLEDEX.Interfaces.ITouchTapOnObject
{
    public SkeletonAnimation skeletonAnimation;

    [SpineAnimation(dataField = "skeletonAnimation")]
    public string idleAnimationName;

    [SpineAnimation(dataField = "skeletonAnimation")]
    public string touchAnimationName;

    public string soundToPlay;
    public float soundDelay;

    /// <summary>
    /// True from a tap until the touch animation's Complete event; taps in between are ignored.
    /// </summary>
    private bool m_playintTouchAnimation;

    private void Start()
    {
        if (!string.IsNullOrEmpty(idleAnimationName) && skeletonAnimation)
        {
            skeletonAnimation.AnimationState.SetAnimation(0, idleAnimationName, loop: true);
        }
    }

    public bool OnTapOnObject(Vector3 worldPos)
    {
        // Returns true on every path, including ignored taps and an empty touch animation name.
        if (m_playintTouchAnimation) return true;
        if (!string.IsNullOrEmpty(touchAnimationName))
        {
            m_playintTouchAnimation = true;
            if (!string.IsNullOrEmpty(soundToPlay))
            {
                SoundManager.PlaySoundWithDelay(soundToPlay, soundDelay);
            }
            skeletonAnimation.AnimationState.SetAnimation(0, touchAnimationName, false).Complete += OnAnimCompleted;

            if (!string.IsNullOrEmpty(idleAnimationName))
            {
                // The idle loop is queued behind the touch animation, so it starts when that
                // animation ends without needing another tap.
                skeletonAnimation.AnimationState.AddAnimation(0, idleAnimationName, loop: true, delay: 0f);
            }
        }
        return true;
    }

    void OnAnimCompleted(Spine.TrackEntry entry)
    {
        m_playintTouchAnimation = false;
    }
}
