/*
 * Runs the paintshop screen. It waits for the customization data and the underwater player to
 * exist, then reads the costume and detail arrays and the player's current picks, and builds one
 * UI element per entry in two scroll loopers. It then scrolls each looper to a just-bought or
 * current entry. The fields currentCostume and currentDetail are the shared selection: clicked UI
 * elements write into them and then call AllowChangeCostumeDependingOnSelectedElements and
 * UpdateSelectedUI. Confirm saves, logs the final choice and loads the last map scene. Go Back
 * confirms when both picks are bought, and otherwise restores the saved costume and detail before
 * leaving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CU;
using CU.Manager;
using ELLEDEX;

// PaintshopController: Main controller of the PAINTSHOP.cs. 
/// <summary>
/// This class controls all the UI interactions in the paintshop.
/// </summary>
/// <seealso cref="UnityEngine.MonoBehaviour" />
namespace DORVEVO
{
	public class PaintshopController : MonoBehaviour
	{
        [Header("Main References")]
        public Button confirmButton;
        public Button goBackButton;
        public ParticleSystem productBoughtParticles;
        public ParticleSystem productSelectedParticles;
        public Sprite selectedSprite;
        public Sprite notSelectedSprite;

        [Header("Sounds")]
        public string dontBuySound = "Paintshop/sfx_customization_no";
        public string confirmSound = "Paintshop/sfx_customization_confirm";
        public string productBoughtSound;
        public string notEnoughMoneySound;

        [SerializeField]
        private PlayerCustomizationElement m_playerCustomizationToBuy;

        [SerializeField]
        private PaintshopUICustomizationElement m_selectedUIToBuy;

		[Header("Costumes")]
		public UIScrollLooper costumesUIScrollLooper;
		public PaintshopUICustomizationElement costumesUIPrefab;
		public PlayerCustomizationElement[] customizationCostumes;

		[Header("Details")]
		public UIScrollLooper detailsUIScrollLooper;
		public PaintshopUICustomizationElement detailsUIPrefab;
		public PlayerCustomizationElement[] customizationDetails;
		/// <summary>
		/// Selection state written by clicked UI elements; it is always compared with list entries
		/// by name, not by reference.
		/// </summary>
		public PlayerCustomizationElement currentCostume;
		public PlayerCustomizationElement currentDetail;

		[Header("Read Only")]
		[SerializeField] private List<PaintshopUICustomizationElement> m_uiElements = new List<PaintshopUICustomizationElement>();

        //Initialize elements references from DORVEVO class
        void Start()
        {
            StartCoroutine(StartCR());
        }

        /// <summary>
        /// Button listeners are added at once. Everything after that waits until both managers
        /// exist, so InitPaintshopReferences never hits its retry branch from here.
        /// </summary>
        IEnumerator StartCR()
        {
            if (confirmButton != null)
            {
                confirmButton.onClick.AddListener(OnConfirmButtonClicked);
            }

            if (goBackButton != null)
            {
                goBackButton.onClick.AddListener(OnGoBackButtonClicked);
            }

            while (ScriptableObjectAddressable<PlayerCustomizationData>.Instance == null)
            {
                yield return null;
            }

            while (Singleton<PlayerControllerUnderwater>.Instance == null)
            {
                yield return null;
            }

            // Order matters: the arrays and current picks must be assigned before the scroll lists
            // iterate them and before the name lookups below.
            InitPaintshopReferences();
            InitializeScrollElements(customizationCostumes, costumesUIScrollLooper, costumesUIPrefab);
            InitializeScrollElements(customizationDetails, detailsUIScrollLooper, detailsUIPrefab);
            // The templates are destroyed only after both lists have been instantiated from them.
            // Running InitializeScrollElements again after this point would have no prefab.
            Destroy(costumesUIPrefab.gameObject);
            Destroy(detailsUIPrefab.gameObject);

            yield return null;

            AllowChangeCostumeDependingOnSelectedElements();
            UpdateSelectedUI();

            // Yielding an IEnumerator makes Unity run InitPlayerParams as a nested coroutine and
            // resume here only when it finishes.
            yield return InitPlayerParams();

            // Scrolling starts only after the scene fade has ended.
            while (Singleton<ScenesManager>.Instance.IsFading)
            {
                yield return null;
            }

            // The loop does not break, so the last just-bought costume wins. Example: if entries 2
            // and 5 are both just bought, it scrolls to 5. With none just bought it falls back to
            // the current costume's index, and with neither it does not scroll.
            int justBoughtIndex = -1;
            int currentIndex = -1;

            for (int i = 0; i < customizationCostumes.Length; i++)
            {
                if (customizationCostumes[i].bought && customizationCostumes[i].justBought)
                {
                    justBoughtIndex = i;
                }

                if (customizationCostumes[i].name.Equals(currentCostume.name))
                {
                    currentIndex = i;
                }
            }

            if (justBoughtIndex == -1 && currentIndex > -1)
                justBoughtIndex = currentIndex;

            if (justBoughtIndex > -1)
            {
                costumesUIScrollLooper.SmoothScrollToElement(justBoughtIndex, 1f, true, 0.003f);
                // The costume scroll gets half a second before the detail search and scroll begin.
                // The detail scroll below is started without a wait.
                yield return new WaitForSeconds(0.5f);
            }

            justBoughtIndex = -1;
            currentIndex = -1;

            for (int i = 0; i < customizationDetails.Length; i++)
            {
                if (customizationDetails[i].bought && customizationDetails[i].justBought)
                {
                    justBoughtIndex = i;
                }

                if (customizationDetails[i].name.Equals(currentDetail.name))
                {
                    currentIndex = i;
                }
            }

            if (justBoughtIndex == -1 && currentIndex > -1)
                justBoughtIndex = currentIndex;

            if (justBoughtIndex > -1)
            {
                detailsUIScrollLooper.SmoothScrollToElement(justBoughtIndex, 1f, false, 0.1f);
            }
            
            // Touch movement is switched off again at the very end, after InitPlayerParams already
            // did it.
            PlayerControllerUnderwater.Movement.AllowTouchMovement = false;
        }

        private void OnDestroy()
        {
            // Publishes the sprite of a just-bought product to the data. Costumes are searched
            // first and details only if no costume matched. If nothing matches, null is stored,
            // which replaces any earlier value.
            if (ScriptableObjectAddressable<PlayerCustomizationData>.Instance != null)
            {
                Sprite unlockedProductSprite = null;
                for (int i = 0; i < customizationCostumes.Length; i++)
                {
                    if (customizationCostumes[i].justBought && customizationCostumes[i].uiImageSprite != null)
                    {
                        unlockedProductSprite = customizationCostumes[i].uiImageSprite;
                        break;
                    }
                }

                if (unlockedProductSprite == null)
                {
                    for (int i = 0; i < customizationDetails.Length; i++)
                    {
                        // The sprite is tested through Unity's implicit object-to-bool conversion,
                        // so a destroyed sprite also counts as missing.
                        if (customizationDetails[i].justBought && customizationDetails[i].uiImageSprite)
                        {
                            unlockedProductSprite = customizationDetails[i].uiImageSprite;
                            break;
                        }
                    }
                }

                ScriptableObjectAddressable<PlayerCustomizationData>.Instance.LastProductUnlockedSprite = unlockedProductSprite;
            }
        }

        IEnumerator InitPlayerParams()
        {
            // Waits until the player has a transform, then one extra frame. After that it faces
            // angle 0 and disables touch and drag movement.
            while (PlayerControllerUnderwater.Transform == null)
            {
                yield return null;
            }

            yield return null;
            PlayerControllerUnderwater.Movement.LookAtAngle(0);
            PlayerControllerUnderwater.Movement.AllowTouchMovement = false;
            PlayerControllerUnderwater.Movement.AllowDragMode = false;
            PlayerControllerUnderwater.Animation.HideEnteredActiveAnimationZone(false);
        }

		//Get original references from the scriptable object containing customization info.
		void InitPaintshopReferences()
        {
            // If a manager is missing, it logs an error and reschedules itself by name in 0.5 s.
            // The string must stay equal to the method name for Invoke to find it.
            if (ScriptableObjectAddressable<PlayerCustomizationData>.Instance == null || Singleton<PlayerControllerUnderwater>.Instance == null)
            {
                Debug.LogError("Managers not fully initialized to init paintshop!");
                Invoke("InitPaintshopReferences", 0.5f);
                return;
            }

            // Saved data is reloaded before its arrays are taken. Arrays are reference types, so
            // these fields refer to the data's own arrays.
            ScriptableObjectAddressable<PlayerCustomizationData>.Instance.LoadDataFromPlayerPrefs();
            customizationCostumes = ScriptableObjectAddressable<PlayerCustomizationData>.Instance.customizationCostumes;
            // Indexing [0] throws if the data holds an empty costume or detail array.
            ConsoleProDebug.LogToFilter("Assigned customization costumes. First costume is: " + customizationCostumes[0].name, "Debug");
            customizationDetails = ScriptableObjectAddressable<PlayerCustomizationData>.Instance.customizationDetails;
            ConsoleProDebug.LogToFilter("Assigned customization details. First detail is: " + customizationDetails[0].name, "Debug");

            // The starting selection comes from the player's customization component, not from the
            // data object.
            currentCostume = PlayerControllerUnderwater.Customization.currentCostume;
            currentDetail = PlayerControllerUnderwater.Customization.currentDetail;

            ConsoleProDebug.LogToFilter("Start Costume Paintshop: " + currentCostume.name, "Debug");
            ConsoleProDebug.LogToFilter("Start Costume Paintshop: " + currentDetail.name, "Debug");
        }

		//This method updates all the buttons UI depending on the current customization.
		public void UpdateSelectedUI()
        {
            Button buttonUI = null;
            for (int j = 0; j < m_uiElements.Count; j++)
            {
                buttonUI = m_uiElements[j].GetComponent<Button>();
                // && binds tighter than ||, so an element is selected when it is a costume named
                // like currentCostume or a detail named like currentDetail.
                if (m_uiElements[j].customization.isCostume && m_uiElements[j].customization.name.Equals(currentCostume.name) || !m_uiElements[j].customization.isCostume && m_uiElements[j].customization.name.Equals(currentDetail.name))
                {
                    m_uiElements[j].buttonImage.sprite = selectedSprite;
                    if (m_uiElements[j].customization.name.Contains("default"))
                    {
                        // Elements whose name contains "default" are dimmed while selected: every
                        // channel of the white color, alpha included, is scaled by 0.3. They
                        // return to full white when not selected.
                        m_uiElements[j].imageRenderer.color = Constants.Colors.White * 0.3f;
                    }

                    if (buttonUI)
                    {
                        // SpriteState is a struct, so it is copied, changed and assigned back.
                        // Editing buttonUI.spriteState in place would not reach the button.
                        SpriteState spriteState = buttonUI.spriteState;
                        spriteState.disabledSprite = selectedSprite;
                        spriteState.highlightedSprite = selectedSprite;
                        buttonUI.spriteState = spriteState;
                    }
                }
                else
                {
                    m_uiElements[j].buttonImage.sprite = notSelectedSprite;
                    if (m_uiElements[j].customization.name.Contains("default"))
                    {
                        m_uiElements[j].imageRenderer.color = Constants.Colors.White;
                    }

                    if (buttonUI)
                    {
                        SpriteState spriteState = buttonUI.spriteState;
                        spriteState.disabledSprite = notSelectedSprite;
                        spriteState.highlightedSprite = notSelectedSprite;
                        buttonUI.spriteState = spriteState;
                    }
                }
            }
        }

        public void AllowChangeCostumeDependingOnSelectedElements()
        {
            // The confirm button shows only when both the current costume and the current detail
            // are bought.
            confirmButton.gameObject.SetActive(currentCostume.bought && currentDetail.bought);
            // activeInHierarchy is also false when a parent is inactive. In that case the
            // particles are stopped and cleared even if both picks are bought.
            if (confirmButton.gameObject.activeInHierarchy)
            {
                productSelectedParticles.Play();
            }
            else
            {
                productSelectedParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }

        //Plays the sound of a not bought product and refreshes the confirm button.
        public void ShowCaseNotAvailableProduct(PaintshopUICustomizationElement playerUIToBuy)
        {
            SoundManager.PlaySound(playerUIToBuy.customization.soundName);
            AllowChangeCostumeDependingOnSelectedElements();
        }

		private void InitializeScrollElements(PlayerCustomizationElement[] customizationArray, UIScrollLooper uiScrollLooper,
            PaintshopUICustomizationElement uiPrefab)
        {
            ConsoleProDebug.LogToFilter(string.Format("Initializing scroll elements. Customization Array: {0} // UI Scroll Looper: {1}, // ui prefab: {2}",
                (customizationArray != null).ToString(), (uiScrollLooper != null).ToString(), (uiPrefab != null).ToString()), "Debug");
            PaintshopUICustomizationElement newCustomizationUI = null;
            for (int i = 0; i < customizationArray.Length; i++)
            {
                // Each instance is parented under the scroll rect's content. Its array index i is
                // passed on, and that same index is what SmoothScrollToElement takes.
                newCustomizationUI = Instantiate<PaintshopUICustomizationElement>(uiPrefab, uiScrollLooper.scrollRect.content);
                ConsoleProDebug.LogToFilter("UI Element Initialized: " + (newCustomizationUI != null).ToString(), "Debug");
                newCustomizationUI.customization.CopyFrom(customizationArray[i]);
                // The GameObject is renamed after the customization so list entries are
                // identifiable by product name.
                newCustomizationUI.name = newCustomizationUI.customization.name;
                newCustomizationUI.InitializeUI(this, uiScrollLooper, i);
                m_uiElements.Add(newCustomizationUI);
            }
            ConsoleProDebug.LogToFilter("UI Elements initialization finished. Initializing scroller!", "Debug");
            // The scroller is initialized only after all children exist under its content.
            uiScrollLooper.InitScroller();
        }

        //Place the paintshop scroller in the position of the currentCustomization given as argument
        private void PlaceScrollerToSelectedElement(PlayerCustomizationElement[] customizationArray, 
            UIScrollLooper uiScroller, PlayerCustomizationElement currentCustomization)
        {
            //Loop through all the UI elements. When we find our current costume set it with the correct
            //UI scroller where the element is. 
            int indexOfSelectedElement = -1;
            // Unlike the search in StartCR, this loop breaks, so the first entry with a matching
            // name is used.
            for (int i = 0; i < customizationArray.Length; i++)
            {
                if (customizationArray[i].name.Equals(currentCustomization.name))
                {
                    indexOfSelectedElement = i;
                    ConsoleProDebug.LogToFilter("Scroller Start Position: " + currentCustomization.name, "Debug");
                    break;
                }
            }
            if (indexOfSelectedElement > -1)
            {
                uiScroller.SmoothScrollToElement(indexOfSelectedElement, 0.5f, false, 0.1f);
            }
        }

        IEnumerator AddConfirmButtonListenerCR()
        {
            yield return new WaitForSeconds(.5f);

            //Make sure the data from the managers is loaded (they load it asynchronously sometimes)
            if (Singleton<ScenesManager>.Instance != null)
            {
                confirmButton.onClick.AddListener(OnConfirmButtonClicked);
            }
            else
            {
                Debug.LogError("Could not retrieve scenesmanager instance", this.gameObject);
            }
        }

        private void PlayConfirmSound()
        {
            SoundManager.PlaySound(confirmSound);
        }

        private void OnConfirmButtonClicked()
        {
            PlayConfirmSound();
            // Saving happens before scene loading, so the current pick is persisted before
            // leaving.
            ScriptableObjectAddressable<PlayerCustomizationData>.Instance.SaveDataToPlayerPrefs();

            // Names come from the data's currentCostume, not this controller's field. Removal is
            // case-sensitive. Example: "disguise_blue_costume" becomes "_blue_" after the word
            // removals and "blue" once underscores are gone.
            string costumeName = ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume.name;
            costumeName = costumeName.Replace("costume", string.Empty);
            costumeName = costumeName.Replace("disguise", string.Empty);
            costumeName = costumeName.Replace("_", string.Empty);
            GAManagerUnderwater.LogPaintshopEvent("final_choice_disguise", costumeName);

            string detailName = ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentDetail.name;
            detailName = detailName.Replace("sticker", string.Empty);
            detailName = detailName.Replace("_", string.Empty);
            GAManagerUnderwater.LogPaintshopEvent("final_choice_sticker", detailName);

            // Example: costume "blue" and detail "star" log the combination "blue_star".
            GAManagerUnderwater.LogPaintshopEvent("final_choice_combination", costumeName + "_" + detailName);

            Singleton<SceneInfoSubmarine>.Instance.LoadLastMapScene();
        }

        private void OnGoBackButtonClicked()
        {
            // With both picks bought, leaving is the same as confirming, including saving.
            // Otherwise the player is reverted to the saved costume and detail and the scene
            // changes without saving.
            if (currentCostume.bought && currentDetail.bought)
            {
                OnConfirmButtonClicked();
                return;
            }

            PlayConfirmSound();

            PlayerControllerUnderwater.Customization.ChangeCostumeToSavedOne();
            PlayerControllerUnderwater.Customization.ChangeDetailToSavedOne();

            Singleton<SceneInfoSubmarine>.Instance.LoadLastMapScene();
        }
    }
}
