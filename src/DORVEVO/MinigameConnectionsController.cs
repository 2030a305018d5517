/*
 * Runs a connect-the-points minigame. On start it hides the player, finds or creates its helper
 * components, and then either initializes a connection piece already in the scene or loads a
 * random one by address. Touches registered through TouchManager are passed to the current
 * ConnectPointsCreator. Each frame the controller reads that piece's state to play a hint finger
 * after the player has been idle. Public methods let other code move and recolor the selection
 * outline, pause particles, fade the background, spawn coins and restart with a new shape.
 */
using CU;
using ELLEDEX;
using ELLEDEX.Functions;
using ELLEDEX.Interfaces;
using System.Collections;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using Manager = CU.Manager;

namespace DORVEVO
{
    public class MinigameConnectionsController : MonoBehaviour, ITouchLong
    {
        /// <summary>
        /// A named group of shape names. StartNewGame picks a random group, then a random name from
        /// shapesFromResources, and appends that name to a fixed folder to form the prefab address.
        /// </summary>
        [System.Serializable]
        public class ConnectionShapes
        {
            public string id;
            public string[] shapesFromResources;
        }

        // PUBLIC VARIABLES ---------------------------------------------------

        public bool setOutlineColorSameAsNumber = true;

        [Header("Controller")]
        [SerializeField]        
        private Transform selectedNumberOutline;

        [SerializeField]
        private MinigameCounter minigameCounter;

        [SerializeField]
        private MinigameRewardCoinsSpawner coinsSpawner;

        [Header("Read Only")]
        [SerializeField]
        private int lastShapeIndex = -1;
        public string[] connectionPiecesFromResources;
        public ConnectionShapes[] connectionShapeGroups;
        /// <summary>
        /// Receives every forwarded touch, and Update polls its flags to drive the hint. If it is
        /// null at Start, the scene is searched first and a random prefab is loaded only when none
        /// is found.
        /// </summary>
        public ConnectPointsCreator currentConnectionPiece;
        /// <summary>
        /// If this is unassigned, Start uses the first child SpriteRenderer. Its starting alpha is
        /// saved as the target for TweenBackground(true).
        /// </summary>
        public SpriteRenderer background;
        [Header("Material Selector")]
        public bool useDefaultMaterials;
        public Material spritesDefaultMaterial;
        [Header("Sounds")]
        public string soundCorrect;
        public string soundIncorrect;
        public string soundEnding;
        public string soundFinalTween;
        [Header("Tutorial")]
        public GameObject tutorialGroup;
        public SpriteRenderer tutorialFinger;

        public TrailRenderer tutorialTrail;
        /// <summary>
        /// Seconds of idle time before each hint loop begins.
        /// </summary>
        public float timeToShowTutorial = 5f;
        /// <summary>
        /// Start seeds the timer with timeToShowTutorial minus this value. With the defaults of 5
        /// and 3 the timer starts at 2, so the first hint appears after 3 idle seconds and later
        /// hints after 5.
        /// </summary>
        public float firstTimeToShowTutorial = 3f;
        [SerializeField]
        private float m_tutorialTimer;
        [SerializeField]
        private bool m_movingTutorial;

        public Transform SelectedNumberOutline
        {
            get
            {
                return selectedNumberOutline;
            }
        }

        // PRIVATE VARIABLES --------------------------------------------------
        private ParticleSystem m_selectedNumberParticles;

        private SpriteRenderer m_outlineRenderer;
        private float m_startBackgroundAlpha;

        private Color m_tutorialColor = Color.white;
        private Color m_trailColor = Color.white;

        /// <summary>
        /// Velocity that SmoothDamp carries between frames. It is zeroed whenever the finger jumps
        /// back to its start, so an old speed does not carry over.
        /// </summary>
        private Vector3 m_tutorialSpeed = Vector3.zero;

        // -------------------------------------------------------------- SETUP

        private void Start()
        {
            // Runs over many frames because the player controller may not exist yet when Start
            // runs.
            StartCoroutine(BlockPlayerMovement());

            // Paired with RemoveTouchListener in OnDestroy so the manager never calls a destroyed
            // controller.
            TouchManager.AddTouchListener(this);

            if (selectedNumberOutline)
            {
                // Parked far off screen until SetOutlinePosition places it on a point.
                selectedNumberOutline.position = Constants.Vectors.Far;
                m_outlineRenderer = selectedNumberOutline.GetComponent<SpriteRenderer>();
                m_selectedNumberParticles = selectedNumberOutline.GetComponent<ParticleSystem>();

                // Falls back to a particle system on a child when the outline object has none
                // itself.
                if (m_selectedNumberParticles == null)
                {
                    m_selectedNumberParticles = selectedNumberOutline.GetComponentInChildren<ParticleSystem>();
                }

                if (m_selectedNumberParticles)
                {
                    m_selectedNumberParticles.Play();
                }
            }

            if (coinsSpawner == null)
            {
                coinsSpawner = GetComponentInChildren<MinigameRewardCoinsSpawner>();
            }

            if (background == null)
            {
                background = GetComponentInChildren<SpriteRenderer>();
            }

            if (background)
            {
                // The background begins fully transparent and disabled. Its original alpha is kept
                // for the later fade-in.
                Color color = background.color;
                m_startBackgroundAlpha = color.a;
                color.a = 0;
                background.color = color;
                background.enabled = false;
            }

            lastShapeIndex = -1;

            if (minigameCounter == null)
            {
                minigameCounter = GetComponentInChildren<MinigameCounter>();
            }

            // Guarantees that a counter exists, so later calls only fail if the component cannot
            // be added.
            if (minigameCounter == null)
            {
                minigameCounter = gameObject.AddComponent<MinigameCounter>();
            }

            if (currentConnectionPiece == null)
            {                                               
                currentConnectionPiece = FindObjectOfType<ConnectPointsCreator>();
            }

            // With no piece in the scene, a random one is loaded asynchronously. Otherwise the
            // existing piece is activated and initialized at once.
            if (currentConnectionPiece == null)
            {
                StartCoroutine(StartNewGame());                
            }
            else
            {
                if (minigameCounter != null)
                {
                    minigameCounter.StartNewGame();
                }

                currentConnectionPiece.gameObject.SetActive(true);
                currentConnectionPiece.Init();
            }

            m_tutorialTimer = timeToShowTutorial - firstTimeToShowTutorial;
        }

        private void Update()
        {
            // Hint logic pauses entirely while the piece is finishing or a line is being drawn.
            if (currentConnectionPiece == null || currentConnectionPiece.inEndingConnected || currentConnectionPiece.movingLine)
            {
                return;
            }

            // Idle means the tutorial group is inactive, no point is selected and the ending
            // animation has not started. Only then does the idle timer advance.
            if (!tutorialGroup.gameObject.activeInHierarchy && currentConnectionPiece.selectedPoint == null && !currentConnectionPiece.inEndingAnimation)
            {
                m_tutorialTimer += Time.deltaTime;

                if (m_tutorialTimer > timeToShowTutorial)
                {
                    m_movingTutorial = true;
                    // The hint starts on the current point with alpha 0 and a cleared trail, so no
                    // streak is left from a previous position.
                    tutorialFinger.transform.position = currentConnectionPiece.GetCurrentPoint().transform.position;

                    m_tutorialColor.a = 0;
                    tutorialTrail.gameObject.SetActive(true);
                    tutorialTrail.Clear();

                    tutorialFinger.color = m_tutorialColor;
                    tutorialFinger.gameObject.SetActive(true);
                    m_tutorialTimer = 0;
                }
            }
            else if (tutorialGroup.gameObject.activeInHierarchy)
            {
                // The hint is hidden as soon as the ending animation begins.
                if (currentConnectionPiece.inEndingAnimation)
                {
                    tutorialGroup.gameObject.SetActive(false);
                    return;
                }

                // With currentPointIndex at -1 nothing has been reached yet, so the finger aims at
                // points[1]. Otherwise it aims at the next point.
                Vector3 targetPosition = currentConnectionPiece.currentPointIndex == -1 ? currentConnectionPiece.points[1].transform.position : currentConnectionPiece.GetNextPoint().transform.position;

                if (m_movingTutorial)
                {
                    // Fades in at 1.2 per second and snaps to 1 once alpha reaches 0.9. Starting
                    // from 0, this takes about 0.75 seconds.
                    if (m_tutorialColor.a < 0.9f)
                    {
                        m_tutorialColor.a += Time.deltaTime * 1.2f;
                    }
                    else
                    {
                        m_tutorialColor.a = 1;
                    }

                    tutorialTrail.gameObject.SetActive(true);
                    // A smooth time of 1 second eases the finger toward the target.
                    tutorialFinger.transform.position = Vector3.SmoothDamp(tutorialFinger.transform.position, targetPosition, ref m_tutorialSpeed, 1);

                    // Distance is measured in 2D, so depth differences are ignored. Within 0.1
                    // units the finger switches to fading out.
                    if (Vector2.Distance(tutorialFinger.transform.position, targetPosition) < 0.1f)
                    {
                        m_movingTutorial = false;
                    }
                }
                else
                {
                    // Fades out at 0.9 per second. Below 0.1 the finger returns to the current
                    // point with a cleared, hidden trail and zero velocity, and the loop repeats.
                    if (m_tutorialColor.a > 0.1f)
                    {
                        m_tutorialColor.a -= Time.deltaTime * 0.9f;
                    }
                    else
                    {
                        m_movingTutorial = true;
                        m_tutorialColor.a = 0f;
                        tutorialFinger.transform.position = currentConnectionPiece.GetCurrentPoint().transform.position;
                        tutorialTrail.Clear();
                        tutorialTrail.gameObject.SetActive(false);
                        m_tutorialSpeed = Constants.Vectors.Zero;
                    }
                }

                tutorialFinger.color = m_tutorialColor;

                // trail
                m_trailColor.a = Mathf.Min(m_tutorialColor.a, ELLEDEX.Functions.Math.NormalizeRange(Vector2.Distance(tutorialFinger.transform.position, targetPosition), 0.5f, 5f, true));
                tutorialTrail.startColor = m_trailColor;
            }
        }

        private void OnDestroy()
        {
            TouchManager.RemoveTouchListener(this);
        }

        private IEnumerator BlockPlayerMovement()
        {
            int count = 0;

            // Waits at most 8000 frames for the player instance and then continues regardless.
            while (count < 8000 && Manager.PlayerControllerUnderwater.Instance == null)
            {
                count++;
                yield return null;
            }

            // we check again because it can be null
            if (Manager.PlayerControllerUnderwater.Movement != null)
            {
                Manager.PlayerControllerUnderwater.Movement.AllowTouchMovement = false;
                Manager.PlayerControllerUnderwater.Movement.StopMotorSound();
                Manager.PlayerControllerUnderwater.GameObject.SetActive(false);
            }
        }    

        // -------------------------------------------------------------- LOGIC
        
        public void SetOutlinePosition(Vector3 position)
        {
            // There is no null check, so this requires selectedNumberOutline to be assigned.
            selectedNumberOutline.position = position;
        }      

        public void SetOutlineColor(Color color, bool animate = true)
        {
            // When this flag is off, both the outline and the particles keep their current colors.
            if (!setOutlineColorSameAsNumber)
            {
                return;
            }

            if (m_outlineRenderer)
            {
                if (animate)
                {
                    // When animated, the outline takes the new color at alpha 0 and then tweens to
                    // full alpha over 0.5 seconds.
                    Color transparentColor = color;
                    transparentColor.a = 0f;
                    m_outlineRenderer.color = transparentColor;

                    Tween.LaunchAlpha(m_outlineRenderer.gameObject, 1f, 0.5f).setEaseInOutSine();
                }
                else
                {
                    m_outlineRenderer.color = color;
                }
            }

            if (m_selectedNumberParticles == null)
            {
                return;
            }

            // Clearing first removes particles still showing the old color. The new start color
            // affects only particles emitted afterwards.
            m_selectedNumberParticles.Clear();
            var main = m_selectedNumberParticles.main;
            main.startColor = color;
        }        

        public void ClearAndPauseParticles()
        {
            if (m_selectedNumberParticles == null)
            {
                return;
            }

            // Clear removes the particles already on screen, and Pause stops new emission until
            // ResumeParticles calls Play.
            m_selectedNumberParticles.Clear();
            m_selectedNumberParticles.Pause();
        }

        public void ResumeParticles()
        {
            if (m_selectedNumberParticles == null)
            {
                return;
            }

            m_selectedNumberParticles.Play();
        }

        public void StopTutorial()
        {
            ConsoleProDebug.LogToFilter("Stop tutorial", "Debug");
            // Resetting the timer to 0 makes the next hint wait the full timeToShowTutorial, not
            // the shorter first delay.
            tutorialFinger.color = Constants.Colors.Invisible;
            m_movingTutorial = false;
            m_tutorialSpeed = Constants.Vectors.Zero;
            tutorialGroup.gameObject.SetActive(false);
            m_tutorialTimer = 0f;
        }

        private IAsyncOperation<GameObject> operation;
        private const string kPath = "Prefabs/Minigames/Minigame_Connections/";
        
        private IEnumerator StartNewGame()
        {
            if (minigameCounter != null)
            {
                minigameCounter.StartNewGame();
            }

            // The upper bound of the integer Random.Range is exclusive, so any index into
            // connectionShapeGroups is possible.
            int groupIndex = UnityEngine.Random.Range(0, connectionShapeGroups.Length);

            if (groupIndex == lastShapeIndex)
            {
                // The result is never equal to the previous index, provided more than one group
                // exists. With 5 groups and last = 2, a repeat becomes 3; with last = 4 (the last
                // index) it wraps to 0. With a single group the index stays 0.
                groupIndex = lastShapeIndex < connectionShapeGroups.Length - 1 ? lastShapeIndex + 1 : 0;
            }

            lastShapeIndex = groupIndex;

            // The address combines the app folder, the fixed minigame folder, a random shape name
            // from the chosen group and the ".prefab" extension.
            string path = Constants.Apps.Underwater + "/Addressable_Resources/Prefabs/Minigames/Minigame_Connections/" + connectionShapeGroups[groupIndex].shapesFromResources[UnityEngine.Random.Range(0, connectionShapeGroups[groupIndex].shapesFromResources.Length)] + ".prefab";
            
            operation = AddressablesManager.LoadAsset<GameObject>(path);
            bool resultFound = false;

            if (operation != null)
            {
                yield return operation;

                if (operation.Status == AsyncOperationStatus.Succeeded)
                {
                    GameObject go = Instantiate(operation.Result);
                    currentConnectionPiece = go.GetComponent<ConnectPointsCreator>();

                    if (currentConnectionPiece)
                    {
                        // The new piece is moved away from view and its line is hidden until Init
                        // runs 0.2 seconds later.
                        currentConnectionPiece.transform.position = Constants.Vectors.One * 100f;
                        currentConnectionPiece.lineRenderer.enabled = false;

                        yield return new WaitForSeconds(0.2f);

                        currentConnectionPiece.Init();
                        resultFound = true;
                    }
                }

                // The load operation is released whether or not instantiation succeeded.
                operation.Release();
            }


            // If loading fails or the prefab has no ConnectPointsCreator, the game returns to the
            // main menu scene.
            if (!resultFound)
            {
                ScenesManager.Instance.FadeAndLoadSceneAddressable("Underwater_Main_Menu");
            }
        }

        /// <summary>
        /// Fades the background out and starts loading another random piece.
        /// </summary>
        public void ResetGame()
        {
            TweenBackground(false);

            StartCoroutine(StartNewGame());
        }

        public void SpawnRewardCoins()
        {
            if (coinsSpawner)
            {
                coinsSpawner.SpawnRewardCoins();
            }
        }

        public void TweenBackground(bool fadeIn)
        {
            if (background != null)
            {
                // Fading in starts from alpha 0 and rises to the saved starting alpha over 1
                // second.
                if (fadeIn)
                {
                    Color color = background.color;
                    color.a = 0;
                    background.color = color;
                    background.enabled = true;

                    Tween.LaunchAlpha(background.gameObject, m_startBackgroundAlpha, 1f).setEaseInOutSine();
                }
                else
                {
                    // Fading out goes to alpha 0 over 1 second and then disables the renderer
                    // through DisableBackground.
                    Tween.LaunchAlpha(background.gameObject, 0, 1f, DisableBackground).setEaseInOutSine();
                }
            }
        }

        private void DisableBackground()
        {
            background.enabled = false;
        }

        // INTERFACE TO CALL OUR ONPRESSED, ONDRAGGED AND ONRELEASED LOGICS ONTOUCHMANAGER
        // WORLD POS IS THE FINGER POSITION ON WORLD, velocityXScreen and velocityYScreen are the physics of the movement in that axis

        // -------------------------------------------------------------- TOUCH INTERFACE

        public void OnTouchBegan(Vector3 worldPos)
        {
            // Touches are ignored while no piece exists, for example while a new one is still
            // loading.
            if (currentConnectionPiece != null)
            {
                currentConnectionPiece.OnTouchBegan(worldPos);
            }
        }

        public void OnTouchUpdated(Vector3 worldPos)
        {
            if (currentConnectionPiece != null)
            {
                currentConnectionPiece.OnTouchUpdated(worldPos);
            }
        }

        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
            if (currentConnectionPiece != null)
            {
                currentConnectionPiece.OnTouchEnded(worldPos, velocityXScreen, velocityYScreen);
            }
        }
    }
}
