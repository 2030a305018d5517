/*
 * Drives an underwater player character's position and facing from touch input, from scripted
 * go-to and look-at requests, and from scene changes. Touch callbacks record a world point and
 * choose between following, with speed eased by time and distance, and dragging, which
 * smooth-damps toward the finger. Update then applies touch movement, a custom target position or
 * a custom look-at target, in that order of priority. Every move passes through a vertical clamp
 * that also raises enter and exit events for the top band. SetCarlMoving ties the walk and idle
 * animations to a looping motor sound, which fades out before Update stops it.
 */
using DG.Tweening;
using ELLEDEX;
using static ELLEDEX.Constants;
using ELLEDEX.Functions;
using ELLEDEX.Interfaces;
using CU.Manager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

namespace CU
{
    public class PlayerMovement : MonoBehaviour, ITouchLong
    {
        [Header("References")]
        [SerializeField]
        private Transform player;

        /// <summary>
        /// rotationZPivot turns around Z toward the heading angle. rotationXPivot flips around
        /// local X by 180 degrees when the heading points left (|angle| &gt; 90); see LookAtAngle.
        /// </summary>
        public Transform rotationZPivot;
        public Transform rotationXPivot;
        public Transform camPositionMenu;

        public Transform followingSlotsParent;
        [HideInInspector]
        public FollowingSlot[] followingSlots;
        /// <summary>
        /// One slot per child of followingSlotsParent; free starts true and is not changed anywhere
        /// in this class.
        /// </summary>
        public class FollowingSlot
        {
            public Transform transform;
            public bool free = true;
        }

        [Header("Sounds")]
        public string motorSound = "SFX/sfx_ingame_submarine_walk";
        /// <summary>
        /// x, y and z are passed in that order as the three arguments of SetTargetValues when the
        /// motor loop starts.
        /// </summary>
        public Vector3 motorTargetVolumePitchAndFadeStep = new Vector3(.5f, 1, 1);
        /// <summary>
        /// Applied to the motor loop when the finger comes close enough during a touch to start
        /// drag mode.
        /// </summary>
        public float targetDragPitch = 1.2f;

        [Header("Params")]
        public bool allowMovementAfterPlacingInAnimation = true;
        public bool allowDragAfterPlacingInAnimation = true;
        /// <summary>
        /// Turning this off also clears the stored touch point. When it is turned back on, Update's
        /// follow branch has nothing to chase until a new touch arrives.
        /// </summary>
        public bool AllowTouchMovement { get => m_allowTouchMovement; set { ConsoleProDebug.LogToFilter("Changed State Allow Touch Movement: " + value, "Player"); m_allowTouchMovement = value; if (!m_allowTouchMovement) m_touchWorldPos = Vectors.Zero; } }
        public bool InDragMode => m_inDragMode;
        public bool AllowDragMode { get => m_allowDragMode; set { ConsoleProDebug.LogToFilter("Changed State Allow Drag: " + value, "Player"); m_allowDragMode = value; } }
        [HideInInspector]
        public ClamperTopBottomPositions clampPositions;
        public bool IsInBottomMap => m_isInBottom;
        public bool IsInTopMap => m_isInTop;
        /// <summary>
        /// Returns 1 when the character's x is at or left of the last clamped target's x, else -1.
        /// Callers use it to pick a facing of 0 or 180 degrees and to gate the drag margin.
        /// </summary>
        public int PlayerDirection
        {
            get
            {
                return CU.Manager.PlayerControllerUnderwater.Transform.position.x <= m_currentTargetPosition.x ? 1 : -1;
            }
        }

        /// <summary>
        /// Units per second when both deltaSpeed and the distance factor are 1; FollowTarget scales
        /// it by both.
        /// </summary>
        public float targetSpeed = 10f;
        public float targetRotationSpeed = 1f;
        [Range(0, 2f)]
        public float accelerationTime = .5f;
        /// <summary>
        /// Finger-to-character distance bounds passed to Math.TransformValueInNewRange to get the
        /// speed factor while following a finger. The result is clamped to 0..1.
        /// </summary>
        public Vector2 minMaxStartFollowingFingerRange = new Vector2(4, 7);

        [SerializeField]
        private bool m_inDragMode;
        /// <summary>
        /// A touch within this distance of the character switches to drag mode. The distance is
        /// planar because the touch z is pinned to the character's z.
        /// </summary>
        [SerializeField]
        private float m_distanceToPassToDragMode = 1;

        [SerializeField]
        private bool m_useMarginDistance = true;
        /// <summary>
        /// Largest x offset DragCarl subtracts from the finger target when margins are on and
        /// PlayerDirection is 1.
        /// </summary>
        [SerializeField]
        private float m_dragMarginsDistance = 8;

        [Header("Read Values")]
        #region inputs 
        [SerializeField]
        private bool m_allowTouchMovement = true;
        [SerializeField]
        private bool m_allowDragMode = true;
        [SerializeField]
        private Vector3 m_touchWorldPos = Vector3.zero;
        /// <summary>
        /// Set when the last touch ended as a tap. The next touch start re-enables the touch
        /// movement that GoToPosition turned off.
        /// </summary>
        private bool m_shortTouch;
        /// <summary>
        /// Cleared by the first OnTouchBegan after each scene load, so OnFirstSceneTouch fires once
        /// per scene.
        /// </summary>
        private bool m_isFirstSceneTouch = true;
        #endregion

        [SerializeField]
        private bool m_deltaSpeedMoving;
        /// <summary>
        /// A 0..1 ramp maintained in Update. It multiplies the follow speed so movement eases in
        /// and out.
        /// </summary>
        [SerializeField]
        private float m_deltaSpeed;
        public float DeltaSpeed => m_deltaSpeed;
        [SerializeField]
        private float m_currentSpeed;
        [SerializeField]
        private float m_normalizedDistance;
        public float NormalizedDistance => m_normalizedDistance;
        [SerializeField]
        private bool m_inPosition;

        [SerializeField]
        private bool m_isInTop;
        [SerializeField]
        private bool m_isInBottom;
        /// <summary>
        /// Values from the end of the previous Update. ClampTargetPositionAndLaunchCallbacks
        /// compares against them to detect band transitions.
        /// </summary>
        private bool m_lastIsInTop;
        private bool m_lastIsInBottom;
        public bool MovingCarl => m_deltaSpeedMoving;
        private bool m_stoppingSound;
        /// <summary>
        /// Seconds the current touch has been held while touch movement is allowed. OnTouchEnded
        /// uses it to tell a tap from a hold.
        /// </summary>
        private float m_timeMovingCarl;
        #region positions
        private float m_startTargetSpeed;
        /// <summary>
        /// Vectors.Zero in this field means no scripted target.
        /// </summary>
        private Vector3 m_carlTargetCustomPosition;
        /// <summary>
        /// The last clamped target, read by PlayerDirection.
        /// </summary>
        private Vector3 m_currentTargetPosition;
        private Transform m_carlTargetCustomLookAt;
        private Transform m_topPlayerPosition;
        private Transform m_bottomPlayerPosition;
        /// <summary>
        /// When false, scripted moves use a fixed speed factor of 1 instead of slowing near the
        /// target.
        /// </summary>
        private bool m_lerpFollowingCustomTarget = true;
        UnityAction m_onTargetPositioned;
        UnityAction m_onTargetLookingAt;
        #endregion

        private SMLoopSound m_SMMotorSound;

        public static UnityAction<Vector3> OnFirstSceneTouch;

        #region rotation zs
        /// <summary>
        /// Replaced in Start by the X pivot's local X angle. LookAtAngle adds 180 to it for
        /// leftward headings.
        /// </summary>
        float m_startXRotationCorrection = -2.5f;
        #endregion 

        /// <summary>
        /// Keeps the inspector speed for ResetTargetSpeed. Builds one free slot per direct child of
        /// followingSlotsParent, in child order. Without a parent the array is not built here.
        /// </summary>
        private void Awake()
        {
            m_startTargetSpeed = targetSpeed;

            if (followingSlotsParent != null)
            {
                followingSlots = new FollowingSlot[followingSlotsParent.childCount];

                for (int i = 0; i < followingSlots.Length; i++)
                {
                    followingSlots[i] = new FollowingSlot();
                    followingSlots[i].transform = followingSlotsParent.GetChild(i);
                    followingSlots[i].free = true;
                }
            }
        }
        private void Start()
        {
            // Runs the scene-load setup for the scene that is already active, since the
            // subscription below only catches later loads.
            OnSceneLoaded(SceneManager.GetActiveScene().name);
            ScenesManager.OnBeforeSceneUnloaded += OnBeforeSceneUnloaded;
            ScenesManager.OnSceneLoaded += OnSceneLoaded;

            TouchManager.AddTouchListener(this);

            // Captures the X pivot's tilt for later LookAtAngle calls. The OnSceneLoaded call
            // above runs before this line, so that first reset uses the initial -2.5.
            m_startXRotationCorrection = rotationXPivot.localEulerAngles.x;
        }
        private void OnBeforeSceneUnloaded(string sceneName)
        {
            // Leaves drag mode and restores the starting speed, so a speed changed during this
            // scene does not carry into the next one.
            m_inDragMode = false;
            ResetTargetSpeed();
        }
        private void OnSceneLoaded(string sceneName)
        {
            // Per-scene reset: the first-touch event may fire again, drag is re-allowed, the
            // stored touch and scripted targets are cleared, and facing snaps to 0.
            m_isFirstSceneTouch = true;
            m_allowDragMode = true;
            ResetTouchPosition();
            m_carlTargetCustomLookAt = null;
            m_carlTargetCustomPosition = Vector3.zero;
            LookAtAngle(0, false);

            // Only scenes whose name contains "Map" get clamp bounds, and only when none is held.
            // A destroyed clamper compares equal to null in Unity, so a fresh lookup happens in
            // that case too.
            if (sceneName.Contains("Map") && clampPositions == null) // Try to get clampPositions in each map level
            {
                // Takes the first clamper whose type is Player; clampers of other types are
                // skipped.
                ClamperTopBottomPositions[] clampers = FindObjectsOfType<ClamperTopBottomPositions>();
                for (int i = 0; i < clampers.Length; i++)
                {
                    if (clampers[i].Type.Equals(ClamperTopBottomPositions.ClamperType.Player))
                    {
                        clampPositions = clampers[i];
                        break;
                    }
                }

                if (!clampPositions)    // If there's no player positions in scene, load and instantiate clampPos prefab from addressables
                {
                    LoadClampPositionsFromAddressables();
                }
                else
                {
                    // The clamper is unparented and placed at the world origin before its top and
                    // bottom markers are cached. The character is then clamped into the new bounds
                    // at once.
                    clampPositions.transform.SetParent(null);
                    clampPositions.transform.position = Vector3.zero;
                    m_topPlayerPosition = clampPositions.topPos;
                    m_bottomPlayerPosition = clampPositions.bottomPos;

                    transform.position = ClampTargetPositionAndLaunchCallbacks(transform.position, true);
                }
            }
        }

        void LoadClampPositionsFromAddressables()
        {
            // Tries a prefab path built from the active scene name first and falls back to a
            // shared prefab if that load fails. Either way the instance is unparented, placed at
            // the origin and used as in OnSceneLoaded. If the prefab has no
            // ClamperTopBottomPositions, no bounds are set.
            AddressablesManager.LoadAsset<GameObject>("Underwater/Addressable_Resources/Prefabs/Maps/player_clamp_positions_" + SceneManager.GetActiveScene().name + ".prefab", (op) =>
            {
                if (op.Status == AsyncOperationStatus.Succeeded)
                {
                    GameObject result = Instantiate(op.Result);
                    clampPositions = result.GetComponent<ClamperTopBottomPositions>();

                    if (clampPositions != null)
                    {
                        clampPositions.transform.SetParent(null);
                        clampPositions.transform.position = Vector3.zero;
                        m_topPlayerPosition = clampPositions.topPos;
                        m_bottomPlayerPosition = clampPositions.bottomPos;

                        transform.position = ClampTargetPositionAndLaunchCallbacks(transform.position, true);
                    }
                }
                else
                {
                    // Fallback to the shared prefab when the scene-specific one fails to load.
                    AddressablesManager.LoadAsset<GameObject>("Underwater/Addressable_Resources/Prefabs/Maps/player_clamp_positions.prefab", (op2) =>
                    {
                        if (op2.Status == AsyncOperationStatus.Succeeded)
                        {
                            GameObject result = Instantiate(op2.Result);
                            clampPositions = result.GetComponent<ClamperTopBottomPositions>();

                            if (clampPositions != null)
                            {
                                clampPositions.transform.SetParent(null);
                                clampPositions.transform.position = Vector3.zero;
                                m_topPlayerPosition = clampPositions.topPos;
                                m_bottomPlayerPosition = clampPositions.bottomPos;

                                transform.position = ClampTargetPositionAndLaunchCallbacks(transform.position, true);
                            }
                        }
                        op2.Release();
                    });
                }
                // The handle is released right after use. The component is kept from an instance
                // of the result, so the release does not affect it.
                op.Release();
            });
        }

        private void Update()
        {
            // Finishes a fade-out started by SetCarlMoving(false) or StopMotorSound. The loop is
            // stopped and dropped only once its volume has fallen to .1 or less.
            if (m_SMMotorSound != null && m_stoppingSound && m_SMMotorSound.GetVolume() <= .1f)
            {
                SoundManager.StopLoopSound(m_SMMotorSound);
                m_SMMotorSound = null;
            }

            #region speed modifiers
            // Example: with accelerationTime .5 at 60 fps, deltaSpeed rises about .0083 per frame
            // while moving and falls .0125 per frame otherwise, then is clamped to 0..1.
            if (m_deltaSpeedMoving)
                m_deltaSpeed += Time.deltaTime * accelerationTime;
            else
                m_deltaSpeed -= Time.deltaTime * accelerationTime * 1.5f;

            m_deltaSpeed = Mathf.Clamp(m_deltaSpeed, 0, 1);
            #endregion

            // Touch movement takes priority over scripted targets, and a scripted position takes
            // priority over a scripted look-at. Drag needs both m_inDragMode and AllowDragMode;
            // otherwise a non-zero touch point is followed.
            if (m_allowTouchMovement)
            {
                if (m_inDragMode && m_allowDragMode)
                {
                    DragCarl(m_touchWorldPos, true);
                }
                else if (!m_touchWorldPos.Equals(Vectors.Zero))
                {
                    FollowTarget(m_touchWorldPos, true, true);

                    // Outside the top band the character turns toward the finger. Inside it, the
                    // character only faces 0 or 180 degrees, depending on which side the finger is
                    // on.
                    if (!IsInTopMap)
                        LookAt(m_touchWorldPos);
                    else
                    {
                        if (m_touchWorldPos.x >= transform.position.x)
                            LookAtAngle(0);
                        else
                            LookAtAngle(180);
                    }
                }
            }
            else if (m_carlTargetCustomPosition != Vectors.Zero)
            {
                m_inDragMode = false;
                // Arrival means within .25 units. Beyond 5 units the character turns toward the
                // target, or faces 0 while a menu is open; closer in, it faces along
                // PlayerDirection.
                float targetDistance = Vector3.Distance(m_carlTargetCustomPosition, player.position);

                m_inPosition = false;
                if (targetDistance > .25f)
                {
                    FollowTarget(m_carlTargetCustomPosition, true, false);

                    if (targetDistance > 5)
                    {
                        if (UIManager.Instance != null && UIManager.Instance.InMenu)
                        {
                            LookAtAngle(0);
                        }
                        else
                        {
                            LookAt(m_carlTargetCustomPosition);
                        }
                    }
                    else
                    {
                        LookAtAngle(PlayerDirection >= 0 ? 0 : 180);
                    }
                }
                else
                {
                    // On arrival the position and facing snap, and speed stops. The callback fires
                    // once unless a scene is loading, and is dropped either way. Clearing the
                    // target ends this branch.
                    LookAtAngle(PlayerDirection >= 0 ? 0 : 180, false);
                    AllowDragMode = allowDragAfterPlacingInAnimation;
                    player.position = m_carlTargetCustomPosition;
                    m_currentSpeed = 0;
                    if (!ScenesManager.Instance.IsLoadingScene)
                            m_onTargetPositioned?.Invoke();
                    ConsoleProDebug.LogToFilter("callback in position", "Player");
                    SetCarlMoving(false);
                    m_onTargetPositioned = null;
                    ResetTouchPosition();
                    m_carlTargetCustomPosition = Vectors.Zero;
                    m_inPosition = true;
                    m_deltaSpeed = 0;
                }
            }
            else if (m_carlTargetCustomLookAt != null)
            {
                m_inDragMode = false;
                // Lerps toward the look-at target each frame until both pivots are within 4
                // degrees, then snaps and fires the callback once before clearing the target.
                // Touch movement is re-enabled only when allowed and no menu is open.
                bool inAngleMargin = LookAt(m_carlTargetCustomLookAt.position);

                if (inAngleMargin)
                {
                    ConsoleProDebug.LogToFilter("Carl looking at target", "Player");
                    LookAt(m_carlTargetCustomLookAt.position, false);
                    if (m_onTargetLookingAt != null)
                    {
                        m_onTargetLookingAt();
                        m_onTargetLookingAt = null;
                    }
                    m_touchWorldPos = Vectors.Zero;
                    m_carlTargetCustomLookAt = null;
                    if (allowMovementAfterPlacingInAnimation && !UIManager.Instance.InMenu)
                        AllowTouchMovement = true;
                }
            }

            // Recorded last, so band transitions are judged against the previous frame's state.
            m_lastIsInTop = m_isInTop;
            m_lastIsInBottom = m_isInBottom;
        }
        private void OnDestroy()
        {
            // Detaches from the touch manager and the scene-loaded event, and stops the motor
            // loop.
            TouchManager.RemoveTouchListener(this);
            SoundManager.StopLoopSound(m_SMMotorSound, true);
            ScenesManager.OnSceneLoaded -= OnSceneLoaded;
        }

        #region API
        /// <summary>
        /// Only stores the target and callback. Update acts on them while touch movement is off and
        /// no scripted position is pending.
        /// </summary>
        public void LookAtTarget(Transform targetToLookAt, UnityAction onEnded = null)
        {
            m_carlTargetCustomLookAt = targetToLookAt;
            m_onTargetLookingAt = onEnded;
        }
        /// <summary>
        /// Turning AllowTouchMovement off also clears the touch point, which hands Update to the
        /// scripted-position branch. SetNotInPosition first drops any earlier callbacks. onEnded
        /// runs once on arrival.
        /// </summary>
        public void GoToPosition(Vector3 worldPosition, UnityAction onEnded, bool lerpSpeedFollowingCustomTarget = true)
        {
            m_lerpFollowingCustomTarget = lerpSpeedFollowingCustomTarget;
            SetNotInPosition();
            AllowTouchMovement = false;
            SetCarlMoving(true);
            m_carlTargetCustomPosition = worldPosition;
            ConsoleProDebug.LogToFilter("go to position: " + worldPosition, "Player");
            m_onTargetPositioned = onEnded;
        }
        /// <summary>
        /// Drops only the arrival callback; the move itself continues.
        /// </summary>
        public void ResetGoToPosition()
        {
            m_onTargetPositioned = null;
        }
        #endregion

        #region movement
        /// <summary>
        /// Clamps the target and records it for PlayerDirection. The step is targetSpeed ×
        /// deltaTime × deltaSpeed × a 0..1 distance factor. Example: speed 10 at 60 fps with both
        /// factors at 1 gives about .167 units this frame; a factor of 0 means no movement.
        /// </summary>
        private void FollowTarget(Vector3 target, bool clampPosition, bool isFollowingFinger)
        {
            Vector3 newTarget = ClampTargetPositionAndLaunchCallbacks(target, clampPosition);
            m_currentTargetPosition = newTarget;

            if (isFollowingFinger)
                m_normalizedDistance = Math.TransformValueInNewRange(Vector3.Distance(player.position, newTarget), minMaxStartFollowingFingerRange.x, minMaxStartFollowingFingerRange.y, 0, 1);
            else
                m_normalizedDistance = m_lerpFollowingCustomTarget ? Math.TransformValueInNewRange(Vector3.Distance(player.position, newTarget), -.5f, 5, 0, 1) : 1;

            m_normalizedDistance = Mathf.Clamp(m_normalizedDistance, 0, 1);
            m_currentSpeed = targetSpeed * Time.deltaTime * m_deltaSpeed * m_normalizedDistance;

            // A clamped target equal to Vectors.Zero counts as no target and leaves the position
            // unchanged.
            if (!newTarget.Equals(Vectors.Zero))
                player.position = Vector3.MoveTowards(transform.position, newTarget, m_currentSpeed);
        }
        private void DragCarl(Vector3 target, bool clampPosition)
        {
            // When PlayerDirection is 1, the finger target is pulled left by up to
            // m_dragMarginsDistance as the finger moves away from the camera centre in x. Example:
            // a NormalizeRange result of .5 with the default 8 shifts the target 4 units.
            if (m_useMarginDistance && PlayerDirection >= 0)
            {
                Vector2 cameraPos = Camera.main.transform.position;

                float amount = Math.NormalizeRange(Mathf.Abs(cameraPos.x - target.x), 0, 20, true); //current distance between finger and center view as a value 0-1
                target.x -= (amount * m_dragMarginsDistance); //decrease frog in movement range to silumate distance between feet and clamp position
            }

            Vector3 newTarget = ClampTargetPositionAndLaunchCallbacks(target, clampPosition);
            m_currentTargetPosition = newTarget;

            if (!IsInTopMap)
            {
                // Outside the top band the heading follows the camera-to-finger direction, not the
                // character-to-finger direction.
                Vector2 dirCameraToFinger = m_touchWorldPos - Camera.main.transform.position;
                float angle = Mathf.Atan2(dirCameraToFinger.y, dirCameraToFinger.x) * Mathf.Rad2Deg;
                LookAtAngle(angle);
            }
            else
            {
                if (m_touchWorldPos.x >= transform.position.x)
                    LookAtAngle(0);
                else
                    LookAtAngle(180);
            }

            // SmoothDamp with .1 s smoothing. m_currentDrag carries the velocity between frames,
            // so it must persist between calls for the motion to stay smooth.
            player.position = Vector3.SmoothDamp(player.position, newTarget, ref m_currentDrag, 0.1f);
        }

        private Vector3 m_currentDrag;
        void OnDragStarted()
        {
            if (m_SMMotorSound != null)
                m_SMMotorSound.SetTargetPitch(targetDragPitch);
        }
        void OnDragEnded()
        {
            SetCarlMoving(false);
        }

        /// <summary>
        /// Sets the top and bottom band flags from the unclamped target. Raises at most one
        /// transition callback per call, checking top before bottom. If asked, it then clamps y
        /// between the markers. Example: with the top at y 3, a target at y 5 sets m_isInTop and
        /// returns y 3. A missing marker leaves its flag and bound unchanged.
        /// </summary>
        private Vector3 ClampTargetPositionAndLaunchCallbacks(Vector3 target, bool clampPosition)
        {
            if (m_topPlayerPosition)
                m_isInTop = m_topPlayerPosition && target.y > m_topPlayerPosition.position.y;
            if (m_bottomPlayerPosition)
                m_isInBottom = m_bottomPlayerPosition && target.y < m_bottomPlayerPosition.position.y;

            if (m_isInTop != m_lastIsInTop)
            {
                if (m_isInTop)
                    OnTopScreenEnteredCallback();
                else
                    OnTopScreenExitCallback();
            }
            else if (m_isInBottom != m_lastIsInBottom)
            {
                if (m_isInBottom)
                    OnBottomScreenEnteredCallback();
                else
                    OnBottomScreenExitCallback();
            }

            if (clampPosition)
            {
                if (m_topPlayerPosition) if (target.y > m_topPlayerPosition.position.y)
                        target.y = m_topPlayerPosition.position.y;
                if (m_bottomPlayerPosition) if (target.y < m_bottomPlayerPosition.position.y)
                        target.y = m_bottomPlayerPosition.position.y;
            }

            return target;
        }

        Quaternion lookAtRotationInOneAxis;
        Quaternion lookAtLerpedRotation;
        /// <summary>
        /// Heading angle from rotationZPivot to the point via Atan2: a point straight above gives
        /// 90, one straight left gives 180. Vectors.Zero faces 0. Returns LookAtAngle's facing
        /// result.
        /// </summary>
        public bool LookAt(Vector3 position, bool lerp = true)
        {
            if (position.Equals(Vectors.Zero))
                return LookAtAngle(0, lerp);

            Vector3 dir = position - rotationZPivot.position;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

            return LookAtAngle(angle, lerp);

        }
        /// <summary>
        /// Slerps the Z pivot toward the angle, and the X pivot toward its upright or flipped tilt
        /// (flipped when |angle| &gt; 90), 2.5 times faster. Returns true when both are within 4
        /// degrees of their goals. With lerp false both are set exactly, so it returns true.
        /// </summary>
        public bool LookAtAngle(float angle, bool lerp = true)
        {
            lookAtRotationInOneAxis = Quaternion.AngleAxis(angle, Vector3.forward);
            lookAtLerpedRotation = lerp ? Quaternion.Slerp(rotationZPivot.rotation, lookAtRotationInOneAxis, Time.deltaTime * targetRotationSpeed) : lookAtRotationInOneAxis;
            rotationZPivot.rotation = lookAtLerpedRotation;
            bool zFacing = Quaternion.Angle(lookAtRotationInOneAxis, lookAtLerpedRotation) < 4;

            lookAtRotationInOneAxis = Quaternion.AngleAxis(Mathf.Abs(angle) <= 90 ? m_startXRotationCorrection : 180 + m_startXRotationCorrection, Vector3.right);
            lookAtLerpedRotation = lerp ? Quaternion.Slerp(rotationXPivot.localRotation, lookAtRotationInOneAxis, Time.deltaTime * targetRotationSpeed * 2.5f) : lookAtRotationInOneAxis;
            rotationXPivot.localRotation = lookAtLerpedRotation;
            bool xFacing = Quaternion.Angle(lookAtRotationInOneAxis, lookAtLerpedRotation) < 4;

            return zFacing && xFacing;
        }

        /// <summary>
        /// Starts the same fade-out as SetCarlMoving(false) without changing animation or movement
        /// state.
        /// </summary>
        public void StopMotorSound()
        {
            if (m_SMMotorSound != null)
            {
                m_stoppingSound = true;
                m_SMMotorSound.SetTargetVolume(0);
            }
        }

        /// <summary>
        /// Sets the flag that drives the deltaSpeed ramp. Starting plays the walk loop and, when
        /// sound settings exist and no loop is active, starts the motor loop. Stopping plays idle
        /// and fades the loop, which Update stops later.
        /// </summary>
        void SetCarlMoving(bool moving)
        {
            ConsoleProDebug.LogToFilter("Set Carl Moving: " + moving, "Player");
            m_deltaSpeedMoving = moving;

            if (moving)
            {
                PlayerControllerUnderwater.Animation.SetCarlWalkLoopAnimation();
                m_stoppingSound = false;
                if (SoundManager.Settings != null)
                    if (m_SMMotorSound == null)
                        m_SMMotorSound = SoundManager.PlayLoopSound(motorSound).SetTargetValues(motorTargetVolumePitchAndFadeStep.x, motorTargetVolumePitchAndFadeStep.y, motorTargetVolumePitchAndFadeStep.z);
            }
            else
            {
                PlayerControllerUnderwater.Animation.SetCarlIdleLoopAnimation();
                if (m_SMMotorSound != null)
                {
                    m_stoppingSound = true;
                    m_SMMotorSound.SetTargetVolume(0);
                }
            }
        }
        /// <summary>
        /// Entering the top band shows the top wave and leaving it hides it; each call needs both
        /// the animation and its wave to exist.
        /// </summary>
        void OnTopScreenEnteredCallback()
        {
            if (Manager.PlayerControllerUnderwater.Animation && Manager.PlayerControllerUnderwater.Animation.TopWave)
                Manager.PlayerControllerUnderwater.Animation.TopWave.ShowWave(true);
        }
        void OnTopScreenExitCallback()
        {
            if (Manager.PlayerControllerUnderwater.Animation && Manager.PlayerControllerUnderwater.Animation.TopWave)
                Manager.PlayerControllerUnderwater.Animation.TopWave.ShowWave(false);
        }
        void OnBottomScreenEnteredCallback()
        {

        }
        void OnBottomScreenExitCallback()
        {

        }
        #endregion

        #region API
        public void SetTargetSpeed(float targetSpeed)
        {
            this.targetSpeed = targetSpeed;
        }
        public void ResetTouchPosition()
        {
            m_touchWorldPos = Vectors.Zero;
        }
        public void ResetRotation()
        {
            LookAtAngle(0, false);
        }
        public void ResetTargetSpeed()
        {
            // If this runs before Awake has stored a value, the current speed becomes the
            // baseline.
            if (m_startTargetSpeed == 0)
                m_startTargetSpeed = targetSpeed;

            targetSpeed = m_startTargetSpeed;
        }
        /// <summary>
        /// Zeroes the current and ramp speeds and leaves drag mode, so the next follow starts from
        /// rest.
        /// </summary>
        public void ResetDeltaSpeed()
        {
            m_inDragMode = false;
            m_currentSpeed = 0;
            m_deltaSpeed = 0;
        }
        public bool InPosition()
        {
            return m_inPosition;
        }
        public void SetNotInPosition()
        {
            m_inPosition = false;
            m_onTargetPositioned = null;
            m_onTargetLookingAt = null;
        }
        #endregion

        #region TouchMovement
        /// <summary>
        /// The first touch after a scene load is broadcast once. A zero position keeps the previous
        /// point. A touch that starts within m_distanceToPassToDragMode of the character enters
        /// drag mode directly.
        /// </summary>
        public void OnTouchBegan(Vector3 worldPos)
        {
            if (m_isFirstSceneTouch)
            {
                OnFirstSceneTouch?.Invoke(worldPos);
                m_isFirstSceneTouch = false;
            }

            if (!worldPos.Equals(Vectors.Zero))
            {
                m_touchWorldPos.x = worldPos.x;
                m_touchWorldPos.y = worldPos.y;
                m_touchWorldPos.z = player.position.z;
            }

            m_inDragMode = Vector3.Distance(m_touchWorldPos, player.position) < m_distanceToPassToDragMode;

            // A previous tap disabled touch movement through GoToPosition. This re-enables it
            // unless a primary animation is playing.
            if (m_shortTouch && !SpineAnimationBase.InPrimaryAnimation)
            {
                AllowTouchMovement = true;
            }
            if (m_allowTouchMovement)
            {
                // Restarts the hold timer that OnTouchEnded reads.
                m_timeMovingCarl = 0;
                SetCarlMoving(true);
            }
            m_shortTouch = false;
        }
        /// <summary>
        /// Ignored while touch movement is off. Drag mode starts when the finger comes within
        /// m_distanceToPassToDragMode of the character. It never ends here, only on touch end.
        /// </summary>
        public void OnTouchUpdated(Vector3 worldPos)
        {
            if (!m_allowTouchMovement)
                return;

            m_timeMovingCarl += Time.deltaTime;
            m_touchWorldPos.x = worldPos.x;
            m_touchWorldPos.y = worldPos.y;
            m_touchWorldPos.z = player.position.z;

            // if is not in drag mode, check if this is the right moment to pass to drag mode
            if (!m_inDragMode)
            {
                float distance = Vector3.Distance(m_touchWorldPos, player.position);

                if (distance < m_distanceToPassToDragMode)
                {
                    OnDragStarted();
                    m_inDragMode = true;
                }
            }
        }
        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
            // Drag ends before the movement check, so it ends even when touch movement is off.
            if (m_inDragMode)
            {
                OnDragEnded();
                m_inDragMode = false;
            }

            if (!m_allowTouchMovement)
                return;

            // A hold of .75 s or more, or a playing primary animation, stops movement. A shorter
            // touch counts as a tap: the point is first refreshed through OnTouchUpdated, then the
            // tap becomes a scripted move to where the finger lifted.
            if (m_timeMovingCarl >= .75f || SpineAnimationBase.InPrimaryAnimation)
            {
                m_shortTouch = false;
                SetCarlMoving(false);
            }
            else
            {
                m_shortTouch = true;
                OnTouchUpdated(worldPos);
                GoToPosition(m_touchWorldPos, null, true);
                LookAt(m_touchWorldPos);
            }

            m_timeMovingCarl = 0;

            // The zero direction makes the cast an overlap test at the character, using the
            // triggerer's radius. Each hit goes to OnEndTouchHit.
            RaycastHit2D[] raycastHits = Physics2D.CircleCastAll(PlayerControllerUnderwater.Transform.position, PlayerControllerUnderwater.Triggerer.CircleCollider.radius, Vector2.zero);
            for (int i = 0; i < raycastHits.Length; i++)
            {
                if (raycastHits[i].transform != null)
                {
                    OnEndTouchHit(raycastHits[i]);
                }
            }
        }
        /// <summary>
        /// Only colliders on the active-animation-zone layer count. The SpineAnimationBase is
        /// looked for on the object, then on its parents, and its active animation is launched if
        /// it has not been launched yet.
        /// </summary>
        private void OnEndTouchHit(RaycastHit2D hit)
        {
            if (hit.collider.gameObject.layer.Equals((int)GameConstants.Layers.ACTIVE_ANIMATION_ZONE))
            {
                SpineAnimationBase spineAnimationBase = hit.collider.gameObject.GetComponent<SpineAnimationBase>();
                if (spineAnimationBase == null)
                    spineAnimationBase = hit.collider.gameObject.GetComponentInParent<SpineAnimationBase>();
                if (spineAnimationBase == null)
                {
                    Debug.LogError("No spine animation found in hit: " + hit.collider.gameObject.name, hit.collider.gameObject);
                    return;
                }

                if (!spineAnimationBase.activeAnimationLaunched)
                    spineAnimationBase.LaunchActiveAnimation();
            }
        }
        /// <summary>
        /// Lets the first-touch event fire again on the next touch.
        /// </summary>
        private void ResetFirstTouch()
        {
            m_isFirstSceneTouch = true;
        }
        #endregion
    }
}
