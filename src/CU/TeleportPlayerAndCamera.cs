/*
 * Loops the player, camera and parallax over a finite map by moving a root object they are
 * parented to. The root sits at either the start or the end point. When the camera crosses the
 * middle point, the children are unparented and the root moves to the matching end. When the
 * camera then passes teleportPosition on that side, they are reparented and the root jumps to the
 * other end, carrying them along. PoolableGameObject's shared container is parented the same way
 * so pooled objects move with them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CU.Manager;
using UnityPooler;

namespace CU
{
	/// <summary>
	/// Also runs in the editor, but Start exits at once outside play mode and Update waits on
	/// initialized.
	/// </summary>
	[ExecuteInEditMode]
	public class TeleportPlayerAndCamera : MonoBehaviour
	{
		[Header("References")]
		public Transform teleportPosition = null;
		public GameObject startPointOfMap = null;
		public GameObject middlePointOfMap = null;
		public GameObject endPointOfMap = null;
		public BackgroundParallax parallax = null;
		[Header("Editor")]
		[SerializeField] private bool positionInStartMap = false;
		[SerializeField] private bool positionInEndMap = false;
		[Header("Read Values")]
		public bool isInEndOfMap = false;
		public bool playerIsInSecondHalfOfMap = false;

		private bool initialized = false;
		private bool lastPlayerIsInSecondHalfOfMap;

		/// <summary>
		/// Falls back to tagged scene objects for any unset points, then waits for the player
		/// singleton, giving up and destroying itself after 50000 frames.
		/// </summary>
		private IEnumerator Start()
		{
			if (!Application.isPlaying)
				yield break;

			initialized = false;

			if (startPointOfMap == null)
			{
				startPointOfMap = GameObject.FindGameObjectWithTag("StartMapPosition");
			}
			if (endPointOfMap == null)
			{
				endPointOfMap = GameObject.FindGameObjectWithTag("EndMapPosition");
			}
			if (middlePointOfMap == null)
			{
				middlePointOfMap = GameObject.FindGameObjectWithTag("MiddleMapPosition");
			}
			if (startPointOfMap == null || endPointOfMap == null || middlePointOfMap == null)
            {
				Debug.LogError("could not find start and end points for map teleportation");
            }
			transform.position = endPointOfMap.transform.position;

			if (parallax == null)
				parallax = GetComponentInChildren<BackgroundParallax>();

			int count = 0;
			while (Singleton<PlayerControllerUnderwater>.Instance == null)
            {
				count++;
				if (count > 50000)
				{
					Debug.LogError("Could not initialize player!");
					Destroy(gameObject);
					yield break;
				}
				
				yield return null;
			}

			SetPlayerAndCamAsChild(true);

			ConsoleProDebug.LogToFilter("Camera Underwater Exists: " + (CameraMapUnderwater.Instance != null), "Debug");
			ConsoleProDebug.LogToFilter("Teleport Position Exists: " + (teleportPosition != null), "Debug");
			ConsoleProDebug.LogToFilter("Parented Container Exists: " + (PoolableGameObject.parentedContainter != null), "Debug");

			isInEndOfMap = CameraMapUnderwater.Instance.transform.localPosition.x > teleportPosition.localPosition.x;
			// Set to the opposite of the current flag so the first Update always takes the
			// repositioning branch.
			lastPlayerIsInSecondHalfOfMap = !playerIsInSecondHalfOfMap;

			PoolableGameObject.SetParentedContainerParent(transform);
			if (PoolableGameObject.parentedContainter != null)
				PoolableGameObject.parentedContainter.localPosition = Vector3.zero;

			initialized = true;

			ConsoleProDebug.LogToFilter("Teleporter properly init without errors!", "Debug");
		}

        private void Update()
        {
			if (!initialized)
				return;

			playerIsInSecondHalfOfMap = CameraMapUnderwater.Instance.transform.position.x > middlePointOfMap.transform.position.x;

			// Crossing the middle moves the root only while the children are detached, so they
			// keep their world positions; the frame ends there.
			if (playerIsInSecondHalfOfMap != lastPlayerIsInSecondHalfOfMap)
            {
				if (playerIsInSecondHalfOfMap)
                {
					PoolableGameObject.SetParentedContainerParent(null);
					SetPlayerAndCamAsChild(false);
					base.transform.position = endPointOfMap.transform.position;
					isInEndOfMap = true;
                }
                else
                {
					PoolableGameObject.SetParentedContainerParent(null);
					SetPlayerAndCamAsChild(false);
					base.transform.position = startPointOfMap.transform.position;
					isInEndOfMap = false;
                }
				lastPlayerIsInSecondHalfOfMap = playerIsInSecondHalfOfMap;
				return;
			}

			// Example: the camera is in the second half and isInEndOfMap is true. Once its x
			// exceeds teleportPosition's, everything is reparented and the root moves from the end
			// point to the start point, shifting the player and camera by start minus end, and the
			// parallax pauses.
			if (playerIsInSecondHalfOfMap && isInEndOfMap && CameraMapUnderwater.Instance.transform.position.x > teleportPosition.position.x)
			{
				PoolableGameObject.SetParentedContainerParent(transform, false);
				PoolableGameObject.parentedContainter.localPosition = Vector3.zero;
				SetPlayerAndCamAsChild(true);
				if (parallax != null)
					parallax.PauseParallaxXTime();

				transform.position = startPointOfMap.transform.position;
				isInEndOfMap = false;
			}
            else
            {
				// Mirror case: in the first half with the root at the start, moving below
				// teleportPosition sends the root to the end point.
				if (!playerIsInSecondHalfOfMap && !isInEndOfMap && CameraMapUnderwater.Instance.transform.position.x < teleportPosition.position.x)
                {
					PoolableGameObject.SetParentedContainerParent(transform, false);
					PoolableGameObject.parentedContainter.localPosition = Vector3.zero;
					SetPlayerAndCamAsChild(true);
					if (parallax != null)
						parallax.PauseParallaxXTime();

					transform.position = endPointOfMap.transform.position;
					isInEndOfMap = true;
				}
					
			}
		}

		/// <summary>
		/// Passing false detaches the objects to the scene root. parallax must not be null here.
		/// </summary>
		private void SetPlayerAndCamAsChild(bool child)
        {
            if (PlayerControllerUnderwater.Instance)
            {
				Transform parent = child ? transform : null;
				PlayerControllerUnderwater.Transform.SetParent(parent);
				CameraMapUnderwater.Instance.transform.SetParent(parent);
				parallax.transform.SetParent(parent);
            }
            else
            {
				Debug.LogError("No player controller found on scene!");
            }
		}
	}

}
