/*
 * Moves layered background pieces sideways as the main camera moves, so each layer drifts by a
 * fraction of the camera's motion. It also jumps pieces that fall far behind the player to the
 * other end of their strip. Awake reparents this object, and Start caches the camera position.
 * Start then turns each layer's effectForce into a negated scale, collects the layer's child
 * pieces and measures the strip width into xMargin. On frames where the camera moved, LateUpdate
 * shifts the pieces and, after more than two seconds of such frames, calls RepositionLoopPieces.
 * That method compares each piece with the player's x and uses lastPlayerXPosition to tell which
 * way the player went.
 */
using System;
using CU.Manager;
using UnityEngine;
using UnityEngine.Events;

namespace CU
{
    public class BackgroundParallax : MonoBehaviour
    {
        /// <summary>
        /// One parallax layer. For layers with a parallaxParent, Start overwrites pieces and
        /// xMargin, so inspector values for those two fields are replaced.
        /// </summary>
        [Serializable]
        public class ForceAndBackgrounds
        {
            public string name;                                 // Debug purpose
            public Transform parallaxParent;

            /// <summary>
            /// Negated into parallaxScales in Start. A positive value makes pieces shift in the
            /// same direction as the camera but by a smaller target amount, so the layer appears to
            /// lag behind.
            /// </summary>
            public float effectForce;                           // Forces
            public Transform[] pieces;                          // Background pieces

            /// <summary>
            /// The distance a looping piece is jumped by RepositionLoopPieces.
            /// </summary>
            public float xMargin;                               // Distance before backgrounds will move to the other parallax direction

            /// <summary>
            /// When true, a piece whose horizontal distance to the player exceeds
            /// playerMinDistanceToMove is left in place that frame. This needs
            /// PlayerControllerUnderwater.Transform to be non-null during LateUpdate.
            /// </summary>
            public bool moveOnlyWhenPlayerIsNear;
            /// <summary>
            /// When false, Start detaches the layer's parent to the scene root and
            /// RepositionLoopPieces skips the layer.
            /// </summary>
            public bool loop = true;
            /// <summary>
            /// Chooses how Start measures xMargin: from the last piece's SpriteRenderer width, or
            /// from the span of the last piece's own children.
            /// </summary>
            public bool isSprite = true;                        // True if it is a parallax for sprites
        }

        [SerializeField] private Transform parent;
        /// <summary>
        /// When true and a TeleportPlayerAndCamera exists, that object replaces the serialized
        /// parent in Awake.
        /// </summary>
        [SerializeField] private bool useTeleporterAsParent = true;

        public float smoothing = 1f;                            // Speed that background has to reaches its new x position
        public ForceAndBackgrounds[] parallaxEffects;

        /// <summary>
        /// Compared only against horizontal distance, and only for layers with
        /// moveOnlyWhenPlayerIsNear.
        /// </summary>
        [SerializeField] private float playerMinDistanceToMove = 50;

        /// <summary>
        /// Indexed the same as parallaxEffects.
        /// </summary>
        private float[] parallaxScales;                         // Proportion between camera movement and backgrounds movement
        [SerializeField]
        private bool play = true;                               // To play or not play the parallax
        private Transform cam;                                  // Camera position
        private Vector3 previousCamPos;                         // Save the previous camera x position
        /// <summary>
        /// Pieces within 300 units of the player on x are never jumped by the loop.
        /// </summary>
        private float distanceToReplace = 300;                  // distance from the center to replace the pieces

        /// <summary>
        /// These three fields drive the timed pause. LateUpdate counts timer up to pausedTimeToWait
        /// and then resumes the parallax.
        /// </summary>
        private float pausedTimeToWait;
        private bool pausedForXTime;
        private float timer;

        // Reposition loop
        private float loopTimer;
        /// <summary>
        /// Player x at the previous reposition. If the player's x has grown since then, the player
        /// moved right; otherwise the code treats the player as moving left.
        /// </summary>
        private float lastPlayerXPosition;

        private void Awake()
        {
            // If no teleporter is found, the serialized parent is kept. A null parent places this
            // object at the scene root.
            if (useTeleporterAsParent)
            {
                TeleportPlayerAndCamera tp = FindObjectOfType<TeleportPlayerAndCamera>();
                if (tp)
                {
                    parent = tp.transform;
                }
            }

            transform.SetParent(parent);
            // Camera.main must exist when Awake runs, or this line throws.
            cam = Camera.main.transform;
        }

        private void Start()
        {
            // Get the reference
            previousCamPos = cam.position;

            // Set the parallax scales and create the background pieces
            parallaxScales = new float[parallaxEffects.Length];
            for (int i = 0; i < parallaxEffects.Length; i++)
            {
                // The scale is stored before the parent check, so a skipped layer still has a
                // scale that LateUpdate uses.
                parallaxScales[i] = parallaxEffects[i].effectForce * -1;
                
                // A layer without a parent is logged and skipped here, but LateUpdate still moves
                // any pieces assigned to it in the inspector.
                if (parallaxEffects[i].parallaxParent == null)
                {
                    Debug.LogError("no parallax parent assigned for: " + parallaxEffects[i].name);
                    continue;
                }

                if (!parallaxEffects[i].loop)
                {
                    // Detaching keeps a non-looping layer from following this object when its
                    // parent moves.
                    parallaxEffects[i].parallaxParent.SetParent(null);
                }

                // Pieces are the parent's direct children in sibling order. The first and the last
                // child serve as the strip ends, so at least one child is required.
                parallaxEffects[i].pieces = new Transform[parallaxEffects[i].parallaxParent.childCount];
                for (int j = 0; j < parallaxEffects[i].pieces.Length; j++)
                {
                    parallaxEffects[i].pieces[j] = parallaxEffects[i].parallaxParent.GetChild(j);
                }

                if (parallaxEffects[i].isSprite)
                {
                    // Sprite case: last piece x plus its sprite width, plus first piece x.
                    // Example: last at 20, width 10, first at 0 gives a margin of 30.
                    parallaxEffects[i].xMargin = Mathf.Abs(
                        (parallaxEffects[i].pieces[
                            parallaxEffects[i].parallaxParent.childCount - 1
                        ].localPosition.x + 
                         parallaxEffects[i].pieces[
                             parallaxEffects[i].parallaxParent.childCount - 1
                         ].GetComponent<SpriteRenderer>().bounds.size.x) + 
                        parallaxEffects[i].pieces[0].localPosition.x);
                }
                else
                {
                    // Non-sprite case: the last piece's width is the gap between its first and
                    // last child, and 15 units of padding are added. Example: last piece at 40
                    // with children at 0 and 25, first piece at 0 gives 40 + 25 + 15 + 0 = 80.
                    Transform lastParallaxPiece = parallaxEffects[i].pieces[
                        parallaxEffects[i].parallaxParent.childCount - 1];
                    parallaxEffects[i].xMargin = Mathf.Abs((lastParallaxPiece.localPosition.x +
                                                            Mathf.Abs(
                                                                lastParallaxPiece.GetChild(
                                                                        lastParallaxPiece.childCount - 1)
                                                                    .transform.localPosition.x -
                                                                lastParallaxPiece.GetChild(0).transform
                                                                    .localPosition.x)) + 15 +
                                                            parallaxEffects[i].pieces[0].localPosition.x);
                }
            }

            // If the player does not exist yet, lastPlayerXPosition stays 0 until the first
            // reposition.
            if (PlayerControllerUnderwater.Transform != null)
            {
                lastPlayerXPosition = PlayerControllerUnderwater.Transform.position.x;
            }
        }

        /// <summary>
        /// While play is false, LateUpdate moves nothing but still records the camera position.
        /// Camera motion during a pause is therefore never applied later.
        /// </summary>
        public void PlayParallax(bool play)
        {
            this.play = play;
        }

        /// <summary>
        /// A new call resets the timer, so the wait restarts from the latest call. The default is
        /// 0.1 seconds.
        /// </summary>
        public void PauseParallaxXTime(float time = 0.1f)
        {
            PlayParallax(false);
            pausedTimeToWait = time;
            timer = 0;
            pausedForXTime = true;
        }

        private void LateUpdate()
        {
            if (pausedForXTime)
            {
                // Uses scaled time, so the pause lasts longer when Time.timeScale is reduced.
                timer += Time.deltaTime;
                if (timer > pausedTimeToWait)
                {
                    pausedForXTime = false;
                    timer = 0;
                    PlayParallax(true);
                }
            }
            
            // Exact Vector3 comparison: a change on any axis passes this test, though only the x
            // change produces movement.
            if (play && !previousCamPos.Equals(cam.position))
            {
                for (int i = 0; i < parallaxEffects.Length; i++)
                {
                    // Calculate the parallax (-1 is the inverse effect) times the moviment of the camera
                    float parallax = (previousCamPos.x - cam.position.x) * parallaxScales[i];

                    // For each background pieces...
                    for (int j = 0; j < parallaxEffects[i].pieces.Length; j++)
                    {
                        // Distance is measured on x only, per piece, so pieces of one layer can
                        // move while others stay still.
                        if (parallaxEffects[i].moveOnlyWhenPlayerIsNear)
                        {
                            if ((Mathf.Abs((PlayerControllerUnderwater.Transform.position.x - parallaxEffects[i].pieces[j].position.x))) >
                                playerMinDistanceToMove)
                            {
                                continue;
                            }
                        }
                        // Get the target x position (parallax position + current position)
                        float backgroundTargetPosX = parallaxEffects[i].pieces[j].position.x + parallax;

                        // Create the target position that is the background position
                        Vector3 backgroundTargetPos = new Vector3(backgroundTargetPosX,
                            parallaxEffects[i].pieces[j].position.y,
                            parallaxEffects[i].pieces[j].position.z);

                        // Fade between current position and the target position using Lerp
                        parallaxEffects[i].pieces[j].position = Vector3.Lerp(
                            parallaxEffects[i].pieces[j].position,
                            backgroundTargetPos,
                            smoothing * Time.deltaTime);

                    }
                }

                // The timer only advances on frames where the parallax plays and the camera moved.
                loopTimer += Time.deltaTime;
                if (loopTimer > 2f)
                {
                    RepositionLoopPieces();
                    loopTimer = 0;
                }
            }
            
            // Set the previous camera position to the camera position at the end of the frame
            previousCamPos = cam.position;
        }

        /// <summary>
        /// Requires PlayerControllerUnderwater.Transform to be non-null. Each call shifts a piece
        /// by at most one xMargin. Example: player moved from 400 to 500, piece at 150: the
        /// distance is −350, beyond 300 and behind the player, so the piece jumps to 150 + xMargin.
        /// </summary>
        public void RepositionLoopPieces()
        {
            float playerXPosition = PlayerControllerUnderwater.Transform.position.x;
            
            // For each parallax pieces...
            for (int i = 0; i < parallaxEffects.Length; i++)
            {
                if (!parallaxEffects[i].loop)
                {
                    continue;
                }
                
                for (int j = 0; j < parallaxEffects[i].pieces.Length; j++)
                {
                    // Destroyed pieces are skipped.
                    if (parallaxEffects[i].pieces[j] == null)
                    {
                        continue;
                    }

                    Vector3 actualPosition = parallaxEffects[i].pieces[j].position;

                    // Calculate the distance between the actual and the target
                    float distance = actualPosition.x - playerXPosition;

                    // If the distance is higher than a margin value (distanceToReplace)...
                    if (Mathf.Abs(distance) > distanceToReplace)
                    {
                        // If the player has not moved, this takes the leftward branch, so only
                        // pieces far to the right are moved back.
                        if (lastPlayerXPosition < playerXPosition)
                        {
                            if (distance < 0)
                            {
                                actualPosition.x = actualPosition.x + parallaxEffects[i].xMargin;
                            }
                        }
                        else
                        {
                            if (distance > 0)
                            {
                                actualPosition.x = actualPosition.x - parallaxEffects[i].xMargin;
                            }
                        }
                    }
                    
                    // Apply the new position
                    parallaxEffects[i].pieces[j].position = actualPosition;
                }
            }

            lastPlayerXPosition = PlayerControllerUnderwater.Transform.position.x;
        }

    }
}
