/*
 * Drives a Spine skeleton placed in the map through an idle loop and two optional animations: a
 * secondary one started by a tap on a small trigger, and a primary one that moves the player to a
 * spot, points the camera and lowers the music. Start waits for the player controller singleton,
 * registers with UpdateOnPlayerDistanceManager, plays the idle loop and hooks the Spine Start and
 * End events. From then on the manager calls OnUpdate, which runs the 1.7 second wait timer, bone
 * tracking and the distance reset. OnAnimationStarted and OnAnimationEnded check both the
 * animation name and currentAnimation to set time scales, sounds and flags, and to give control
 * back to the player when the primary animation ends. InitData builds the helper children and
 * trigger colliders by name, so calling it again reuses what already exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine.Events;
using CU.Manager;
using ELLEDEX;

namespace CU
{
    /// <summary>
    /// Unity also runs this class's callbacks in edit mode, not only in play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class SpineAnimationBase : MonoBehaviour, IUpdateDependsOnPlayerDistance
    {
        /// <summary>
        /// Skeleton time scale applied each time either idle loop starts; 1 plays at the authored
        /// speed and 0.5 at half speed.
        /// </summary>
        public float idleTimeScale = 1f;
        public SkeletonAnimation skeletonAnimation;
        public string animationId;
        /// <summary>
        /// LaunchActiveAnimation passes mapId and animationId to
        /// GAManagerUnderwater.LogPrimaryAnimation, but only when animationId is not empty.
        /// </summary>
        public string mapId;

        /// <summary>
        /// Loop played from Start and after each reset. A secondary animation returns to this loop
        /// only when useActiveAnimation is set.
        /// </summary>
        [SpineAnimation()]
        public string idleLoopAnimation;

        /// <summary>
        /// The primary animation always returns to this loop. When it equals idleLoopAnimation,
        /// needsReset depends only on secondaryNeedsDistanceReset and secondIdleSound never plays.
        /// </summary>
        [SpineAnimation()]
        public string idleLoopEndedAnimation;

        [SpineSkin]
        public string skinName = "default";

        /// <summary>
        /// Enables the tap-launched secondary animation. It also gates the distance reset in
        /// OnUpdate and OnEndedUpdating.
        /// </summary>
        public bool usePasiveAnimation;

        [SpineAnimation()]
        public string pasiveAnimationName;
        /// <summary>
        /// Applied to the skeleton when the Spine start event for pasiveAnimationName arrives.
        /// </summary>
        public float pasiveTimeScale = 1f;

        /// <summary>
        /// While false, LaunchCustomActiveAnimation returns at once.
        /// </summary>
        public bool useActiveAnimation;

        [SpineAnimation()]
        public string activeAnimationName;
        /// <summary>
        /// Applied to the skeleton when the Spine start event for activeAnimationName arrives.
        /// </summary>
        public float activeTimeScale = 1f;

        //carl
		public bool carlShadowInPlayMode = true;
        /// <summary>
        /// Delay in seconds used when queuing the face animation on the player's skeleton. A
        /// non-looping face is followed by face_idle 0.2 seconds after this delay.
        /// </summary>
        public float carlAnimationDelay;
        /// <summary>
        /// Spot the player is moved to before the primary animation. Start copies the player's z
        /// onto it, so only x and y change the target.
        /// </summary>
        public Transform carlPosition;
        /// <summary>
        /// Target the player turns to face once in place. When lookAtSlot is set, OnUpdate moves it
        /// onto a skeleton bone every tick.
        /// </summary>
        public Transform carlLookAtPosition;
        public bool lookAtSlot;

        /// <summary>
        /// Bone name (the attribute is SpineBone) looked up with FindBone in OnUpdate while the
        /// primary animation plays.
        /// </summary>
        [SpineBone]
        public string carlLookAtSlot;

        /// <summary>
        /// Each member name is sent through ToString as an animation name to the player's skeleton,
        /// so names must match animations there exactly.
        /// </summary>
        public enum CarlAnimation
        {
            face_happy,
            face_happy2,
            face_idle,
            face_idle_sleep,
            face_idle_whistles,
            face_sad,
            face_speed,
            face_surprise,
            face_wink,
            spectate,
            spectator_surprised
        }

        public CarlAnimation carlFaceAnimation = CarlAnimation.face_idle_whistles;
        /// <summary>
        /// When false, LaunchActiveAnimationAfterPlacement queues a looping face_idle after the
        /// chosen face animation.
        /// </summary>
        public bool carlFaceAnimationLoop = true;

        public Transform cameraPosition;
        /// <summary>
        /// With the default values, the primary animation asks for size 15, or 20 when the camera
        /// reports usingSmallRatio. cameraSizeTime is passed as the duration of that change.
        /// </summary>
        public float cameraSize = 15f;
        public float cameraSizeSmallRatio = 20f;
        public float cameraSizeTime = 2f;
        public bool useSecondTriggerToExit = true;
        /// <summary>
        /// Passed as the first argument of SetOrtographicSize along with the chosen size.
        /// </summary>
        public bool useCustomCameraSize;
        

        /// <summary>
        /// Set true on each primary launch, and nothing in this class clears it. Reseted therefore
        /// turns false after the first launch.
        /// </summary>
        public bool activeAnimationLaunched;
        /// <summary>
        /// Scaled to zero in Start and when the primary animation ends, and to one when it plays,
        /// so these objects appear only during it.
        /// </summary>
        public Transform[] setScaleTransformsActiveAnimation;

        public Anim_Star_Rotate_Trigger starAnimation;

        /// <summary>
        /// Static, so every instance shares it. It is set true at a primary launch and cleared when
        /// a primary animation ends or when any instance is destroyed.
        /// </summary>
        private static bool m_inPrimaryAnimation = false;
        public static bool InPrimaryAnimation { get { return m_inPrimaryAnimation; } }

        /// <summary>
        /// Both flags are set by the Spine start events, not by the launch calls. They block a
        /// second launch while an animation is running.
        /// </summary>
        private bool doingPasiveAnimation;
        private bool doingActiveAnimation;

        /// <summary>
        /// Not serialized. If the reference is lost, InitData finds the existing "player_info"
        /// child by name instead of creating a second one.
        /// </summary>
        private GameObject playerInfo;

        public GameObject activeTrigger;
        public GameObject activeExitTrigger;
        public GameObject pasiveTrigger;

        public enum AnimationType
        {
            Idle,
            Primary,
            Secondary
        }
        /// <summary>
        /// The Spine event handlers require both a name match and this value. For example, if
        /// pasiveAnimationName equals activeAnimationName and this is Primary, only the primary
        /// branch runs.
        /// </summary>
        public AnimationType currentAnimation;

        public bool instantiateObject;
        public bool instantiateObjectIsPoolable;
        /// <summary>
        /// Zero or less spawns the object at once. Any positive value defers it through Invoke by
        /// that many seconds.
        /// </summary>
        public float delayInstantiateObject;
        /// <summary>
        /// Lifetime of the spawned object in seconds. Zero or less keeps it: no fade-out, no move
        /// and no release or destroy.
        /// </summary>
        public float objectInstantiatedReleaseAfterTime = 1f;

        public GameObject prefabToInstantiate;
        /// <summary>
        /// Pool key used when instantiateObjectIsPoolable is set and MapPoolableObjects exists.
        /// Otherwise prefabToInstantiate is instantiated.
        /// </summary>
        public string prefabInstanceCode;

        public Vector3 objectToInstantiateLocalPos;
        public Vector3 objectToInstantiateEulerAngles;

        /// <summary>
        /// Fades the spawned renderer in over 0.25 seconds and, with a positive lifetime, out over
        /// 0.25 seconds starting 0.26 seconds before its end.
        /// </summary>
        public bool objectToInstantiateTweenAlpha;
        public Color objectToInstantiateColor = Color.white;

        /// <summary>
        /// Moves the spawned object 2 units up in local y over its lifetime.
        /// </summary>
        public bool objectToInstantiateMoveUp;

        /// <summary>
        /// Played when either the secondary or the primary animation starts, with actionSoundPitch
        /// applied to the returned sound.
        /// </summary>
        public string actionSound;
        public float actionSoundPitch = 1f;

        public string firstIdleSound;
        /// <summary>
        /// Played when idleLoopEndedAnimation starts, but only if it differs from
        /// idleLoopAnimation.
        /// </summary>
        public string secondIdleSound;

        /// <summary>
        /// Start recomputes this, so the inspector value is overwritten at runtime.
        /// </summary>
        public bool needsReset = true;
        /// <summary>
        /// Goes false on each secondary launch and returns to true only after
        /// ResetSecondaryAnimation runs from OnUpdate or OnEndedUpdating.
        /// </summary>
        [SerializeField]
        private bool m_reseted = true;
        /// <summary>
        /// Distance in x and y from the secondary trigger beyond which a pending reset runs. For
        /// example, 61 units triggers it and 59 does not.
        /// </summary>
        private float secondaryResetDistance = 60f;

        /// <summary>
        /// When set, each secondary launch sets secondaryAnimationBlocked, so taps are ignored
        /// until the distance reset.
        /// </summary>
        public bool secondaryNeedsDistanceReset;
        public bool secondaryAnimationBlocked;

        /// <summary>
        /// Starts true and stays true whenever no UpdateOnPlayerDistanceManager instance exists
        /// (see SetUpdating).
        /// </summary>
        private bool m_updating = true;

        /// <summary>
        /// ResetSecondaryAnimation moves the object back to this position.
        /// </summary>
        private Vector3 m_startPos;

        /// <summary>
        /// Read in Start and tweened back to when a primary animation ends. The launch lowers the
        /// music to 0.25.
        /// </summary>
        private float m_startMusicVolume;

        public bool Reseted { get { return !activeAnimationLaunched; } }

        /// <summary>
        /// Counts up in OnUpdate while m_counting is true. It reaches kTimeToWaitToPlayAnimation
        /// after about 85 ticks of 0.02 seconds.
        /// </summary>
        private float m_timerToPlayPrimaryAnimation;
        private bool m_counting;
        private const float kTimeToWaitToPlayAnimation = 1.7f;

        /// <summary>
        /// Static, so listeners hear the start and end of every instance's primary animation.
        /// </summary>
        public static UnityAction OnPrimaryAnimationStarted;
        public static UnityAction OnPrimaryAnimationFinished;

        /// <summary>
        /// Per-instance callbacks. The started ones receive this transform's position and the
        /// finished ones receive carlPosition.position.
        /// </summary>
        public UnityAction<Vector3> onThisPrimaryAnimationFinished;
        public UnityAction<Vector3> onThisPrimaryAnimationStarted;
        public UnityAction<Vector3> onThisSecondaryAnimationStarted;
        public UnityAction<Vector3> onThisSecondaryAnimationFinished;

        private float m_currentDistanceFromPlayer;

        /// <summary>
        /// Captures the position before Start runs and before any animation can move the object.
        /// </summary>
        void Awake()
        {
            m_startPos = transform.position;
            m_reseted = true;
        }

        /// <summary>
        /// Runs as a coroutine so it can check once per frame until the player controller singleton
        /// exists.
        /// </summary>
        IEnumerator Start()
        {
            int count = 0;
            while (Singleton<PlayerControllerUnderwater>.Instance == null)
            {
                ++count;
                // After 50000 frames without a player it stops trying and destroys only this
                // component, not its GameObject.
                if (count >  50000)
                {
                    Debug.LogError("Could not initialize player!");
                    Destroy(this);
                    yield break;
                }
                yield return null;
            }
            // Registers only once the player exists, because OnUpdate reads
            // PlayerControllerUnderwater.Transform.
            UpdateOnPlayerDistanceManager.AddListener(this);
            if (carlPosition)
            {
                // Puts the placement target on the player's depth while keeping its x and y.
                carlPosition.position = new Vector3(carlPosition.position.x, carlPosition.position.y, PlayerControllerUnderwater.Transform.position.z);
            }

            if (setScaleTransformsActiveAnimation != null)
            {
                int len = setScaleTransformsActiveAnimation.Length;
                for (int i = 0; i < len; i++)
                {
                    // Hides the primary-only objects until LaunchActiveAnimationAfterPlacement
                    // scales them to one.
                    setScaleTransformsActiveAnimation[i].localScale = ELLEDEX.Constants.Vectors.Zero;
                }
            }

            if (skeletonAnimation == null)
            {
                skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
            }

            // Without a skeleton the coroutine stops here, so no idle loop plays and no Spine
            // events are hooked.
            if (skeletonAnimation == null)
            {
                Debug.LogError("no skeleton animation found, returning", gameObject);
                yield break;
            }
            // Track 0, looping. Every later SetAnimation and AddAnimation call in this class also
            // uses track 0.
            skeletonAnimation.AnimationState.SetAnimation(0, idleLoopAnimation, true);
            skeletonAnimation.timeScale = this.idleTimeScale;

            // These handlers drive every flag change, time scale and end-of-primary restore in
            // this class.
            skeletonAnimation.AnimationState.Start += OnAnimationStarted;
            skeletonAnimation.AnimationState.End += OnAnimationEnded;

            // A reset is only needed when the secondary animation ends on a different idle loop
            // than the first one, or when taps stay blocked until the distance reset. With
            // identical idles the object already looks like it did at the start.
            needsReset = (usePasiveAnimation && (secondaryNeedsDistanceReset || !(idleLoopAnimation.Equals(idleLoopEndedAnimation))));

            if (starAnimation == null)
            {
                starAnimation = GetComponentInChildren<Anim_Star_Rotate_Trigger>();
            }

            // Taken once here. A later change to the music volume outside this class is not seen
            // by the restore.
            m_startMusicVolume = ELLEDEX.SoundManager.GetMusicVolume();
            m_timerToPlayPrimaryAnimation = 0f;
            m_counting = false;

            // True in a built player, or in the editor when carlShadowInPlayMode is off. Only
            // editor play with the flag on keeps the helper sprites.
            if (!Application.isEditor || !carlShadowInPlayMode)
            { 
                if (carlPosition && carlPosition.GetComponentInChildren<SpriteRenderer>() != null)
                {
                    // The sprite under carlPosition goes with its whole GameObject. On
                    // carlLookAtPosition only the renderer is removed, because that transform is
                    // still used as the look-at target.
                    Destroy(carlPosition.GetComponentInChildren<SpriteRenderer>().gameObject);
                }
                if (carlLookAtPosition && carlLookAtPosition.GetComponent<SpriteRenderer>() != null)
                {
                    Destroy(carlLookAtPosition.GetComponent<SpriteRenderer>());
                }
            }
        }

        /// <summary>
        /// Unregisters from the distance manager and clears the shared static flag, whichever
        /// instance set it.
        /// </summary>
        void OnDestroy()
        {
            UpdateOnPlayerDistanceManager.RemoveListener(this);
            m_inPrimaryAnimation = false;
        }

        /// <summary>
        /// Called by the distance manager. It turns the skeleton back on after OnEndedUpdating
        /// turned it off.
        /// </summary>
        public void OnStartUpdating()
        {
            if (skeletonAnimation)
                skeletonAnimation.gameObject.SetActive(true);
        }

        /// <summary>
        /// Called by the distance manager each tick while this object is being updated. During the
        /// primary animation it tracks the bone; otherwise it runs the wait timer. The distance
        /// reset check runs in both cases.
        /// </summary>
        public void OnUpdate()
        {
            if (doingActiveAnimation)
            {
                if (lookAtSlot)
                {
                    Bone lookatPosBone = skeletonAnimation.Skeleton.FindBone(carlLookAtSlot);
                    // Refreshes the bone's world transform before reading it, so the position
                    // matches the current pose rather than the previous one.
                    lookatPosBone.UpdateWorldTransform();
                    Vector3 targetTransformPosition = lookatPosBone.GetWorldPosition(skeletonAnimation.transform);
                    carlLookAtPosition.transform.position = targetTransformPosition;

                    // Re-issued each tick so the player keeps facing the moving bone. No
                    // completion callback is needed here.
                    PlayerControllerUnderwater.Movement.LookAtTarget(carlLookAtPosition, null);
                }
            }
            else if (m_counting)
            {
                m_timerToPlayPrimaryAnimation += Time.deltaTime;
                if (m_timerToPlayPrimaryAnimation >= kTimeToWaitToPlayAnimation)
                {
                    // LaunchActiveAnimation clears m_counting first, so this fires once per
                    // countdown.
                    LaunchActiveAnimation();
                }
            }

            // Vector2.Distance ignores z, so only map-plane distance from the secondary trigger
            // counts.
            if (usePasiveAnimation && needsReset && !m_reseted && Vector2.Distance (PlayerControllerUnderwater.Transform.position, pasiveTrigger.transform.position) > secondaryResetDistance)
            {
                ResetSecondaryAnimation();
                m_reseted = true;
            }
        }

        /// <summary>
        /// Called when the manager stops updating this object. A pending secondary reset is done
        /// first, then the skeleton is hidden until OnStartUpdating.
        /// </summary>
        public void OnEndedUpdating()
        {
            if (!m_reseted && usePasiveAnimation && needsReset)
            {
                ResetSecondaryAnimation();
                m_reseted = true;
            }
            if (skeletonAnimation)
                skeletonAnimation.gameObject.SetActive(false);
        }

        public Transform Transform()
        {
            return transform;
        }

        public bool IsUpdating()
        {
            return m_updating;
        }

        /// <summary>
        /// Without a manager instance the object always keeps updating, whatever value is passed.
        /// </summary>
        public void SetUpdating(bool update)
        {
            if (UpdateOnPlayerDistanceManager.Instance == null)
            {
                m_updating = true;
                return;
            }
            m_updating = update;
        }

        public float CurrentDistanceFromPlayer()
        {
            return m_currentDistanceFromPlayer;
        }

        public void SetCurrentDistance(float distance)
        {
            m_currentDistanceFromPlayer = distance;
        }

        #region Controller Data

        /// <summary>
        /// Inits the data.
        /// </summary>
        /// <param name="isActive">If set to <c>true</c> is active.</param>
        /// <param name="isPasive">If set to <c>true</c> is pasive.</param>
        public void InitData(bool isActive, bool isPasive)
        {
            // Stores the flags that later gate LaunchCustomActiveAnimation,
            // LaunchCustomPasiveAnimation and OnUpdate.
            useActiveAnimation = isActive;
            usePasiveAnimation = isPasive;

            //set skeletonanimator
            SkeletonAnimation thisSkeletonAnimation = base.GetComponentInChildren<SkeletonAnimation>();
            // Reuses the GameObject of an existing child skeleton, or else finds or creates a
            // child named "skeleton_animation" and adds the component to it.
            GameObject tmpGO = (thisSkeletonAnimation != null) ? thisSkeletonAnimation.gameObject : CreateOrGetGOAndPlaceAsChild("skeleton_animation");
            if (!thisSkeletonAnimation)
            {
                thisSkeletonAnimation = tmpGO.AddComponent<SkeletonAnimation>();
            }

            // For the primary animation, each helper is built only once and just re-enabled when
            // the reference already exists.
            if (isActive)
            {
                //set player target
                SpriteRenderer sr = null;
                if (playerInfo)
                {
                    playerInfo.SetActive(true);
                }
                else
                {
                    tmpGO = CreateOrGetGOAndPlaceAsChild("player_info");
                    playerInfo = tmpGO;

                    // The look-at marker lives under player_info, so disabling player_info hides
                    // it with the other player helpers.
                    carlLookAtPosition = CreateOrGetGOAndPlaceAsChild("player_look_at", playerInfo.transform).transform;
                    sr = carlLookAtPosition.gameObject.GetComponent<SpriteRenderer>();
                    if (sr == null)
                    {
                        sr = carlLookAtPosition.gameObject.AddComponent<SpriteRenderer>();
                    }
                    // Editor-only icons tinted black at alpha 200 of 255, about 78% opacity.
                    sr.sprite = Resources.Load<Sprite>("Textures/EditorGUI/carl_look_at");
                    sr.color = new Color32(0, 0, 0, 200);
                    sr = null;

                    carlPosition = CreateOrGetGOAndPlaceAsChild("player_position", tmpGO.transform).transform;
                    // Default offset of 5 units left and 3 up from player_info; the existing z is
                    // kept.
                    carlPosition.localPosition = new Vector3(-5f, 3f, carlPosition.localPosition.z);
                    carlPosition.transform.rotation = Quaternion.identity;

                    tmpGO = CreateOrGetGOAndPlaceAsChild("player_position_gizmo", carlPosition);
                    tmpGO.transform.localEulerAngles = new Vector3(0, -90f, 0);
                    sr = tmpGO.gameObject.GetComponent<SpriteRenderer>();
                    if (sr == null)
                    {
                        sr = tmpGO.gameObject.AddComponent<SpriteRenderer>();
                    }
                    sr.sprite = Resources.Load<Sprite>("Textures/EditorGUI/carl_submarine");
                    sr.color = new Color32(0, 0, 0, 200);
                    sr = null;
                }

                //set camera target
                if (cameraPosition)
                {
                    cameraPosition.gameObject.SetActive(true);
                }
                else
                {
                    // Default camera target 3 units left and 1.5 up from this object; the existing
                    // z is kept.
                    cameraPosition = CreateOrGetGOAndPlaceAsChild("cam_position", transform).transform;
                    cameraPosition.localPosition = new Vector3(-3f, 1.5f, cameraPosition.localPosition.z);

                    sr = cameraPosition.gameObject.GetComponent<SpriteRenderer>();
                    if (sr == null)
                    {
                        sr = cameraPosition.gameObject.AddComponent<SpriteRenderer>();
                    }
                    sr.sprite = Resources.Load<Sprite>("Textures/EditorGUI/camera_icon");
                    sr.color = new Color32(0, 0, 0, 200);
                    sr = null;
                }
            }
            else
            {
                //disable player target
                if (playerInfo)
                {
                    // Disabled rather than destroyed, so a later InitData call with isActive
                    // reuses these objects and their references.
                    playerInfo.gameObject.SetActive(false);
                }
                if (cameraPosition)
                {
                    cameraPosition.gameObject.SetActive(false);
                }
            }

            //set triggers
            tmpGO = CreateOrGetGOAndPlaceAsChild("triggers", thisSkeletonAnimation.transform);

            // All trigger colliders are created under a "triggers" child of the skeleton's
            // GameObject.
            CircleCollider2D cc2d = null;
            if (isActive)
            {
                if (activeTrigger)
                {
                    activeTrigger.SetActive(true);
                }
                else
                {
                    cc2d = CreateOrGetGOAndPlaceAsChild("active_animation_trigger", tmpGO.transform).GetComponent<CircleCollider2D>();
                    if (cc2d == null)
                    {
                        // The second lookup finds the child the first call created, so the
                        // collider is added to that same object and no duplicate is made.
                        cc2d = CreateOrGetGOAndPlaceAsChild("active_animation_trigger", tmpGO.transform).AddComponent<CircleCollider2D>();
                    }
                    activeTrigger = cc2d.gameObject;
                    cc2d.gameObject.layer = (int)GameConstants.Layers.ACTIVE_ANIMATION_ZONE;
                    // A 12-unit circle on the ACTIVE_ANIMATION_ZONE layer marks the area where the
                    // primary animation can start.
                    cc2d.radius = 12f;
                    cc2d.isTrigger = true;
                    cc2d = null;
                }

                if (activeExitTrigger)
                {
                    activeExitTrigger.SetActive(true);
                }
                else
                {
                    BoxCollider2D bc2d = CreateOrGetGOAndPlaceAsChild("active_animation_reset_trigger", tmpGO.transform).GetComponent<BoxCollider2D>();
                    if (bc2d == null)
                    {
                        bc2d = CreateOrGetGOAndPlaceAsChild("active_animation_reset_trigger", tmpGO.transform).AddComponent<BoxCollider2D>();
                    }
                    activeExitTrigger = bc2d.gameObject;
                    bc2d.gameObject.layer = (int)GameConstants.Layers.ACTIVE_ANIMATION_EXIT_TRIGGER;
                    // A 90 by 45 box on the ACTIVE_ANIMATION_EXIT_TRIGGER layer, much larger than
                    // the entry circle.
                    bc2d.size = new Vector2(90, 45);
                    bc2d.isTrigger = true;
                    bc2d = null;
                }
            }
            else
            {
                if (activeTrigger)
                {
                    activeTrigger.SetActive(false);
                }
                if (activeExitTrigger)
                {
                    activeExitTrigger.SetActive(false);
                }
            }

            if (isPasive)
            {
                if (pasiveTrigger)
                {
                    pasiveTrigger.SetActive(true);
                }
                else
                {
                    cc2d = CreateOrGetGOAndPlaceAsChild("pasive_animation_trigger", tmpGO.transform).GetComponent<CircleCollider2D>();
                    if (cc2d == null)
                    {
                        cc2d = CreateOrGetGOAndPlaceAsChild("pasive_animation_trigger", tmpGO.transform).AddComponent<CircleCollider2D>();
                    }
                    pasiveTrigger = cc2d.gameObject;
                    cc2d.isTrigger = true;
                    // A 2-unit circle on the ACTIVE_ANIMATION_TRIGGER layer acts as the tap
                    // target.
                    cc2d.radius = 2;
                    cc2d.gameObject.layer = (int)GameConstants.Layers.ACTIVE_ANIMATION_TRIGGER;

                    LaunchSecondaryAnimationOnTap lsaot = cc2d.gameObject.GetComponent<LaunchSecondaryAnimationOnTap>();
                    if (!lsaot)
                    {
                        lsaot = cc2d.gameObject.AddComponent<LaunchSecondaryAnimationOnTap>();
                    }
                    // Links the tap component back to this object.
                    lsaot.animator = this;

                    cc2d = null;
                }
            }
            else
            {
                if (pasiveTrigger)
                {
                    pasiveTrigger.SetActive(false);
                }
            }

            // Assigned last, so the stored skeleton is the one the triggers were placed under.
            skeletonAnimation = thisSkeletonAnimation;
        }

        #endregion
        
        #region Logic

        /// <summary>
        /// SetAnimation replaces whatever plays on track 0 at once, without waiting for the current
        /// animation to finish, and the star is shown again.
        /// </summary>
        public void ResetAnimationToFirstLoopIdle()
        {
            currentAnimation = AnimationType.Idle;
            skeletonAnimation.AnimationState.SetAnimation(0, idleLoopAnimation, true);
            if (starAnimation)
            {
                starAnimation.ShowStar();
            }
        }

        public void ResetSecondaryAnimation()
        {
            // Position and idle are restored only for objects using the secondary animation, but
            // the block and running flags are always cleared.
            if (usePasiveAnimation)
            {
                pasiveTrigger.SetActive(true);
                transform.position = m_startPos;
                ResetAnimationToFirstLoopIdle();
            }
            secondaryAnimationBlocked = false;
            doingPasiveAnimation = false;
        }

        public void StartCountingForPrimaryAnimation()
        {
            // Restarts from zero, so a repeated call delays the primary launch by the full 1.7
            // seconds again.
            m_timerToPlayPrimaryAnimation = 0;
            m_counting = true;
        }

        public void StopCountingForPrimaryAnimation()
        {
            m_counting = false;
        }

        public void LaunchCustomActiveAnimation(string animationName)
        {
            
            // doingActiveAnimation only turns true on the Spine start event, so this guard holds
            // once the animation has actually begun.
            if (!useActiveAnimation || doingActiveAnimation || string.IsNullOrEmpty(animationName))
            {
                return;
            }

			//Started primary animation:
			currentAnimation = SpineAnimationBase.AnimationType.Primary;
            // Marks the shared state before placement, so InPrimaryAnimation already reads true
            // while the player is still moving.
            m_inPrimaryAnimation = true;

            activeAnimationLaunched = true;
            if (starAnimation == null)
            {
                starAnimation = GetComponentInChildren<Anim_Star_Rotate_Trigger>();
            }

            //Star disappear
            if (starAnimation != null)
            {
                starAnimation.HideStar();
            }

            //Red star disappear
            if (PlayerControllerUnderwater.Animation != null)
            {
                PlayerControllerUnderwater.Animation.HideEnteredActiveAnimationZone(true);
            }


            // Carl's movement to spaceship:
            if (carlPosition && carlLookAtPosition)
            {
                // Touch movement stays off until LaunchActiveAnimationAfterPlacement turns it back
                // on after the player is in place.
                PlayerControllerUnderwater.Movement.AllowTouchMovement = false;

                UnityAction launchAnimation = () => { LaunchActiveAnimationAfterPlacement(animationName); };
                // Chain: the player moves to carlPosition, then turns to carlLookAtPosition, and
                // only then does the animation start.
                PlayerControllerUnderwater.Movement.GoToPosition(carlPosition.position, () => { PlayerControllerUnderwater.Movement.LookAtTarget(carlLookAtPosition, launchAnimation); }, false);
            }
			// Or the animation starts right away:
			else 
			{
				// Without both placement transforms the animation starts at once and the player is
				// not moved.
				LaunchActiveAnimationAfterPlacement(animationName);
			}


            //Movemos la cámara al punto que deberíamos mirar al hacer el efecto:
			//Camera moves to...
            if (Singleton<CameraMapUnderwater>.Instance)
            {
                if (Singleton<CameraMapUnderwater>.Instance.WidescreenEffect)
                {
                    Singleton<CameraMapUnderwater>.Instance.WidescreenEffect.ShowCinematicBars();
                }
                if (cameraPosition)
                {
                    Singleton<CameraMapUnderwater>.Instance.GoToPosition(cameraPosition, null);
                }

                // With default values this gives 20 on small-ratio screens and 15 otherwise.
                float camSize = (Singleton<CameraMapUnderwater>.Instance.usingSmallRatio) ? cameraSizeSmallRatio : cameraSize;
                Singleton<CameraMapUnderwater>.Instance.SetOrtographicSize(useCustomCameraSize, camSize, cameraSizeTime, null);
            }

            if (OnPrimaryAnimationStarted != null)
            {
                OnPrimaryAnimationStarted();
            }

            // Tweens the music from its current volume to 0.25 over one second. OnAnimationEnded
            // tweens it back to m_startMusicVolume.
            ELLEDEX.Tween.LaunchValue(ELLEDEX.SoundManager.Instance.gameObject, ELLEDEX.SoundManager.GetMusicVolume(), 0.25f, 1f, null).setEaseInOutSine().setOnUpdate((System.Action<float>)ELLEDEX.SoundManager.SetMusicVolume);
        }

        public void LaunchActiveAnimation()
        {
            // Stops the countdown first, so OnUpdate cannot call this again while the launch is
            // underway.
            StopCountingForPrimaryAnimation();
            if (!string.IsNullOrEmpty(animationId))
            {
                GAManagerUnderwater.LogPrimaryAnimation(mapId, animationId);
            }
            LaunchCustomActiveAnimation(activeAnimationName);

            // Runs even when LaunchCustomActiveAnimation returned early without launching.
            if (onThisPrimaryAnimationStarted != null)
            {
                onThisPrimaryAnimationStarted(transform.position);
            }
        }

        public void LaunchCustomPasiveAnimation(string animationName)
        {
            // secondaryAnimationBlocked makes taps no-ops until ResetSecondaryAnimation clears it.
            if (!usePasiveAnimation || doingPasiveAnimation || string.IsNullOrEmpty(animationName) || secondaryAnimationBlocked)
            {
                return;
            }

            currentAnimation = AnimationType.Secondary;

            // Marks a reset as pending for OnUpdate and OnEndedUpdating.
            m_reseted = false;

            if (secondaryNeedsDistanceReset)
            {
                secondaryAnimationBlocked = true;
            }

            if (onThisSecondaryAnimationStarted != null)
            {
                onThisSecondaryAnimationStarted(transform.position);
            }

            if (instantiateObject)
            {
                if (delayInstantiateObject <= 0f)
                {
                    InstantiatePasiveAnimationExtraGameObject();
                }
                else
                {
                    // Invoke looks the method up by name, so the string must match the method name
                    // below.
                    Invoke("InstantiatePasiveAnimationExtraGameObject", delayInstantiateObject);
                }
            }

            skeletonAnimation.AnimationState.SetAnimation(0, animationName, false);
            // Queued to follow the one-shot animation. Example: with useActiveAnimation on, the
            // object returns to idleLoopAnimation; without it, it returns to
            // idleLoopEndedAnimation.
            skeletonAnimation.AnimationState.AddAnimation(0, (useActiveAnimation) ? idleLoopAnimation : idleLoopEndedAnimation, true, 0f);
        }

        public void LaunchPasiveAnimation()
        {
            LaunchCustomPasiveAnimation(pasiveAnimationName);
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Called when user taps on object in order to launch its secondary animation.
        /// </summary>
        public void OnTapOnObject(Vector3 worldPos)
        {
            // Does nothing when the secondary animation is off. Other guards live in
            // LaunchCustomPasiveAnimation.
            if (usePasiveAnimation)
            {
                Debug.Log("tapped secondary animation: " + gameObject.name, gameObject);
                LaunchPasiveAnimation();
            }
        }

        /// <summary>
        /// Gets the child with the given name, or creates it under the parent.
        /// </summary>
        public GameObject CreateOrGetGOAndPlaceAsChild(string name, Transform parent = null)
        {
            // A null parent means this object. Transform.Find without a slash only searches direct
            // children by name.
            if (parent == null)
            {
                parent = transform;
            }
            if (parent.Find(name))
            {
                // An existing child is returned as is, with its position left untouched. Only a
                // new child is placed at local zero.
                return parent.Find(name).gameObject;
            }

            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            go.transform.localPosition = Vector3.zero;

            return go;
        }

        #endregion

        #region SpineEvents

        /// <summary>
        /// Fires for every entry that starts on the skeleton, including the idle loops queued after
        /// the one-shots.
        /// </summary>
        private void OnAnimationStarted(TrackEntry entry)
        {
            if (entry.Animation.name.Equals(pasiveAnimationName) && currentAnimation.Equals(SpineAnimationBase.AnimationType.Secondary))
            {
                ConsoleProDebug.LogToFilter(gameObject.name + ": started secondary animation", "Spine");
                

                SMSound sound = ELLEDEX.SoundManager.PlaySound(actionSound, false);
                if (sound != null)
                {
                    sound.SetPitch(actionSoundPitch);
                }

                // Switching the time scale on the start event means the chosen speed covers the
                // whole secondary animation.
                skeletonAnimation.timeScale = pasiveTimeScale;
                doingPasiveAnimation = true;
            }
            else if (entry.Animation.name.Equals(activeAnimationName) && currentAnimation.Equals(SpineAnimationBase.AnimationType.Primary))
            {

                SMSound sound = ELLEDEX.SoundManager.PlaySound(actionSound, false);
                if (sound != null)
                {
                    sound.SetPitch(actionSoundPitch);
                }

                ConsoleProDebug.LogToFilter(gameObject.name + ": started primary animation", "Spine");
                skeletonAnimation.timeScale = activeTimeScale;
                doingActiveAnimation = true;
                // Spectator mode is switched back off in OnAnimationEnded when the primary
                // animation ends.
                PlayerControllerUnderwater.Animation.InSpectatorMode = true;
            }
            else if (entry.Animation.name.Equals(idleLoopAnimation) || entry.Animation.name.Equals(idleLoopEndedAnimation))
            {
                ConsoleProDebug.LogToFilter(gameObject.name + ": started idle animation", "Spine");

                if (!(idleLoopAnimation.Equals(idleLoopEndedAnimation)) && (entry.Animation.name.Equals(idleLoopEndedAnimation)))
                {

                    ELLEDEX.SoundManager.PlaySound(secondIdleSound, false);
                }
                // Both idle loops share idleTimeScale, so the speed is reset whichever loop
                // follows a one-shot.
                skeletonAnimation.timeScale = this.idleTimeScale;
            }
        }

        private void OnAnimationEnded(TrackEntry entry)
        {
            if (entry.Animation.name.Equals(pasiveAnimationName) && currentAnimation.Equals(SpineAnimationBase.AnimationType.Secondary))
            {
                // Checks the component's loop field, not this track entry. When it is true,
                // currentAnimation stays Secondary after the end event.
                if (!skeletonAnimation.loop)
                {
                    ConsoleProDebug.LogToFilter(gameObject.name + ": ended secondary animation", "Spine");
                    currentAnimation = AnimationType.Idle;
                }
                doingPasiveAnimation = false;
                if (onThisSecondaryAnimationFinished != null)
                {
                    onThisSecondaryAnimationFinished(carlPosition.position);
                }
            }
            else if (entry.Animation.name.Equals(activeAnimationName) && currentAnimation.Equals(SpineAnimationBase.AnimationType.Primary))
            {
                // The restore below runs in order: shared flag, props, music, camera, then player
                // control and the finish callbacks.
                m_inPrimaryAnimation = false;
                //static assets:
                int len = setScaleTransformsActiveAnimation.Length;
                for (int i = 0; i < len; i++)
                {
                    setScaleTransformsActiveAnimation[i].localScale = ELLEDEX.Constants.Vectors.Zero;
                }

                //background music back to normal:
                ELLEDEX.Tween.LaunchValue(ELLEDEX.SoundManager.Instance.gameObject, ELLEDEX.SoundManager.GetMusicVolume(), m_startMusicVolume, 1f, null).setEaseInOutSine().setOnUpdate((System.Action<float>)ELLEDEX.SoundManager.SetMusicVolume);

                ConsoleProDebug.LogToFilter(gameObject.name + ": ended primary animation", "Spine");

                //Camera follows player again:
                CameraMapUnderwater camera = CameraMapUnderwater.Instance;
                camera.SetToStartingOrtographicSize();
                // The camera stops holding cameraPosition and the size set at launch.
                camera.FollowPlayer();

                //change doing active animation
                doingActiveAnimation = false;
                // LaunchActiveAnimationAfterPlacement normally turns touch back on. This branch
                // only runs if it is still off at the end, and also clears the movement and camera
                // positioning state.
                if (!PlayerControllerUnderwater.Movement.AllowTouchMovement)
                {
                    PlayerControllerUnderwater.Movement.AllowTouchMovement = true;
                    PlayerControllerUnderwater.Movement.SetNotInPosition();
                    CameraMapUnderwater.Instance.SetNotInPosition();
                    PlayerControllerUnderwater.Movement.ResetDeltaSpeed();
                }
                PlayerControllerUnderwater.Movement.AllowDragMode = true;

                //player animation
                PlayerControllerUnderwater.Animation.SetCarlIdleFaceAnimation();

                currentAnimation = AnimationType.Idle;

                // Hides the bars shown at launch. The argument is passed through to
                // HideCinematicBars.
                CameraMapUnderwater.Instance.WidescreenEffect.HideCinematicBars(true);
                PlayerControllerUnderwater.Animation.InSpectatorMode = false;

                if (OnPrimaryAnimationFinished != null)
                {
                    OnPrimaryAnimationFinished();
                }
                if (onThisPrimaryAnimationFinished != null)
                {
                    onThisPrimaryAnimationFinished(carlPosition.position);
                }
            }
        }
        #endregion

        #region Logic

        private void LaunchActiveAnimationAfterPlacement(string animationName)
        {
            // Re-checks because this can run later as the placement callback, after another launch
            // has begun.
            if (doingActiveAnimation || string.IsNullOrEmpty(animationName))
            {
                return;
            }

            int len;

            skeletonAnimation.AnimationState.SetAnimation(0, animationName, false);
            // The one-shot primary animation is followed by the looping idleLoopEndedAnimation,
            // with no delay after it ends.
            skeletonAnimation.AnimationState.AddAnimation(0, idleLoopEndedAnimation, true, 0f);

            //static assets:
            len = setScaleTransformsActiveAnimation.Length;
            for (int i = 0; i < len; i++)
            {
                setScaleTransformsActiveAnimation[i].localScale = ELLEDEX.Constants.Vectors.One;
            }

            if (PlayerControllerUnderwater.Animation.spine)
            {
                // Queued after whatever the player's skeleton is playing on track 0, starting
                // carlAnimationDelay seconds later.
                PlayerControllerUnderwater.Animation.spine.AnimationState.AddAnimation(0, carlFaceAnimation.ToString(), carlFaceAnimationLoop, carlAnimationDelay);

                if (!carlFaceAnimationLoop)
                {
                    // Example: with a delay of 1 second, face_idle is queued with 1.2 seconds so
                    // it follows the one-shot face.
                    PlayerControllerUnderwater.Animation.spine.AnimationState.AddAnimation(0, "face_idle", true, carlAnimationDelay + 0.2f);
                }
            }

            // Gives back the touch movement taken away in LaunchCustomActiveAnimation.
            PlayerControllerUnderwater.Movement.AllowTouchMovement = true;
        }

        private void InstantiatePasiveAnimationExtraGameObject()
        {
            // The pool is used when poolable and present; otherwise a set prefab is instantiated;
            // otherwise nothing is spawned and the method does nothing.
            GameObject newGO = (instantiateObjectIsPoolable && MapPoolableObjects.Instance != null) ? MapPoolableObjects.Instance.Get(prefabInstanceCode) : (prefabToInstantiate != null) ? Instantiate(prefabToInstantiate) : null;

            if (newGO != null)
            {
                newGO.transform.SetParent(transform);
                newGO.transform.localPosition = objectToInstantiateLocalPos;
                newGO.transform.localEulerAngles = objectToInstantiateEulerAngles;
                if (newGO.GetComponent<ParticleSystem>() != null)
                {
                    newGO.GetComponent<ParticleSystem>().Play();
                }
                if (newGO.GetComponent<SVGImporter.SVGRenderer>() != null)
                {
                    SVGImporter.SVGRenderer rend = newGO.GetComponent<SVGImporter.SVGRenderer>();
                    rend.color = objectToInstantiateColor;
                    rend.sortingLayerID = skeletonAnimation.GetComponent<MeshRenderer>().sortingLayerID;
                    // Uses the skeleton mesh's sorting layer and draws one order above it, so the
                    // spawned image renders in front of the skeleton.
                    rend.sortingOrder = skeletonAnimation.GetComponent<MeshRenderer>().sortingOrder + 1;

                    if (objectToInstantiateTweenAlpha)
                    {
                        LeanTween.value(0f, 1f, 0.25f).setEase(LeanTweenType.easeInSine).setOnUpdate((float value) =>
                        {
                            Color alphaColor = rend.color; alphaColor.a = value;
                            rend.color = alphaColor;
                        });
                        if (objectInstantiatedReleaseAfterTime > 0f)
                        {
                            // Example: with a lifetime of 1 second, the fade-out starts at 0.74
                            // seconds and ends at 0.99, just before release at 1.0.
                            LeanTween.value(1f, 0f, 0.25f).
                                setEase(LeanTweenType.easeInSine).
                                setDelay(objectInstantiatedReleaseAfterTime - 0.26f).
                                setOnUpdate((float value) =>
                                {
                                    Color alphaColor = rend.color; alphaColor.a = value;
                                    rend.color = alphaColor;
                                });
                        }
                    }
                }
                else if (newGO.GetComponent<SpriteRenderer>() != null)
                {
                    SpriteRenderer rend = newGO.GetComponent<SpriteRenderer>();
                    rend.color = objectToInstantiateColor;

                    if (objectToInstantiateTweenAlpha)
                    {
                        LeanTween.value(0f, 1f, 0.25f).setEase(LeanTweenType.easeInSine).setOnUpdate((float value) =>
                        {
                            Color alphaColor = rend.color; alphaColor.a = value;
                            rend.color = alphaColor;
                        });
                        if (objectInstantiatedReleaseAfterTime > 0f)
                        {
                            LeanTween.value(1f, 0f, 0.25f).
                                setEase(LeanTweenType.easeInSine).
                                setDelay(objectInstantiatedReleaseAfterTime - 0.26f).
                                setOnUpdate((float value) =>
                                {
                                    Color alphaColor = rend.color; alphaColor.a = value;
                                    rend.color = alphaColor;
                                });
                        }
                    }
                }

                // With no positive lifetime the object stays parented here and is never released
                // or destroyed by this class.
                if (objectInstantiatedReleaseAfterTime > 0f)
                {
                    if (objectToInstantiateMoveUp)
                    {
                        // Ends 0.01 seconds before the release, so the rise completes first.
                        LeanTween.moveLocalY(newGO, newGO.transform.localPosition.y + 2f, objectInstantiatedReleaseAfterTime - 0.01f);
                    }
                    if (instantiateObjectIsPoolable && MapPoolableObjects.Instance != null)
                    {
                        // Poolable objects go back to the pool after the lifetime; others are
                        // destroyed after it.
                        MapPoolableObjects.Instance.ReleaseAfterTime(ref newGO, objectInstantiatedReleaseAfterTime);
                    }
                    else
                    {
                        Destroy(newGO, objectInstantiatedReleaseAfterTime);
                    }
                }
            }
        }
        #endregion
    }
}
