/*
 * Moves the player to this object's position at scene start, sets its scale, activates it and
 * resets its movement, then has the background parallax reposition its loop pieces. If the player
 * does not exist yet, the move waits for the player singleton's initialization event.
 */
using System.Collections;
using CU.Manager;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CU {
    public class SetPlayerStartPosition : MonoBehaviour {

        public bool setCarlStartScale = false;
        public Vector3 startScale = Vector3.one;
        public bool allowPlayerMovementOnStart = true;

        /// <summary>
        /// Records whether the handler was subscribed, so OnDestroy unsubscribes only in that case.
        /// </summary>
        private bool addedToAction = false;

        void Start() {
            if (PlayerControllerUnderwater.Transform != null) {
                addedToAction = false;
                SetPlayerToStartPosition();
            }
            else {
                addedToAction = true;
                Singleton<PlayerControllerUnderwater>.OnInitializedSingleton += SetPlayerToStartPosition;
            }


        }

        private void OnDestroy() {
            if (addedToAction)
                Singleton<PlayerControllerUnderwater>.OnInitializedSingleton -= SetPlayerToStartPosition;
        }

        public void SetPlayerToStartPosition() {
            ConsoleProDebug.LogToFilter("Setting Player Position: " + this.transform.position.ToString(), "Player");
            PlayerControllerUnderwater.Transform.position = this.transform.position;
            // Without setCarlStartScale the scale is forced to one, clearing any scale left from
            // an earlier placement.
            if (setCarlStartScale) {
                Singleton<PlayerControllerUnderwater>.Instance.gameObject.transform.localScale = startScale;
            } else {
                Singleton<PlayerControllerUnderwater>.Instance.gameObject.transform.localScale = ELLEDEX.Constants.Vectors.One;
            }
            
            Singleton<PlayerControllerUnderwater>.Instance.gameObject.SetActive(true);

            // Reset Movement
            if (PlayerControllerUnderwater.Movement != null) {
                PlayerControllerUnderwater.Movement.ResetRotation();
                PlayerControllerUnderwater.Movement.ResetTouchPosition();
                PlayerControllerUnderwater.Movement.ResetTargetSpeed();
                PlayerControllerUnderwater.Movement.AllowTouchMovement = allowPlayerMovementOnStart;
                ConsoleProDebug.LogToFilter("Reseting Movement. Movement Allowed: " + allowPlayerMovementOnStart, "Player");
            }
            StartCoroutine(RepositionLoopPieces());
        }

        /// <summary>
        /// Calls RepositionLoopPieces ten times, 0.1 seconds apart after a first 0.1 second wait,
        /// about one second in all, and stops early if the parallax object is destroyed, which
        /// Unity's null check detects.
        /// </summary>
        private IEnumerator RepositionLoopPieces() {
            WaitForSeconds wfs = new WaitForSeconds(0.1f);
            yield return wfs;
            BackgroundParallax bp = GameObject.FindObjectOfType<BackgroundParallax>();

            if (!bp)
                yield break;

            for (int k = 0; k < 10; k++) {

                if (!bp)
                    yield break;

                bp.RepositionLoopPieces();
                yield return wfs;
            }
        }
    }
}
