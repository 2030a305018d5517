/*
 * Base for popup animations; PlayAfterTime invokes Play by name after a delay, so subclass
 * overrides run.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupBaseAnimation : MonoBehaviour
{
    #region Animation

    public virtual void ResetAnimation()
    {
    }

    public virtual void Play()
    {
    }

    public void PlayAfterTime(float time)
    {
        Invoke("Play", time);
    }
    #endregion
}
