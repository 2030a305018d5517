using ELLEDEX.Interfaces;
using UnityEngine;

namespace CU
{
    /// <summary>
    /// Sits on a creature's tap trigger: a tap on it plays the creature's secondary animation.
    /// </summary>
    public class LaunchSecondaryAnimationOnTap : MonoBehaviour, ITouchTapOnObject
    {
        public SpineAnimationBase animator;

        public bool OnTapOnObject(Vector3 worldPos)
        {
            if (animator == null)
            {
                return false;
            }
            animator.OnTapOnObject(worldPos);
            return true;
        }
    }
}
