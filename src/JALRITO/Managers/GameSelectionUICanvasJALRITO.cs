/*
 * Builds the game-selection screen in play mode. Start takes the app order, preferring the server
 * list in GameManagerJALRITO, and a coroutine loads one Addressables GameObject per non-empty
 * address. Initialize then instantiates those objects and collects their
 * GameSelectionScrollViewCell components as hidden "prefab cells". It also gives their data to a
 * scroll view and a bottom menu that it instantiates. Play clicks go to the prefab cell at
 * GameSelectionScrollView.CellIndex, which works because each cell's Index is set to its position.
 * Subscription events recolor every cell, and OnDestroy releases the loaded assets.
 */
using DG.Tweening;
using ELLEDEX;
using static ELLEDEX.Constants;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace JALRITO.Managers
{
    /// <summary>
    /// The component also runs in the editor, which is why each Unity callback returns early when
    /// the application is not playing.
    /// </summary>
    [ExecuteInEditMode]
    public class GameSelectionUICanvasJALRITO : Singleton<GameSelectionUICanvasJALRITO>
    {
		[Header("Params & Refs")]
		public bool checkPlanetsOrderOnline = true;
		public AssetLabelReference uiInterfaceLabel;
        [SerializeField] private Transform prefabsInterfaceParent;
		[SerializeField] private GameSelectionScrollView scrollViewPrefab;
        [SerializeField] private GameSelectionBottomMenu bottomMenuPrefab;

		[SerializeField] private Button playButton;
		[SerializeField] private Button leftArrow;
		[SerializeField] private Button rightArrow;

		/// <summary>
		/// Addressables keys, loaded in this order; replaced in Start by the server order when that
		/// list is non-empty.
		/// </summary>
		public string[] tempOrderedApps = new string[0];
		[Header("Read Only")]
		[SerializeField] private List<GameSelectionCellDto> cellData = new List<GameSelectionCellDto>();
		public ScrollPositionController ScrollController { get; private set; }
        public GameSelectionScrollView ScrollView { get; private set; }
        public GameSelectionBottomMenu BottomMenu { get; private set; }
        /// <summary>
        /// Loaded app prefabs, kept so that each one can be released in OnDestroy.
        /// </summary>
        [SerializeField] private List<GameObject> m_appLocations = new List<GameObject>();
		/// <summary>
		/// prefabCells are the hidden cells inside the instantiated app objects; scrollerCells are
		/// the visible cells created by the scroll view.
		/// </summary>
		[SerializeField] private GameSelectionScrollViewCell[] prefabCells;
        [SerializeField] private GameSelectionScrollViewCell[] scrollerCells;
        private int m_indexWhenStartedDragging;
        private WaitForSeconds m_onEndDragTimeAfterCheck;
        private float m_timer;
        /// <summary>
        /// Shared by the cached WaitForSeconds used after a drag and by the timer that Update
        /// advances.
        /// </summary>
        private float m_timeOnEndDrag = 0.31f;
        private bool m_init;
        private bool m_dragging;
        private const string kPlanetsLocalPath = "/Data/JALRITO/";
        private const string kPlanetsFileName = "planets.txt";
        protected override void OnAwake()
        {
            if (!Application.isPlaying)
                return;

            m_init = false;
            
            // Built once and reused by every OnEndDragAfterTime run, instead of allocating a new
            // wait per drag.
            m_onEndDragTimeAfterCheck = new WaitForSeconds(m_timeOnEndDrag);

            // Subscription events are hooked here and unhooked in OnDestroy, so a destroyed canvas
            // receives no more callbacks.
            IAPCarCityWorld.OnSubscribed += SetOnSubscribed;
            IAPCarCityWorld.OnSubscriptionsNotFoundCallback += SetNOTSubscribed;
        }
        private void Start()
        {
            if (!Application.isPlaying)
                return;

            if (Singleton<GameSelectionUICanvasJALRITO>.Instance == null || Singleton<GameSelectionUICanvasJALRITO>.Instance != this)
                Singleton<GameSelectionUICanvasJALRITO>.Init(null);

            // Clears any game manager left from a played game and returns the local app setting to
            // the CarCityWorld value.
            GameManagerJALRITO.SetLocalAppGameManager(null);
            GameManagerJALRITO.SetLocalApp(ELLEDEX.Constants.Apps.CurrentAppName.CarCityWorld);

			ELLEDEX.UnityAnalyticsManager.tracker.Event_AppStart(ELLEDEX.Constants.Apps.GetAppCodeAsString(ELLEDEX.Constants.Apps.CurrentAppName.CarCityWorld));

            // Emptied before Initialize appends the new cells, so entries are not doubled.
            if (cellData != null)
            {
                cellData.Clear();
            }
            else
            {
                cellData = new List<GameSelectionCellDto>();
            }

            if (playButton)
            {
                playButton.onClick.AddListener(OnPlayButtonClicked);
            }

			if (GameManagerJALRITO.Instance &&
				GameManagerJALRITO.Instance.planetsInOrderFromServer != null &&
				GameManagerJALRITO.Instance.planetsInOrderFromServer.Length > 0) {
				tempOrderedApps = GameManagerJALRITO.Instance.planetsInOrderFromServer;
			}

			LoadAddressableUIGames();

            Singleton<MessageNotificationsManager>.Instance.ShowNextNotificationIfFoundAfterTime(2.5f);

            SoundManager.StopAmbiance();
            SoundManager.Settings.PlayGameSelectionMusic();
        }

        public void Initialize()
        {
            //setups the bottom menu
            BottomMenu = Instantiate(bottomMenuPrefab, transform);
            // Both instantiated objects are moved to first sibling; the scroll view goes second,
            // so it ends first and the bottom menu second, beneath the canvas's other children.
            if (BottomMenu)
            {
                BottomMenu.transform.SetAsFirstSibling();
                BottomMenu.playButton.onClick.AddListener(InvokeCurrentCellOnPlayClicked);
            }

            //setups the scroller
            ScrollView = Instantiate(scrollViewPrefab, transform);
            if (ScrollView)
            {
                ScrollView.transform.SetAsFirstSibling();

                ScrollView.leftArrow = leftArrow;
                ScrollView.rightArrow = rightArrow;

                ScrollController = ScrollView.GetComponent<ScrollPositionController>();
                if (ScrollController)
                {
                    ScrollController.OnBeginDrag.AddListener(OnBeginDrag);
                    ScrollController.OnEndDrag.AddListener(OnEndDrag);
                }

                ScrollView.Init();
            }

            int appsCount = m_appLocations.Count;
            for (int i = 0; i < appsCount; i++)
            {
                GameObject appLocation = m_appLocations[i];
                ConsoleProDebug.LogToFilter("instantiating: " + appLocation.name, "Player");
                Instantiate(appLocation, prefabsInterfaceParent);
            }
            ConsoleProDebug.LogToFilter("All prefabs instantiated, started setting values!", "Player");

            // The true argument includes inactive objects, and the cells come back in hierarchy
            // order under prefabsInterfaceParent.
            prefabCells = prefabsInterfaceParent.GetComponentsInChildren<GameSelectionScrollViewCell>(true);

            for (int i = 0; i < prefabCells.Length; i++)
            {
                // Setting Index to the array position keeps cellData[i].Index == i, which
                // GetPlanetDataAtIndex and the CellIndex lookups depend on.
                prefabCells[i].data.Index = i;

                cellData.Add(prefabCells[i].data);

                // The prefab cells only hold data and update logic; the scroll view shows copies
                // of the data.
                prefabCells[i].gameObject.SetActive(false);
            }

            ScrollView.UpdateData(cellData);
            if (BottomMenu)
            {
                BottomMenu.AddIconButtonsFromCellInfo(cellData, ScrollView);
            }

            // Init runs a second time once the data is present and the update flag is set.
            ScrollView.update = true;
            ScrollView.Init();

            scrollerCells = ScrollView.GetCellsParent().GetComponentsInChildren<GameSelectionScrollViewCell>(true);
            for (int i = 0; i < scrollerCells.Length; i++)
            {
                scrollerCells[i].playButtonImage.gameObject.SetActive(true);
            }

            // Starts on the third element, or on the last one if there are fewer. For example, 5
            // cells give index 2, 2 cells give 1, and 1 cell gives 0.
            StartCoroutine(GoToElementAfterTime(Mathf.Min(2, prefabCells.Length -1), .01f));

            m_init = true;
        }

        private void Update()
        {
            if (!Application.isPlaying)
                return;

            if (!m_init)
                return;

            // Only active prefab cells get their per-frame UpdateBehaviour call.
            int cellCount = prefabCells.Length;
            for(int i = 0; i < cellCount; i++)
            {
                if(prefabCells[i].gameObject.activeInHierarchy)
                {
                    prefabCells[i].UpdateBehaviour();
                }
            }

            // OnBeginDrag resets the timer, which then climbs by frame time until it reaches 0.31
            // s.
            if (m_timer < m_timeOnEndDrag)
            {
                m_timer += Time.deltaTime;
                return;
            }
        }

        private void OnDestroy()
        {
            if (m_appLocations != null)
            {
                int totalLocations = m_appLocations.Count;
                for (int i = 0; i < totalLocations; i++)
                {
                    // Each loaded prefab is released through AddressablesManager and its slot
                    // cleared before the list itself is dropped.
                    AddressablesManager.ReleaseAsset<GameObject>(m_appLocations[i]);
                    m_appLocations[i] = null;
                }
                m_appLocations = null;
            }

            IAPCarCityWorld.OnSubscribed -= SetOnSubscribed;
            IAPCarCityWorld.OnSubscriptionsNotFoundCallback -= SetNOTSubscribed;

            // The quit event is sent only by the registered singleton instance, so a duplicate
            // being destroyed does not report it.
            if(Singleton<GameSelectionUICanvasJALRITO>.Instance != null && 
                Singleton<GameSelectionUICanvasJALRITO>.Instance == this)
            {
                if(UnityAnalyticsManager.tracker != null)
                    UnityAnalyticsManager.tracker.Event_AppQuit(ELLEDEX.Constants.Apps.GetAppCodeAsString(ELLEDEX.Constants.Apps.CurrentAppName.CarCityWorld), "none");
            }
        }

		private void OnApplicationPause(bool pause)
		{
			if(pause && 
                Singleton<GameSelectionUICanvasJALRITO>.Instance != null && 
                !Application.isEditor && 
                Singleton<GameSelectionUICanvasJALRITO>.Instance == this)
            {
            }
		}

        private void OnApplicationQuit()
        {
            if (!Application.isEditor && 
                Singleton<GameSelectionUICanvasJALRITO>.Instance != null && 
                Singleton<GameSelectionUICanvasJALRITO>.Instance == this)
            {
            }
        }

        /// <summary>
        /// Searches by AppBundleName, scrolls to the first match and stops; an unknown name does
        /// nothing.
        /// </summary>
        public void GoToPlanetCell (string appBundleName) {
			int count = cellData.Count;
			int idx = -1;
			for (int i = 0; i < count; i++) {
				if (cellData[i].AppBundleName == appBundleName) {
					idx = cellData[i].Index;
					ScrollView.GoToPlanetCell (idx);
					break;
				}
			}
		}

		///Events
		void OnPlayButtonClicked () {
			// Indexes prefabCells with the scroll view's static CellIndex, relying on the prefab
			// and scroller orders matching.
			Debug.Log ($"Clicked Game: {prefabCells[GameSelectionScrollView.CellIndex].data.AppName}");
			prefabCells[GameSelectionScrollView.CellIndex].OnPlayButtonClicked ();
		}

		/// <summary>
		/// Subscription granted and subscription not found take the same path: recolor every cell,
		/// then a simulated right-arrow click after 0.1 s.
		/// </summary>
		public void SetOnSubscribed () {
			SetGamesUIColorsDependingOnUserSubscribedOrNot ();
			StartCoroutine (InvokeArrowClickAfterTime (true, 0.1f));
		}

		void SetNOTSubscribed () {
			SetGamesUIColorsDependingOnUserSubscribedOrNot ();
			StartCoroutine (InvokeArrowClickAfterTime (true, 0.1f));
		}

		IEnumerator InvokeArrowClickAfterTime (bool forward, float time) {
			yield return new WaitForSeconds (time);

			if (ScrollView) {
				// With forward false, or with no right arrow assigned, the left arrow is clicked
				// instead.
				if (forward && ScrollView.rightArrow)
					ScrollView.rightArrow.onClick.Invoke ();
				else if (ScrollView.leftArrow)
					ScrollView.leftArrow.onClick.Invoke ();
			}
		}

		/// <summary>
		/// Waits, scrolls to the given index, waits another 0.2 s and then always calls FadeOut.
		/// </summary>
		IEnumerator GoToElementAfterTime (int index, float time, bool fadeoutAfterwards = true) {
			yield return new WaitForSeconds (time);

			if (ScrollView) {
				ScrollView.GoToPlanetCell (index);
			}

			yield return new WaitForSeconds (0.2f);

			Singleton<ScenesManager>.Instance.FadeOut();
		}

		public void SetGamesUIColorsDependingOnUserSubscribedOrNot () {
			for (int i = 0; i < prefabCells.Length; i++) {
				prefabCells[i].ReloadUIColors ();
			}

			// Before Initialize has built scrollerCells, the scene is searched for every cell
			// instead.
			if(scrollerCells != null)
            {
				for (int i = 0; i < scrollerCells.Length; i++) {
					scrollerCells[i].ReloadUIColors ();
				}
			}
			else
            {
				GameSelectionScrollViewCell [] sceneCells = FindObjectsOfType<GameSelectionScrollViewCell>();
				if (sceneCells != null) {
					for (int i = 0; i < sceneCells.Length; i++) {
						sceneCells[i].ReloadUIColors ();
					}
				}
			}
		}

		void LoadAddressableUIGames()
        {
            Debug.Log("started loading assets with label: " + uiInterfaceLabel.labelString);
            StartCoroutine(LoadPlanetsCR());
		}

        /// <summary>
        /// Empty keys are skipped. Initialize runs after the loop whether or not each load
        /// succeeded, so failed apps simply have no cell.
        /// </summary>
        IEnumerator LoadPlanetsCR () {

			int count = tempOrderedApps.Length;
			for (int i = 0; i < count; i++) {
				if (!string.IsNullOrEmpty(tempOrderedApps[i]))
					yield return AddressablesManager.LoadAsset<GameObject>(tempOrderedApps[i], OnUIInterfaceInitialized, false);
			}

			Initialize ();
        }

        void OnUIInterfaceInitialized(IAsyncOperation<GameObject> op)
        {
            // Only successful loads are recorded; a failed key is logged and left out of the
            // screen.
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                Debug.Log($"loaded app: {op.Result.gameObject.name}");
                m_appLocations.Add(op.Result);
            }
            else
            {
                Debug.LogError("Failed to retrieve data from addressables");
            }
        }

        /// <summary>
        /// Takes a whole labelled result list at once, replacing m_appLocations and running
        /// Initialize directly.
        /// </summary>
        void OnUIInterfacesInitialized(IAsyncOperation<IList<GameObject>> op)
        {
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                m_appLocations = new List<GameObject>(op.Result);
                Initialize();
            }
            else
            {
                Debug.LogError("Failed to retrieve data from addressables");
            }
        }

        /// <summary>
        /// Advances the scroller by one element per step, waiting waitTime between steps.
        /// </summary>
        IEnumerator MovePlanets (int times, float waitTime) {
			WaitForSeconds wf = new WaitForSeconds (waitTime);
			for (int i = 0; i < times; ++i) {
				ScrollView.GoToNextElement ();
				yield return wf;
			}
        }

        void OnBeginDrag()
        {
            if (!m_init)
                return;

            // The index at the start of a drag is kept for comparison once the drag settles.
            m_indexWhenStartedDragging = GameSelectionScrollView.CellIndex;
            m_dragging = true;
            m_timer = 0;
        }
        
        void OnEndDrag () {
            if (!m_init)
                return;

            m_dragging = false;

            StopCoroutine(OnEndDragAfterTime());
            StartCoroutine(OnEndDragAfterTime());
        }

        IEnumerator OnEndDragAfterTime()
        {
            yield return m_onEndDragTimeAfterCheck;
            
            if (m_indexWhenStartedDragging != GameSelectionScrollView.CellIndex)
            {
                yield break;
            }
        }

		///Data setters and actions
		public void AssignDataList(List<GameSelectionCellDto> cellData)
        {
            // Stores the caller's list itself, so the Clear and Add calls in Start and Initialize
            // change that same list.
            this.cellData = cellData;
        }
		
        public void InvokeCurrentCellOnPlayClicked()
        {
            try
            {
                // Unlike OnPlayButtonClicked, a throw here, such as an out-of-range CellIndex, is
                // logged instead of propagating.
                prefabCells[GameSelectionScrollView.CellIndex].OnPlayButtonClicked();
            }
            catch(System.Exception e)
            {
                Debug.LogError("Error while calling OnPlayButtonClicked. Exception: " + e.Message);
            }
        }

        public GameSelectionScrollViewCell [] GetPrefabCells () {
			return prefabCells;
        }

		public List<GameSelectionCellDto> GetPlanetsData () {
			return cellData;
        }

		public int GetPlanetsDataCount () {
			// A null list counts as zero entries.
			if (cellData != null) {
				return cellData.Count;
			}
			return 0;
        }

		public GameSelectionCellDto GetPlanetDataAtIndex (int index) {
			// Out-of-range indexes return null instead of throwing; because Index equals position,
			// the list index is also the cell's Index.
			if (index < 0 || index >= cellData.Count)
				return null;
			return cellData[index];
        }
	}
}
