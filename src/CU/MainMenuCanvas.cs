/*
 * Builds the title screen. Four MapButton entries are set up as unlocked or locked from the
 * purchase flags on IAPUnderwater, and they are rebuilt whenever a product is bought or recovered.
 * Meanwhile the player character walks back and forth between two target points. Clicking an
 * unlocked map blocks the canvas, waits a quarter second and loads the scene; clicking a locked
 * one opens the full-version screen. The static subscriptions made in Start are undone in
 * OnDestroy, and a scene about to unload stops the walking loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ELLEDEX;
using ELLEDEX.IAP;
using ELLEDEX.Interfaces;
using DG.Tweening;
using CU.Manager;
using CU.Constants;
using CU.IAP;

namespace CU
{
	/// <summary>
	/// Serializable so each map entry can be filled in from the inspector on MainMenuCanvas.
	/// Because it is a plain class, its coroutine has to run on its Button.
	/// </summary>
	[System.Serializable]
	public class MapButton
    {
		public SceneNames.SceneName sceneToLoad;
		public Button button;
		public Image image;
        public SpriteRenderer backgroundNotAvailable;
        public Spine.Unity.SkeletonAnimation skeletonAnimation;
        /// <summary>
        /// Resource path passed to PlaySound; it plays only after the load delay of an unlocked
        /// map.
        /// </summary>
        public string onClickedSound = "UI/title_screen/ui_title_screen_select_default";

        private string m_notAvailableSound;
        /// <summary>
        /// Scene name string resolved from sceneToLoad in Init. Loading and click logging both use
        /// it, so it stays null until Init has run.
        /// </summary>
        private string m_sceneToLoad;

        /// <summary>
        /// Called again whenever availability changes, and each call starts from a reset state. If
        /// image or button is unassigned it returns early and leaves the old listeners in place.
        /// </summary>
        public void Init(bool available, Sprite availableTexture, Sprite notAvailableTexture, string notAvailableSound)
        {
            if (image == null || button == null)
            {
                Debug.LogError("Could not initialize map button because references are not assigned");
                return;
            }

            image.sprite = available ? availableTexture : notAvailableTexture;
            m_sceneToLoad = SceneNames.GetSceneFromEnum(sceneToLoad);
            m_notAvailableSound = notAvailableSound;

            // Without this clearing, each rebuild after a purchase would add another LoadScene or
            // OpenGetFullVersion handler to the same click.
            button.onClick.RemoveAllListeners();

            // Stops both tween systems on the image and resets its scale, so the pulse or wobble
            // from an earlier Init does not keep running alongside the new one.
            ELLEDEX.Tween.CancelTweensInGameObject(image.gameObject, true);

            var imageRectTransform = image.GetComponent<RectTransform>();
            imageRectTransform.DOKill(false);
            imageRectTransform.transform.localScale = ELLEDEX.Constants.Vectors.One;

            if (available)
            {
                if(backgroundNotAvailable)
                    backgroundNotAvailable.gameObject.SetActive(false);

                button.GetComponent<RectTransform>().localScale = ELLEDEX.Constants.Vectors.One;
                button.onClick.AddListener(LoadScene);
                imageRectTransform.transform.rotation = ELLEDEX.Constants.Quaternions.Identity;
                // Pulses between scale 1 and 1.15 over half a second, looping forever (-1). Yoyo
                // makes it ease back down instead of snapping.
                imageRectTransform.DOScale(ELLEDEX.Constants.Vectors.One * 1.15f, 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                if (backgroundNotAvailable)
                    backgroundNotAvailable.gameObject.SetActive(true);

                button.onClick.AddListener(OpenGetFullVersion);
                // Locked maps are shown at 0.9 scale and wobble from -10 to +10 degrees on Z,
                // taking 1.5 seconds per swing.
                button.GetComponent<RectTransform>().localScale = ELLEDEX.Constants.Vectors.One * 0.9f;
                image.transform.eulerAngles = new Vector3(0, 0, -10);
                image.transform.DORotate(new Vector3(0, 0, 10), 1.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
            }
        }

        private void OpenGetFullVersion()
        {
            // When the full-version UI is absent, nothing happens, not even the locked sound.
            if (UIManager.GetFullVersionTools != null)
            {
                SoundManager.PlaySound(m_notAvailableSound);
                UIManager.GetFullVersionTools.Open(false, UIManager.CanvasTween.fromBottom);
                GAManagerUnderwater.LogTitleScreenClick(GAManagerUnderwater.SceneActionNameFromSceneName(m_sceneToLoad) + "_getfullversion");
            }
        }

        //Open the selected environment game scene in addressemabes format
        void LoadScene()
        {
            if (skeletonAnimation)
            {
                skeletonAnimation.AnimationState.SetAnimation(0, "secondary_action", false);
            }


            // Turns off interaction on the whole canvas at the hierarchy root, so further clicks
            // cannot start a second load during the delay. This needs a CanvasGroup on the root
            // object.
            button.transform.root.GetComponent<CanvasGroup>().interactable = false;
            
            // MapButton is not a MonoBehaviour, so the Button hosts the coroutine.
            button.StartCoroutine(LoadSceneAfterTime(0.25f));

            GAManagerUnderwater.LogTitleScreenClick(GAManagerUnderwater.SceneActionNameFromSceneName(m_sceneToLoad) + "_available");
        }

        IEnumerator LoadSceneAfterTime(float time)
        {
            yield return new WaitForSeconds(time);
            SoundManager.PlaySound(onClickedSound);

            // The main menu scene goes through FadeAndLoadScene; every other map goes through the
            // addressable loader.
            if (m_sceneToLoad.Equals(SceneNames.GetSceneFromEnum(SceneNames.SceneName.MainMenu)))
            {
                ScenesManager.Instance.FadeAndLoadScene(m_sceneToLoad, false, false, true);            
            }
            else
            {
                ScenesManager.Instance.FadeAndLoadSceneAddressable(m_sceneToLoad);
            }
        }
    }

    /// <summary>
    /// Registers as a purchase listener with priority 2 and accepts every product id, so any
    /// purchase rebuilds the map buttons.
    /// </summary>
    public class MainMenuCanvas : MonoBehaviour, IIapOnProductBoughtListener
    {
		[Header ("Map Buttons")]
		[SerializeField] private Sprite m_availableMapTexture= null;
		[SerializeField] private Sprite m_notAvailableMapTexture = null;
		public MapButton summerButton;
		public MapButton winterButton;
		public MapButton nightButton;
		public MapButton alienButton;
		[Header("Other Buttons")]
		public Button forParentsButton;
		public Button rateUsButton;
		[Header("Carl Movement")]
		public Transform carlFirstTargetPosition = null;
		public Transform carlSecondTargetPosition = null;
		[Header("Sounds")]
		[SerializeField] private string m_notAvailableSound = "UI/title_screen/ui_title_screen_locked_world";

		public float carlSpeed = 7f;

		/// <summary>
		/// Tracks which of the two targets the player is heading to. ResetCarlLoopCR flips it
		/// before choosing, so starting at true sends the second leg to the second target.
		/// </summary>
		private bool m_goingFirstPosition = true;
		private WaitForEndOfFrame wfef = new WaitForEndOfFrame();
		/// <summary>
		/// Runs as a coroutine. Buttons and subscriptions are set up on the first frame, then it
		/// waits frame by frame until PlayerControllerUnderwater.Instance exists before moving the
		/// player.
		/// </summary>
		private IEnumerator Start()
		{
			forParentsButton.onClick.AddListener(OpenForParents);
			rateUsButton.onClick.AddListener(OpenRateUsPopup);

			InitButtons();

			IAPManager.AddOnProductBoughtListener(this);
			IAPManager.OnProductRecuperated += InitButtons;
			ScenesManager.OnBeforeSceneUnloaded += StopMainMenuCoroutinesAndCarlMovement;

			m_goingFirstPosition = true;

            while (CU.Manager.PlayerControllerUnderwater.Instance == null)
            {
				yield return null;
            }

			PlayerControllerUnderwater.Movement.SetTargetSpeed(carlSpeed);

			yield return new WaitForSeconds(0.1f);
			PlayerControllerUnderwater.GameObject.SetActive(true);

			
            // Without a first target, the player is activated but never starts the walk loop.
            if (carlFirstTargetPosition != null)
            {
				// MoveCarlToNextPosition is the arrival callback, and it chains each leg onto the
				// next.
				PlayerControllerUnderwater.Movement.GoToPosition(carlFirstTargetPosition.position, MoveCarlToNextPosition);
				PlayerControllerUnderwater.Animation.SetCarlWalkLoopAnimation();
				PlayerControllerUnderwater.Movement.StopMotorSound();

			}
		}

		private void OnDestroy()
		{
			IAPManager.RemoveOnProductBoughtListener(this);
			IAPManager.OnProductRecuperated -= InitButtons;
			ScenesManager.OnBeforeSceneUnloaded -= StopMainMenuCoroutinesAndCarlMovement;
		}

		private void MoveCarlToNextPosition()
        {
			StartCoroutine(ResetCarlLoopCR());
        }

		/// <summary>
		/// Waits until the end of the frame before issuing the next move, and quits while a scene
		/// load is under way so the loop ends instead of restarting. Example: starting at true, the
		/// first arrival flips it to false and heads to the second target; the next arrival flips
		/// it back and heads to the first.
		/// </summary>
		private IEnumerator ResetCarlLoopCR()
		{
			yield return wfef;
			if (ScenesManager.Instance.IsLoadingScene)
				yield break;
            if (PlayerControllerUnderwater.Movement != null && carlFirstTargetPosition != null && carlSecondTargetPosition != null)
            {
				m_goingFirstPosition = !m_goingFirstPosition;
				Vector3 targetPosition = m_goingFirstPosition ? carlFirstTargetPosition.position : carlSecondTargetPosition.position;
				PlayerControllerUnderwater.Movement.GoToPosition(targetPosition, MoveCarlToNextPosition);
			}
		}

		/// <summary>
		/// Runs before a scene unloads. It resets the current move target on the movement
		/// component, and StopAllCoroutines ends the start or loop coroutine if one is still
		/// running on this component.
		/// </summary>
		private void StopMainMenuCoroutinesAndCarlMovement(string sceneName)
        {
			if (PlayerControllerUnderwater.Movement != null)
				PlayerControllerUnderwater.Movement.ResetGoToPosition();
			StopAllCoroutines();
        }

		/// <summary>
		/// Overload matching the OnProductRecuperated event signature; the flag is ignored.
		/// </summary>
		private void InitButtons(bool productRecuperated)
        {
			Debug.Log("initializing buttons main menu");
            InitButtons();
        }

		/// <summary>
		/// Summer is always unlocked; the other three follow the purchase flags as read at the time
		/// of each call.
		/// </summary>
		private void InitButtons()
        {
			Debug.Log("initializing buttons main menu");
			summerButton.Init(true, m_availableMapTexture, m_notAvailableMapTexture, m_notAvailableSound);
			winterButton.Init(IAPUnderwater.WinterProductBought, m_availableMapTexture, m_notAvailableMapTexture, m_notAvailableSound);
			nightButton.Init(IAPUnderwater.NightProductBought, m_availableMapTexture, m_notAvailableMapTexture, m_notAvailableSound);
			alienButton.Init(IAPUnderwater.AlienProductBought, m_availableMapTexture, m_notAvailableMapTexture, m_notAvailableSound);
		}

		private void OpenForParents()
		{
			GAManagerUnderwater.LogTitleScreenClick("forparents");
			// Sets GAManager.SetCurrentScreenSameAsSceneScreen as the action to run when the
			// parents verification is cancelled.
			UIManager.ParentsVerificationTools.SetOnCanceledCalculatorAction(GAManager.SetCurrentScreenSameAsSceneScreen);
			UIManager.ForParentsTools.Open(true, UIManager.CanvasTween.none);
		}

		private void OpenRateUsPopup()
		{
			GAManagerUnderwater.LogTitleScreenClick("like");
			// The same screen reset runs when the like panel closes.
			UIManager.PopupTools.onLikePanelClosedAction = GAManager.SetCurrentScreenSameAsSceneScreen;
			UIManager.PopupTools.OpenRateUsPanel();
		}

		public void OnProductBought(string productId)
		{
			InitButtons();
		}

		public bool CallOnProductBought(string productId)
        {
			return true;
        }

        public int OnProductBoughtPriority()
        {
            return 2;
        }
    }

}
