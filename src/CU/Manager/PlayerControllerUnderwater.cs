/*
 * Gives other code static access to the player object and its movement, trigger, animation and
 * customization components through the singleton instance, and each accessor returns null while no
 * instance exists. On awake, any movement, triggerer or animation reference left empty in the
 * inspector is filled by searching this object (movement) or also its children (triggerer,
 * animation), and the underwater map camera is pointed at this transform. Start falls back to
 * manual initialization when Instance is still null, then hooks scene-manager events. Before a
 * scene unloads, the player is detached and kept alive across the load; after a load it is shown
 * only in map or paintshop scenes.
 */
using System;
using UnityEngine;

namespace CU.Manager
{
    public class PlayerControllerUnderwater : Singleton<PlayerControllerUnderwater>
    {
        [SerializeField] private GameObject playerGameObject;

        [SerializeField] private PlayerMovement playerMovement;

        [SerializeField] private PlayerTriggerer playerTriggerer;

        public PlayerAnimation playerAnimation;

        [SerializeField] private PlayerCustomization playerCustomization;

        /// <summary>
        /// When the serialized field is empty, this falls back to the instance's own gameObject and
        /// stores it, so later reads and Transform see that value.
        /// </summary>
        public static GameObject GameObject
        {
            get
            {
                if (Instance != null)
                {
                    if (Instance.playerGameObject == null)
                    {
                        Instance.playerGameObject = Instance.gameObject;
                    }
                    return Instance.playerGameObject;
                }
                return null;
            }
        }

        /// <summary>
        /// Unlike GameObject, this does not apply the fallback, so it returns null until
        /// playerGameObject is set in the inspector or by an earlier read of GameObject.
        /// </summary>
        public static Transform Transform
        {
            get
            {
                if (Instance != null && Instance.playerGameObject != null)
                {
                    return Instance.playerGameObject.transform;
                }
                return null;
            }
        }

        public static PlayerMovement Movement
        {
            get
            {
                if (Instance != null)
                {
                    return Instance.playerMovement;
                }
                return null;
            }
        }

        public static PlayerTriggerer Triggerer
        {
            get
            {
                if (Instance != null)
                {
                    return Instance.playerTriggerer;
                }
                return null;
            }
        }

        public static PlayerAnimation Animation
        {
            get
            {
                if (Instance != null)
                {
                    return Instance.playerAnimation;
                }
                return null;
            }
        }

        public static PlayerCustomization Customization
        {
            get
            {
                if (Instance != null)
                {
                    return Instance.playerCustomization;
                }
                return null;
            }
        }

        /// <summary>
        /// playerCustomization is not looked up here, so Customization stays null unless it is
        /// assigned in the inspector.
        /// </summary>
        protected override void OnAwake()
        {
            if (playerMovement == null)
            {
                playerMovement = GetComponent<PlayerMovement>();
            }
            if (playerTriggerer == null)
            {
                playerTriggerer = GetComponentInChildren<PlayerTriggerer>();
            }
            if (playerAnimation == null)
            {
                playerAnimation = GetComponentInChildren<PlayerAnimation>();
            }

            // The Unity object bool check skips this when the camera instance is missing or
            // destroyed.
            if (CameraMapUnderwater.Instance)
                CameraMapUnderwater.Instance.target = transform;
        }

        void Start()
        {
            // If no instance has been registered by Start, this object initializes itself with
            // Init(null) and then runs OnAwake explicitly.
            if(Instance == null)
            {
                Init(null);
                OnAwake();
                Debug.Log(gameObject.name + " initialized manually");
            }

            // These handlers are removed in OnDestroy so the static events stop calling into this
            // object once it is destroyed.
            ELLEDEX.ScenesManager.OnBeforeSceneUnloaded += SetParentNull;
            ELLEDEX.ScenesManager.OnSceneLoaded += OnSceneLoaded;
        }

        void OnDestroy()
        {
            ELLEDEX.ScenesManager.OnBeforeSceneUnloaded -= SetParentNull;
            ELLEDEX.ScenesManager.OnSceneLoaded -= OnSceneLoaded;
        }

        /// <summary>
        /// DontDestroyOnLoad applies only to root objects, so the parent is cleared first; the
        /// scene name argument is not used.
        /// </summary>
        void SetParentNull(string sceneName)
        {
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
        }
        
        /// <summary>
        /// "Coral_Map_01" contains "Map" and activates the player, while "MainMenu" deactivates it;
        /// Contains is case-sensitive and the paintshop name must match exactly.
        /// </summary>
        private void OnSceneLoaded(string sceneName)
        {
            if (sceneName.Contains("Map") || sceneName.Equals("Underwater_Paintshop"))
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
