/*
 * Teleports the player when its triggerer enters this trigger. Touch movement is locked while the
 * player moves to this object, spins twice and shrinks to nothing. TeleportPlayer then places it
 * at the target and zeroes its speed. After waitingTimeToReset it spins back and regrows over one
 * second, then touch movement is unlocked.
 */
using CU.Manager;
using ELLEDEX;
using static ELLEDEX.Constants;
using UnityEngine;

namespace CU
{
    public class PlayerTeleporter : MonoBehaviour
    {
        public Transform position;
        public float waitingTimeToReset = 1.5f;
        public float animationTime = 1f;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            Debug.Log("collision");
            if (collision.gameObject.Equals(PlayerControllerUnderwater.Triggerer.gameObject))
            {
                Debug.Log("teeeleporting!");
                PlayerControllerUnderwater.Movement.AllowTouchMovement = false;

                Tween.Launch(LeanTween.move(PlayerControllerUnderwater.GameObject, transform.position, animationTime - .05f)).setEaseInOutSine();
                Tween.Launch(LeanTween.rotateAround(PlayerControllerUnderwater.GameObject, Vectors.Forward, 720, animationTime)).setEaseInOutSine();
                // TeleportPlayer is passed with the scale tween, which runs for animationTime; the
                // move tween is .05 s shorter.
                Tween.Launch(LeanTween.scale(PlayerControllerUnderwater.GameObject, Vectors.Zero, animationTime), TeleportPlayer).setEaseInOutSine();
            }
        }

        void TeleportPlayer()
        {
            PlayerControllerUnderwater.Transform.position = position.position;
            PlayerControllerUnderwater.Movement.ResetDeltaSpeed();
            Tween.Launch(LeanTween.rotateAround(PlayerControllerUnderwater.GameObject, Vector3.forward, -720, 1f)).setEaseInOutSine().setDelay(waitingTimeToReset);
            Tween.Launch(LeanTween.scale(PlayerControllerUnderwater.GameObject, Vectors.One, 1f), () =>
            {
                PlayerControllerUnderwater.Movement.AllowTouchMovement = true;
            }).setEaseInOutSine().setDelay(waitingTimeToReset);
        }
    }
}
