/*
 * Implements a pooled collectible coin that the player consumes by touch or tap, adding its score
 * once, playing the score canvas's coin animation, flying toward a target and then returning to
 * the pool. Init must run on each reuse: it resets the consumed flags, enables contact, delays
 * enabling the collider and starts a looping spin tween. ReleaseCoin undoes that state and runs on
 * disable, before a scene unload and from the timed release coroutines.
 */
using System;
using System.Collections;
using CU;
using CU.Manager;
using UnityEngine;

namespace CU {
    public class ScoreAdder : MonoBehaviour, ELLEDEX.Interfaces.ITouchTapOnObject
    {
        //Rotation
        public GameObject spriteGameObject;
        public bool rotateZAxis = false;
        //-------------

        //Movement stuff
        public int scoreToAdd = 1;
        public float moveSpeed = 1f;
        public float timeToActivateCollider = 1f;
        public bool allowCarlContact = false;
        /// <summary>
        /// Guards ConsumeScore so the score is added once per Init.
        /// </summary>
        private bool m_consumed = false;
        private Collider2D m_col2D;
        //------

        public bool constantRotation = true;
        /// <summary>
        /// Set when the coin first gets within 0.5 units of its target, so the 3 second release is
        /// scheduled only once.
        /// </summary>
        private bool m_touchingPlayer = false;
        private LTDescr m_rotationTween;

        public GameObject halo;
        public ParticleSystem starParticles;

        private Transform m_coinsGoToPosition;

        private SpriteRenderer m_sr;
        private Vector3 m_startSpriteScale;

        [SerializeField] private float m_sinus = 0;
        public float haloAmplitude = 0.5f;
        public float haloFrequency = 0.5f;
        public float haloMinScale = 0.5f;

        private UnityPooler.PoolableGameObject poolable = null;
        public bool IsConsumed {
            get {
                return m_consumed;
            }
        }
        
        void Awake()
        {
            // The sprite's starting scale is captured once here and restored by each Init; a zero
            // value means no renderer was found and the restore is skipped.
            m_sr = GetComponentInChildren<SpriteRenderer>();
            if (m_sr)
                m_startSpriteScale = m_sr.transform.localScale;

            poolable = GetComponent<UnityPooler.PoolableGameObject>();

        }

        void Start()
        {
           
            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                // Any renderer whose shader cannot run on the device gets a new Sprites/Default
                // material; the error is logged only outside the editor.
                if (!renderers[i].material.shader.isSupported)
                {
                    renderers[i].material = new Material(Shader.Find("Sprites/Default"));
                    if(!Application.isEditor)
                        Debug.LogError("Shader not supported! Temporarily creating new one");
                }
            }

            // Subscribed in Start and removed in OnDestroy, so a pooled coin stays subscribed
            // across reuses.
            ELLEDEX.ScenesManager.OnBeforeSceneUnloaded += ReleaseCoinOnSceneLoaded;
        }

        private void OnDestroy()
        {
            ELLEDEX.ScenesManager.OnBeforeSceneUnloaded -= ReleaseCoinOnSceneLoaded;
        }

        public void Init(float moveSpeed = -1f, Transform coinsGoToPosition = null, bool allowZoneSound = true)
        {

            allowCarlContact = true;
            m_coinsGoToPosition = coinsGoToPosition;

            // A non-positive argument, like the default -1, keeps the current moveSpeed.
            if (moveSpeed > 0f)
            {
                this.moveSpeed = moveSpeed;        
            }

            GetComponentInChildren<SpriteRenderer>().color = Color.white;
            m_consumed = false;
            m_touchingPlayer = false;
            if (!m_col2D)
                m_col2D = GetComponent<Collider2D>();
            if(m_col2D)
            {
                // The collider stays off for timeToActivateCollider seconds, so the player's
                // trigger cannot consume a coin the moment it spawns.
                m_col2D.enabled = false;
                StartCoroutine(EnableCol2DAfterTime());
            }
            transform.localScale = Vector3.one;
            if (spriteGameObject == null)
                spriteGameObject = gameObject;
            // Created only when no tween exists; ReleaseCoin cancels and clears it so the next
            // Init starts a fresh one.
            if (spriteGameObject && constantRotation && m_rotationTween == null)
            {
                if (rotateZAxis)
                    m_rotationTween = LeanTween.rotateAround(spriteGameObject, Vector3.forward, 360, 6f).setLoopPingPong(-1).setEaseInOutSine();
                else//Constant rotation!!
                    m_rotationTween = LeanTween.rotateAround(spriteGameObject, Vector3.up, 360, 2f).setLoopPingPong(-1);
            }

            if (m_sr == null)
                m_sr = GetComponentInChildren<SpriteRenderer>();

            if (m_sr != null && m_startSpriteScale != Vector3.zero)
            {
                m_sr.transform.localScale = m_startSpriteScale;
            }

        }

        private void OnDisable()
        {
            ReleaseCoin();
        }

        private void Update()
        {
            if (halo)
            {
                // Maps the sine from [-1,1] to [0,1] and scales it by haloAmplitude, so with
                // defaults the halo scale swings between 0.5 and 1.0.
                m_sinus = (0.5f * Mathf.Sin(Time.time * haloFrequency) + 0.5f) * haloAmplitude;
                halo.transform.localScale = Vector3.one * (  haloMinScale+ m_sinus);
            }

            if (m_consumed)
            {
                
                // Without a set target the coin flies to the player; moveSpeed is not multiplied
                // by deltaTime, so below it is a distance per frame.
                Vector3 target = m_coinsGoToPosition != null ? m_coinsGoToPosition.position : PlayerControllerUnderwater.Transform.position;
                //move the score towards the player!
                transform.position = Vector3.MoveTowards(transform.position,
                        target,
                        moveSpeed);
                if (!m_touchingPlayer && Vector3.Distance(transform.position, target) <= 0.5f)
                {
                    m_touchingPlayer = true;
                    StartCoroutine(ReleaseAfterTime(3f));
                }
            }
        }

        private IEnumerator EnableCol2DAfterTime()
        {
            yield return new WaitForSeconds(timeToActivateCollider);
            if(m_col2D)
                m_col2D.enabled = true;
        }

        public bool OnTapOnObject(Vector3 worldPos)
        {
            // Returns true without consuming while contact is off, that is before Init or after
            // release.
            if (!allowCarlContact) { return true; }
            // If the score canvas exists but is hidden, the top menu buttons are shown through
            // MapUIMenuController, or the canvas is activated directly when none is found.
            if (Singleton<ScoreCanvasController>.Instance != null && Singleton<ScoreCanvasController>.Instance.gameObject != null && !Singleton<ScoreCanvasController>.Instance.gameObject.activeInHierarchy)
            {
                MapUIMenuController canvasController = GameObject.FindObjectOfType<MapUIMenuController>();
                if (canvasController)
                {
                    canvasController.ShowTopMenuButtons();
                }
                else
                {
                    Singleton<ScoreCanvasController>.Instance.gameObject.SetActive(true);
                }
                
               
            }
            ConsumeScore();
            return true;
        }

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (allowCarlContact)
            {
                if (collision.gameObject.layer.Equals((int)GameConstants.Layers.PLAYER))//carl
                {
                    ConsumeScore();
                }   
            }
        }

        private void ReleaseCoinOnSceneLoaded( string sceneName)
        {
            ReleaseCoin();
        }

        private void ReleaseCoin()
        {
            if (m_rotationTween != null)
            {
                LeanTween.cancel(m_rotationTween.uniqueId);
            }
            m_rotationTween = null;
            m_consumed = false;
            // Contact stays off until the next Init, so a released coin cannot be consumed.
            allowCarlContact = false;
            m_touchingPlayer = false;
            UnityPooler.GameObjectPool.Release(this.gameObject);
        }

        public void ConsumeScore()
        {
            if (!m_consumed)
            {
                m_consumed = true;
                // Added before the canvas checks, so the score counts even when no score canvas
                // exists.
                Singleton<ScoreManager>.Instance.AddScore(scoreToAdd);

                if (Singleton<ScoreCanvasController>.Instance)
                {
                    // The flying speed is replaced by the canvas's starsSpeed.
                    moveSpeed = Singleton<ScoreCanvasController>.Instance.starsSpeed;
                    if (!Singleton<ScoreCanvasController>.Instance.gameObject.activeInHierarchy)
                    {
                        MapUIMenuController canvasController = GameObject.FindObjectOfType<MapUIMenuController>();
                        if (canvasController)
                        {
                            canvasController.ShowTopMenuButtons();
                        }
                    }
                    Singleton<ScoreCanvasController>.Instance.PlayCoinAnimation();
                }

                ScriptableObjectAddressable<CU.Manager.PlayerCustomizationData>.Instance.UpdateCurrentElementToBuy();
                
                // Timeline from consumption: particles stop at 0.25 s, the coin shrinks to zero
                // between 0.4 and 0.73 s, and it is released at 2.5 s.
                ELLEDEX.Tween.LaunchScale(this.gameObject, ELLEDEX.Constants.Vectors.Zero, 0.33f).setEaseInOutSine().setDelay(0.4f);
                StartCoroutine(StopParticlesAfterTime(0.25f));
                StartCoroutine(ReleaseAfterTime(2.5f));
            }
        }

        IEnumerator StopParticlesAfterTime(float time)
        {
            yield return new WaitForSeconds(time);
            if(starParticles)
                starParticles.Stop();
        }

        IEnumerator ReleaseAfterTime(float time)
        {
            yield return new WaitForSeconds(time);
            ReleaseCoin();
        }
    }
}
