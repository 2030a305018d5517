/*
 * Runs the puzzle selection screen in three stages: a category list, the puzzle list of the chosen
 * category, and a game mode chooser. OnAwake wires the buttons and waits for the puzzles data
 * singleton. Once the categories have been compared and saved, InitUI builds the category elements
 * and opens either the category list or, if a category id is remembered, that category's puzzles.
 * Every menu switch closes the other menus by scaling their children to zero. A coroutine then
 * waits on m_scaleTweenersIsZero, which the close callbacks set back to true, before popping in
 * the new menu's children and fading the backgrounds to match.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using RENVOZO;
using RENVOZO.Managers;
using UnityEngine.UI;
using ELLEDEX;

namespace RENVOZO.Managers
{
	public class PuzzleSelectionMenuController : Singleton<PuzzleSelectionMenuController>
	{
        #region FIELDS
        [Header("Params")]
        public GameDifficulty defaultDifficulty;

        [Header("Top Menu")]
        public Button loadMenuButton;
        public Button goToCategorySelectionMenu;
        public Button goToPuzzleSelectionMenu;

        [Header("Category Selector")]
        public RectTransform categorySelectorMenu;
        public SVGImporter.SVGRenderer categorySelectorBackground;
        public GameObject categorySelectorDetails;
        public PuzzlesCategorySelectorUI categorySelectorElement;
        public UIScrollLooper categorySelectorScroller;
        public PuzzleSelectionImageSelector puzzleOfTheWeekSelector;

        [Header("Puzzle Selector")]
        public RectTransform puzzleSelectorMenu;
        public GameObject puzzleSelectorDetails;
        public PuzzleSelectionImageSelector PuzzleSelectorElement;
        public UIScrollLooper puzzleSelectorScroller;

        [Header("Game Mode Selector")]
        public RectTransform gameModeSelectorMenu;
        public RectTransform gameModeSelectorsParent;
        public SVGImporter.SVGRenderer gameModeSelectorBackground;
        public GameObject gameModeSelectorDetails;
        public RawImage[] gameModeSelectorImages;

        /// <summary>
        /// These renderer caches are filled in OnAwake, including inactive children, and are only
        /// used to fade props in TweenBackgroundAndProps.
        /// </summary>
        private SVGImporter.SVGRenderer[] m_categoryDetailsSVG;
        private SVGImporter.SVGRenderer[] m_puzzleDetailsSVG;
        private SVGImporter.SVGRenderer[] m_gameModeSelectorDetailsSVG;
        private SpriteRenderer[] m_gameModeSelectorDetailsSR;

        /// <summary>
        /// This flag is shared between CloseMenu and the open coroutines. CloseMenu sets it false
        /// while a close tween runs, and the Disable* callbacks set it true. The open coroutines
        /// poll it once per frame before showing their menu.
        /// </summary>
        [SerializeField] private bool m_scaleTweenersIsZero = true;
        public CategoryPuzzlesData CurrentCategory { get; set; }
        #endregion FIELDS



        #region INITIALIZE
        protected override void OnAwake()
		{
			loadMenuButton.onClick.AddListener(LoadMainMenuScene);
			goToCategorySelectionMenu.onClick.AddListener(OpenSelectCategoryMenuWithSound);
			goToPuzzleSelectionMenu.onClick.AddListener(OpenSelectPuzzleMenuWithoutLoadingCategory);

			m_categoryDetailsSVG = categorySelectorDetails.GetComponentsInChildren<SVGImporter.SVGRenderer>(true);
			m_puzzleDetailsSVG = puzzleSelectorDetails.GetComponentsInChildren<SVGImporter.SVGRenderer>(true);
			m_gameModeSelectorDetailsSVG = gameModeSelectorDetails.GetComponentsInChildren<SVGImporter.SVGRenderer>(true);
			m_gameModeSelectorDetailsSR = gameModeSelectorDetails.GetComponentsInChildren<SpriteRenderer>(true);

			SetMainMenuButtonsActive(true);
			gameModeSelectorMenu.gameObject.SetActive(false);
			puzzleSelectorMenu.gameObject.SetActive(false);
			m_scaleTweenersIsZero = true;

			// If the data is already loaded, the UI is built now. Otherwise it is built from the
			// singleton's initialization event, and a failed load leads to a scene load instead of
			// InitUI.
			if (ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance != null) {
				OnGameInitialized();
			} else {
				ScriptableObjectAddressable<PuzzlesDataScriptableObject>.OnScriptableObjectSingletonInitialized += (instance, success) => {
					if (success) {
                        OnGameInitialized();
					} else {
						ScenesManager.Instance.FadeAndLoadSceneAddressable("Puzzles_Selection_Menu");
					}
				};
			}
		}

        private void OnGameInitialized()
        {
            ScenesManager.Instance.FadeOut();
            // The callback is assigned, not added, before the coroutine starts, so InitUI is what
            // runs when the comparison finishes.
            ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.OnCategoriesComparedWithLocal = InitUI;
            StartCoroutine(ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.CompareCategoriesSetNewAndSaveToLocalCR());
        }

        private void OnDestroy()
        {
        }
        #endregion INITIALIZE



		#region MENUS
		private void OpenSelectCategoryMenuWithSound()
		{
			SoundManager.Settings.PlayGoBackButtonSound();
			OpenSelectCategoryMenu();
		}

		public void OpenSelectCategoryMenu()
		{
			StartCoroutine(OpenSelectCategoryMenuCR());
		}

		public void OpenSelectGameModeMenu()
		{
			StartCoroutine(OpenSelectGameModeMenuCR());
		}

		public void OpenSelectPuzzleMenuLoadingCategory()
		{
			StartCoroutine(AssignAddressablePuzzlesCR());
		}

		public void OpenSelectPuzzleMenuWithoutLoadingCategory()
		{
			OpenSelectPuzzleMenuWithoutLoadingCategory(true);
		}

		/// <summary>
		/// Without a current category there are no puzzles to show, so this falls back to the
		/// category list. It first resets the gate so the category coroutine is not held up by a
		/// flag left false.
		/// </summary>
		public void OpenSelectPuzzleMenuWithoutLoadingCategory(bool playSound)
		{
			if (CurrentCategory != null)
			{
				if (playSound)
				{
                    SoundManager.Settings.PlayGoBackButtonSound();
				}
				CloseSelectGameModeMenu();
				CloseSelectCategoryMenu();
				StartCoroutine(OpenSelectPuzzleMenuWithoutLoadingCategoryCR());
			}
			else
			{
				m_scaleTweenersIsZero = true;
				OpenSelectCategoryMenu();
			}
		}

        /// <summary>
        /// Hides the category menu at once instead of tweening it out. It is used when a remembered
        /// category is reopened at startup.
        /// </summary>
        private void OpenSelectPuzzleMenuWithoutTweeningCategoryOut()
        {
            categorySelectorMenu.gameObject.SetActive(false);
            OpenSelectPuzzleMenuLoadingCategory();
        }

		public void CloseSelectCategoryMenu()
		{
			CloseMenu(categorySelectorMenu.gameObject, categorySelectorScroller.scrollRect.content, DisableCategoryMenu);
		}

		public void CloseSelectPuzzleMenu()
		{
			CloseMenu(puzzleSelectorMenu.gameObject, puzzleSelectorScroller.scrollRect.content, DisableSelectPuzzleMenu);
		}

		public void CloseSelectGameModeMenu()
		{
			CloseMenu(gameModeSelectorMenu.gameObject, gameModeSelectorsParent, DisableSelectGameModeMenu);
		}

		/// <summary>
		/// The navigation buttons are hidden even when the menu is already closed. An inactive menu
		/// returns without touching the gate, so a waiting coroutine relies on the gate already
		/// being true. Empty content calls onFinished at once.
		/// </summary>
		private void CloseMenu(GameObject menu, Transform content, TweenCallback onFinished)
		{
			goToCategorySelectionMenu.gameObject.SetActive(false);
			goToPuzzleSelectionMenu.gameObject.SetActive(false);
			SetMainMenuButtonsActive(false);

			if (!menu.activeInHierarchy)
				return;

			if (content.childCount == 0)
			{
				onFinished();
				return;
			}

			// From here until the last child's tween completes, any open coroutine waits.
			m_scaleTweenersIsZero = false;

			// The delay is not increased per child, so all children shrink together over 0.33s
			// after 0.1s and finish at the same time.
			float delay = 0.1f;
			for (int i = 0; i < content.childCount; i++)
			{
				// Only the last child carries the completion callback; an empty content calls it
				// directly above without starting a tween.
				if (i < content.childCount - 1)
                {
                    content.GetChild(i)
						   .DOScale(0, 0.33f)
						   .SetEase(Ease.InOutSine)
						   .SetDelay(delay);
				}
				else
                {
                    content.GetChild(i)
						   .DOScale(0, 0.33f)
						   .SetEase(Ease.InOutSine)
						   .SetDelay(delay)
						   .OnComplete(onFinished);
				}
			}
		}

		private void SetMainMenuButtonsActive(bool active)
		{
            if (loadMenuButton)
                loadMenuButton.gameObject.SetActive(active);
		}

		/// <summary>
		/// Closes the other two menus, waits for their shrink tweens, then shows the category list
		/// with a staggered pop-in.
		/// </summary>
		private IEnumerator OpenSelectCategoryMenuCR()
		{
			CloseSelectGameModeMenu();
			CloseSelectPuzzleMenu();
			// If both menus were already inactive, CloseMenu returned early and this loop passes
			// on the first check.
			while (!m_scaleTweenersIsZero)
			{
				yield return null;
			}
			SetMainMenuButtonsActive(true);
			categorySelectorMenu.gameObject.SetActive(true);
			ScenesManager.Instance.FadeOut();

			categorySelectorScroller.ResetStartPositionValues(false);
			Transform content = categorySelectorScroller.scrollRect.content;
			float delay = 0.01f;
			// Each child starts 0.125s after the previous one. For example, the third child starts
			// at 0.01 + 2 × 0.125 = 0.26s and grows over 0.45s with an OutBack overshoot of 1.1.
			for (int i = 0; i < content.childCount; i++)
			{
				content.GetChild(i).localScale = Constants.Vectors.Zero;
				content.GetChild(i)
					   .DOScale(1, 0.45f)
					   .SetDelay(delay)
					   .SetEase(Ease.OutBack, 1.1f);
				delay += 0.125f;
			}

			TweenBackgroundAndProps(false, false, true);
		}

		/// <summary>
		/// Reuses the puzzle elements already in the content instead of loading the category again.
		/// It only waits for the close tweens, then pops them in.
		/// </summary>
		private IEnumerator OpenSelectPuzzleMenuWithoutLoadingCategoryCR()
		{
			while (!m_scaleTweenersIsZero)
			{
				yield return null;
			}
			yield return null;
			puzzleSelectorMenu.gameObject.SetActive(true);
			goToCategorySelectionMenu.gameObject.SetActive(true);

			puzzleSelectorScroller.ResetStartPositionValues(false);
			Transform content = puzzleSelectorScroller.scrollRect.content;
			float delay = 0.01f;
			for (int i = 0; i < content.childCount; i++)
			{
				content.GetChild(i).localScale = Constants.Vectors.Zero;
				content.GetChild(i)
					   .DOScale(1, 0.45f)
					   .SetDelay(delay)
					   .SetEase(Ease.OutBack, 1.1f);
				delay += 0.125f;
			}

			TweenBackgroundAndProps(false, true, false);
		}

		/// <summary>
		/// Closes the puzzle and category menus, then pops in the game mode selectors with the same
		/// 0.125s stagger.
		/// </summary>
		private IEnumerator OpenSelectGameModeMenuCR()
		{
			CloseSelectPuzzleMenu();
			CloseSelectCategoryMenu();
			while (!m_scaleTweenersIsZero)
			{
				yield return null;
			}

			gameModeSelectorMenu.gameObject.SetActive(true);
			goToPuzzleSelectionMenu.gameObject.SetActive(true);

			float delay = 0.01f;
			for (int i = 0; i < gameModeSelectorsParent.childCount; i++)
			{
				gameModeSelectorsParent.GetChild(i).localScale = Constants.Vectors.Zero;
				gameModeSelectorsParent.GetChild(i)
					                   .DOScale(1, 0.45f)
					                   .SetDelay(delay)
					                   .SetEase(Ease.OutBack, 1.1f);
				delay += 0.125f;
			}

			TweenBackgroundAndProps(true, false, false);
		}

		/// <summary>
		/// These three close callbacks each hide their menu and release the gate that the open
		/// coroutines wait on.
		/// </summary>
		private void DisableCategoryMenu()
		{
			categorySelectorMenu.gameObject.SetActive(false);
			m_scaleTweenersIsZero = true;
		}

		private void DisableSelectPuzzleMenu()
		{
			m_scaleTweenersIsZero = true;
			puzzleSelectorMenu.gameObject.SetActive(false);
		}

		private void DisableSelectGameModeMenu()
		{
			m_scaleTweenersIsZero = true;
			gameModeSelectorMenu.gameObject.SetActive(false);
		}
		#endregion MENUS



		#region UI - BUTTONS
        /// <summary>
        /// Clears the current category first, so the rebuild opens a category only if the
        /// remembered id matches one again.
        /// </summary>
        private void OnSubscribedUpdatedUI()
        {
            CurrentCategory = null;
            InitUI();
        }

        /// <summary>
        /// Resets the difficulty to defaultDifficulty, resets the gate, hides the game mode and
        /// puzzle menus, and then builds the category elements.
        /// </summary>
        private void InitUI()
        {
			Singleton<GameManagerAppPuzzles>.Instance.CurrentDifficulty = defaultDifficulty;
			SetMainMenuButtonsActive(true);
            categorySelectorScroller.gameObject.SetActive(true);
			m_scaleTweenersIsZero = true;
			gameModeSelectorMenu.gameObject.SetActive(false);
			puzzleSelectorMenu.gameObject.SetActive(false);
			InitCategorySelectorsAndOpenFirstMenu();
        }

		private void LoadMainMenuScene()
		{
            SoundManager.Settings.PlayGoBackButtonSound();
			// With an empty id, the next visit to this screen opens on the category list, because
			// InitCategorySelectorsAndOpenFirstMenu only goes straight to puzzles for a non-empty
			// id.
			GameManagerAppPuzzles.Instance.CurrentCategoryID = string.Empty;
			if (Constants.Apps.IsCarCityWorld)
				ScenesManager.Instance.FadeAndLoadScene("JALRITO_Game_Selection", false, true, true, true);
			else
				ScenesManager.Instance.FadeAndLoadScene("Puzzles_Main_Menu", false, true, true, true);
		}

		public void UnloadAddressableTextures()
		{
			if (CurrentCategory != null)
			{
				// Each puzzle texture is released through AddressablesManager and its reference is
				// cleared. A category set to null skips this.
				for (int i = CurrentCategory.puzzles.Length - 1; i >= 0; i--)
				{
					AddressablesManager.ReleaseAsset<Texture2D>(CurrentCategory.puzzles[i].texture);
					CurrentCategory.puzzles[i].texture = null;
				}
			}
		}
		#endregion UI - BUTTONS



		#region PUZZLE INSTANTIATION
		/// <summary>
		/// Initialize puzzles' category UI and Open main menu
		/// </summary>
		private void InitCategorySelectorsAndOpenFirstMenu()
		{
			Transform content = categorySelectorScroller.scrollRect.content;
			PuzzleElementData potwPuzzleData = ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.GetPuzzleOfTheWeek();
			// Without a puzzle of the week, its selector is destroyed. Otherwise that puzzle is
			// marked free, initialized in a coroutine, and its object is named after the puzzle
			// id.
			if (potwPuzzleData == null)
            {
				Destroy(puzzleOfTheWeekSelector.gameObject);
			}
			else
            {
				potwPuzzleData.isFree = true;
				StartCoroutine(puzzleOfTheWeekSelector.Initialize(potwPuzzleData));
				puzzleOfTheWeekSelector.name = puzzleOfTheWeekSelector.puzzleData.id;
            }

			PuzzlesCategorySelectorUI element = null;
			ConsoleProDebug.LogToFilter(string.Format("started initizializing categories UI. Categories Count = {0}", GameManagerAppPuzzles.PuzzlesData.categories.Length), "Debug");
			// One element is created per category and appended at the end of the content, so the
			// list follows the data order.
			for (int i = 0; i < GameManagerAppPuzzles.PuzzlesData.categories.Length; i++)
			{
				element = Instantiate(categorySelectorElement);
				element.transform.SetParent(content);
				element.transform.localScale = Constants.Vectors.One;
				element.transform.localPosition = Constants.Vectors.Zero;
				CategoryPuzzlesData cat = GameManagerAppPuzzles.PuzzlesData.categories[i];
				element.transform.SetAsLastSibling();
				ConsoleProDebug.LogToFilter(string.Format("Initializing category: {0} (index {1}) - store id: {2}", cat.id, i, cat.productIdKey), "Debug");
				element.Initialize(cat);
			}
			// The template is detached from its parent and parked far off-screen rather than
			// destroyed.
			categorySelectorElement.transform.SetParent(null);
			categorySelectorElement.transform.position = new Vector3(-1000, -99999);
			categorySelectorScroller.gameObject.SetActive(true);

            // With no remembered category, the scroller opens the category list once it is ready.
            if (string.IsNullOrEmpty(Singleton<GameManagerAppPuzzles>.Instance.CurrentCategoryID))
            {
                categorySelectorScroller.InitScroller(OpenSelectCategoryMenu);
                return;
            }

            if (!string.IsNullOrEmpty(Singleton<GameManagerAppPuzzles>.Instance.CurrentCategoryID))
            {
				// Linear search by id, and the first match wins. If nothing matches,
				// CurrentCategory keeps its previous value and the category list opens.
				for (int i = 0; i < GameManagerAppPuzzles.PuzzlesData.categories.Length; i++)
				{
                    if (GameManagerAppPuzzles.PuzzlesData.categories[i].id.Equals(Singleton<GameManagerAppPuzzles>.Instance.CurrentCategoryID))
                    {
						CurrentCategory = GameManagerAppPuzzles.PuzzlesData.categories[i];
						break;
					}
				}
			}

			categorySelectorMenu.gameObject.SetActive(true);
			if (CurrentCategory != null)
			{
				// A remembered category skips the category pop-in and goes straight to loading its
				// puzzles.
				categorySelectorScroller.InitScroller(OpenSelectPuzzleMenuWithoutTweeningCategoryOut);
			}
			else
			{
				categorySelectorScroller.InitScroller(OpenSelectCategoryMenu);
			}
		}
		#endregion PUZZLE INSTANTIATION


		/// <summary>
		/// Rebuilds the puzzle list for CurrentCategory. It clears the old elements, closes the
		/// other menus, and creates one element per puzzle, waiting for each Initialize in turn so
		/// they load in order. Then it waits for the close tweens and shows the menu, and the
		/// scroller triggers the pop-in.
		/// </summary>
		private IEnumerator AssignAddressablePuzzlesCR()
		{
			Transform content = null;

			// The template is moved out of any parent and off-screen, so clearing the content
			// below does not destroy it.
			PuzzleSelectorElement.transform.SetParent(null);
            PuzzleSelectorElement.transform.position = new Vector3(-1000, -99999);

			content = puzzleSelectorScroller.scrollRect.content;
			for (int i = content.childCount - 1; i >= 0; i--)
			{
				Destroy(content.GetChild(i).gameObject);
			}

			CloseSelectGameModeMenu();
			CloseSelectCategoryMenu();

			PuzzleSelectionImageSelector element = null;
			if (CurrentCategory != null)
			{
                for (int i = 0; i < CurrentCategory.puzzles.Length; i++)
                {
					element = Instantiate(PuzzleSelectorElement);
					// Zero scale and a far position before parenting keep the new element
					// invisible until the scroller places it and TweenPuzzlesElementsScaleToOne
					// grows it.
					element.transform.localScale = Constants.Vectors.Zero;
					element.transform.localPosition = Constants.Vectors.Far * 99999;
					element.transform.SetParent(content);
					yield return element.Initialize(CurrentCategory.puzzles[i]);
					element.name = element.puzzleData.id;
				}
			}

			while (!m_scaleTweenersIsZero)
			{
				yield return null;
			}

			ScenesManager.Instance.FadeOut();
			puzzleSelectorMenu.gameObject.SetActive(true);
			goToCategorySelectionMenu.gameObject.SetActive(true);
			// The scroller calls TweenPuzzlesElementsScaleToOne once it is ready, so the pop-in
			// starts only after layout.
			puzzleSelectorScroller.InitScroller(TweenPuzzlesElementsScaleToOne);
		}

		/// <summary>
		/// Scroller callback: gives every puzzle element the staggered pop-in and switches the
		/// backgrounds to the puzzle state.
		/// </summary>
		private void TweenPuzzlesElementsScaleToOne()
		{
			Transform content = puzzleSelectorScroller.scrollRect.content;
			float delay = 0.01f;
			for (int i = 0; i < content.childCount; i++)
			{
				content.GetChild(i).transform.localScale = Constants.Vectors.Zero;
				content.GetChild(i)
					   .DOScale(1, 0.45f)
					   .SetDelay(delay)
					   .SetEase(Ease.OutBack, 1.1f);
				delay += 0.125f;
			}

			TweenBackgroundAndProps(false, true, false);
		}


		/// <summary>
		/// Each prop group fades to alpha 1 or 0 over 0.5s. The category background is shown for
		/// both puzzles and categories, while each set of details shows only for its own stage. For
		/// example, (false, true, false) fades out the game mode props and category details and
		/// fades in the category background and puzzle details.
		/// </summary>
		private void TweenBackgroundAndProps(bool inGameMode, bool inPuzzles, bool inCategory)
		{
			float targetAlpha = inGameMode ? 1 : 0;

			for (int i = 0; i < m_gameModeSelectorDetailsSR.Length; i++)
			{
				m_gameModeSelectorDetailsSR[i].DOFade(targetAlpha, 0.5f)
											  .SetEase(Ease.InOutSine);
			}

			for (int i = 0; i < m_gameModeSelectorDetailsSVG.Length; i++)
			{
				m_gameModeSelectorDetailsSVG[i].DOFade(targetAlpha, 0.5f)
											   .SetEase(Ease.InOutSine);
			}
			gameModeSelectorBackground.DOFade(targetAlpha, 0.5f)
									  .SetEase(Ease.InOutSine);

			targetAlpha = (inPuzzles || inCategory) ? 1 : 0;
			categorySelectorBackground.DOFade(targetAlpha, 0.5f)
									  .SetEase(Ease.InOutSine);

			targetAlpha = inPuzzles ? 1 : 0;
			for (int i = 0; i < m_puzzleDetailsSVG.Length; i++)
			{
				m_puzzleDetailsSVG[i].DOFade(targetAlpha, 0.5f)
									 .SetEase(Ease.InOutSine);
			}

			targetAlpha = inCategory ? 1 : 0;
			for (int i = 0; i < m_categoryDetailsSVG.Length; i++)
			{
				m_categoryDetailsSVG[i].DOFade(targetAlpha, 0.5f)
									   .SetEase(Ease.InOutSine);
			}
		}
    }
}
