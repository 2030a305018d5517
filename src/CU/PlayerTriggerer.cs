/*
 * Reacts to the player's 2D trigger contacts with three layers of animation colliders, each
 * resolved to a SpineAnimationBase on the collider's object or its parents. Entering a
 * trigger-layer collider plays the passive animation; entering a zone shows the zone indicator and
 * starts counting toward the primary animation, and leaving it stops the count.
 * activeAnimationLaunched is cleared on leaving the zone, or, with useSecondTriggerToExit, only on
 * leaving a separate exit trigger, which also resets the animation to its first idle loop.
 */
using UnityEngine;
namespace CU
{
    /// <summary>
    /// Unity sends trigger messages only when one of the two colliders has a Rigidbody2D, hence the
    /// required component.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(CircleCollider2D))]
    public class PlayerTriggerer : MonoBehaviour {
        [HideInInspector] public CircleCollider2D CircleCollider;

        void Start() {
            // Assigned in Start, so the field is null until then.
            this.CircleCollider = GetComponent<CircleCollider2D>();
        }
        private void OnTriggerEnter2D(Collider2D collider ) {

            if (collider.gameObject.layer.Equals((int)CU.GameConstants.Layers.ACTIVE_ANIMATION_TRIGGER)) {
                // The component may sit on the collider itself or on a parent; a miss on both logs
                // an error and ignores the contact.
                SpineAnimationBase animationBase = collider.gameObject.GetComponent<SpineAnimationBase>(); 
                if (!animationBase)
                {
                    animationBase = collider.gameObject.GetComponentInParent<SpineAnimationBase>();
                }
                if (!animationBase) {
                    Debug.LogError("no spine animation component attached to trigger: " + collider.gameObject.name, collider.gameObject);
                    return;
                }
                animationBase.LaunchPasiveAnimation();
            } else if (collider.gameObject.layer.Equals((int)CU.GameConstants.Layers.ACTIVE_ANIMATION_ZONE))
            {
                SpineAnimationBase animationBase = collider.gameObject.GetComponent<SpineAnimationBase>();
                if (!animationBase)
                    animationBase = collider.gameObject.GetComponentInParent<SpineAnimationBase>();
                if (!animationBase) {
                    Debug.LogError("no spine animation component attached to trigger: " + collider.gameObject.name, collider.gameObject);
                    return;
                }
                // Nothing starts while activeAnimationLaunched is set or the player is in
                // spectator mode.
                if (!animationBase.activeAnimationLaunched && !CU.Manager.PlayerControllerUnderwater.Animation.InSpectatorMode) {
                    CU.Manager.PlayerControllerUnderwater.Animation.ShowEnteredActiveAnimationZone();
                    animationBase.StartCountingForPrimaryAnimation();
                }
            }
        }
        private void OnTriggerExit2D(Collider2D collider ) {
            if (collider.gameObject.layer.Equals((int)CU.GameConstants.Layers.ACTIVE_ANIMATION_ZONE))
            {
                // Runs before the component lookup, so the indicator hides even when no animation
                // component is found.
                CU.Manager.PlayerControllerUnderwater.Animation.HideEnteredActiveAnimationZone(true);
                SpineAnimationBase animationBase = collider.gameObject.GetComponent<SpineAnimationBase>();
                if (!animationBase)
                    animationBase = collider.gameObject.GetComponentInParent<SpineAnimationBase>();
                if (!animationBase)
                {
                   Debug.LogError("no spine animation component attached to trigger: " + collider.gameObject.name, collider.gameObject);
                    return;
                }

                animationBase.StopCountingForPrimaryAnimation();
                // With useSecondTriggerToExit the launched flag stays set here and is cleared only
                // by the exit trigger below.
                if(!animationBase.useSecondTriggerToExit)
                    animationBase.activeAnimationLaunched = false;
            }else if (collider.gameObject.layer.Equals((int)CU.GameConstants.Layers.ACTIVE_ANIMATION_EXIT_TRIGGER))
            {
                SpineAnimationBase animationBase = collider.gameObject.GetComponent<SpineAnimationBase>();
                if (!animationBase)
                    animationBase = collider.gameObject.GetComponentInParent<SpineAnimationBase>();
                if (!animationBase)
                {
                    Debug.LogError("no spine animation component attached to trigger: " + collider.gameObject.name, collider.gameObject);
                    return;
                }
                if (animationBase.useSecondTriggerToExit) {
                    animationBase.activeAnimationLaunched = false;
                    animationBase.ResetAnimationToFirstLoopIdle();
                }
            }
        }
    }
}
