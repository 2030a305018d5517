/*
 * Loads a chosen game from the selection screen. A successful load runs in four steps. First,
 * access is checked and the loading canvas opens. Next, the Addressables dependencies are
 * preloaded, optionally for an extra asset before the scene's own. Then a "<AppName>_GameManager"
 * prefab is loaded and its IGameManagerApp component is initialized. Last, ScenesManager fades
 * into the scene. Update turns the dependency operation's progress into the slider value while
 * m_loading is set. CancelLoadingAndCloseCanvas is the single exit for every failure: it releases
 * operations, restores the canvases and bumps m_loadId so that late callbacks are ignored. A
 * separate helper searches the Unity cache folders for a bundle name.
 */
using DG.Tweening;
using ELLEDEX;
using static ELLEDEX.Constants;
using ELLEDEX.Functions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Networking;
using JALRITO.Managers;
using ELLEDEX.Interfaces;

namespace JALRITO
{
    public class GameLoaderJALRITO : Singleton<GameLoaderJALRITO>
    {
        /// <summary>
        /// These two canvases lose raycasts and interactivity while loading and get them back in
        /// CancelLoadingAndCloseCanvas.
        /// </summary>
        public CanvasGroup gameSelectionCanvas;
        public CanvasGroup topCanvas;
        public CanvasGroup canvasOnLoading;

        public GameObject minigameParent;

        public Slider slider;
        public Text loadingText;
        public Button cancelButton;

        /// <summary>
        /// Filled from Caching.GetAllCachePaths and searched folder by folder in
        /// FoundCachedDataForApp.
        /// </summary>
        public List<string> cachePaths;

        public List<string> appNames;
        
        [Header("Read Only")]
        [SerializeField] private float m_time;
        [SerializeField] private string m_loadingScene;
        [SerializeField] private bool m_loading;
        private IAsyncOperation m_sceneDependenciesOp;
        private IAsyncOperation m_extraOp;
        /// <summary>
        /// Generation counter for loads; each cancel increments it so a callback captured under an
        /// older value can tell it is stale.
        /// </summary>
        private int m_loadId;
        
        /// <summary>
        /// State for the animated dots on loadingText, advanced only by UpdateLoadingPoints.
        /// </summary>
        private int m_numberOfLoadingPoints;
        private float m_changeLoadingPointsTime;
        private IEnumerator m_openingCR;
        public bool fadeOutWhenLoaded = true;
        /// <summary>
        /// Scratch list written by DirSearch and cleared again before FoundCachedDataForApp returns
        /// true.
        /// </summary>
        private List<string> foldersFound = new List<string>();

        private string m_extraAssetToPreload = string.Empty;
        private List<string> streamingAssetBundles = new List<string>();
        /// <summary>
        /// Scales PercentComplete into m_time; at 1.0 the bar tracks the operation directly.
        /// </summary>
        private float m_loaderValueMultiplier = 1.0f;

        [Header("Editor Tools")]
        public bool testModeOnlyPlayGame;

        void Start()
        {
            // Outside the editor the test mode is always forced off, so shipped builds take the
            // real preload path.
            if (!Application.isEditor)
                testModeOnlyPlayGame = false;

            ReloadCachePaths();

            if (canvasOnLoading)
            {
                canvasOnLoading.gameObject.SetActive(false);
                canvasOnLoading.alpha = 0;
            }

            if (minigameParent)
            {
                minigameParent.SetActive(false);
            }

            if (cancelButton)
            {
                cancelButton.onClick.AddListener(CancelLoadingAndCloseCanvas);
            }
        }

        private void OnEnable()
        {
            if (cancelButton)
            {
                // Each time the object is enabled, the cancel button starts at zero scale and
                // grows to full size only after a 15 second delay.
                cancelButton.transform.localScale = ELLEDEX.Constants.Vectors.Zero;

                cancelButton.transform.DOScale(1, 0.5f)
                    .SetEase(Ease.InOutSine)
                    .SetDelay(15);
            }
        }

        void Update()
        { 
            if (m_loading)
            {
                UpdateLoadingPoints();

                if (testModeOnlyPlayGame)
                {
					// In test mode nothing is preloaded and the bar advances by 0.04 per second,
					// so it takes about 25 seconds to pass 0.995.
					m_time += (Time.deltaTime * 0.04f);
                }
                else
                {
                    if (m_sceneDependenciesOp != null)
                    {
						// m_sceneDependenciesOp stays null while an extra asset is still
						// preloading, so m_time holds its last value until the scene's own
						// operation exists.
						m_time = m_sceneDependenciesOp.PercentComplete * m_loaderValueMultiplier;
                    }
                }
                
                if (slider)
                {
                    slider.value = m_time ;
                }

                // The threshold is 0.995 rather than 1, so a progress value that never quite
                // reaches 1 still ends the bar; this only stops the bar, while the scene is opened
                // by the callback chain.
                if (m_time >= 0.995f)
                {
                    if (slider)
                    {
                        slider.value = 1;
                    }

                    m_loading = false;
                }
            }
        }

        /// <summary>
        /// Returns true only when a load was started; a locked game either does nothing or opens
        /// the full-version screen and returns false.
        /// </summary>
        public bool PreloadGameAndOpenSceneIfAvailable(GameSelectionCellDto data, bool isDownloaded, bool openGetFullVersionIfNotAvailable)
        {
            if (IAPCarCityWorld.IsSubscribed || data.IsFreeGame)
            {
                GameManagerJALRITO.Instance.selectedCellData = data;
                return LoadGameAndOpen(isDownloaded);
            }
            else
            {
                if (openGetFullVersionIfNotAvailable)
                {
                    UIManager.GetFullVersionTools.Open(false, UIManager.CanvasTween.fromBottom);
                }

                return false;
            }
        }

        bool LoadGameAndOpen(bool isDownloaded)
        {
            // Reads the selection that PreloadGameAndOpenSceneIfAvailable stored just before; null
            // means nothing to load and yields false.
            GameSelectionCellDto selectedData = GameManagerJALRITO.Instance.selectedCellData;

            if (selectedData != null)
            {
                ConsoleProDebug.LogToFilter("started loading addressable scene " + selectedData.SceneToLoadAddress, "Player");
                GameLoaderJALRITO.Instance.DownloadAndLoadScene(selectedData.SceneToLoadAddress, selectedData.AutoFadeOutSceneOnceLoaded, selectedData.ExtraAssetFromOtherAddressable, isDownloaded);
                return true;
            }
            return false;
        }

        public void ReloadCachePaths()
        {
            cachePaths = new List<string>();
            Caching.GetAllCachePaths(cachePaths);
        }

        public void AddAppBundleName(string appBundleName)
        {
            if (appNames == null)
            {
                appNames = new List<string>();
            }
            appNames.Add(appBundleName);
        }

        /// <summary>
        /// Searches each cache path in turn and stops at the first one that holds a matching
        /// subfolder. For example, with three paths and a match only in the second, DirSearch runs
        /// twice and the method returns true.
        /// </summary>
        public bool FoundCachedDataForApp(string appBundleName)
        {
            // An empty or missing path list is refreshed first, so the first call works even if
            // Start has not run yet.
            if (cachePaths == null || cachePaths.Count <= 0)
            {
                ReloadCachePaths();
            }

            int count = cachePaths.Count;
            for (int i = 0; i < count; ++i)
            {
                DirSearch(cachePaths[i], appBundleName);
                
                if (foldersFound != null && foldersFound.Count > 0)
                {
                    foldersFound.Clear();
                    return true;
                }
            }
            return false;
        }

        #region Addressables
        public float GetTime()
        {
            return m_time;
        }

        public void OpenWaitingCanvas()
        {
            m_openingCR = OpenWaitingCanvasCR();
            StartCoroutine(m_openingCR);
        }

        public void DownloadAndLoadScene(string loadingScene, bool fadeOutWhenLoaded, string extraAssetToPreload, bool isDownloaded)
        {
            // Rejects a second request while a dependency preload is in progress rather than
            // stacking loads.
            if (m_loading)
            {
                Debug.LogError("loading a scene already!");
                return;
            }
            
            m_extraAssetToPreload = extraAssetToPreload;
            m_loadingScene = loadingScene;
            this.fadeOutWhenLoaded = fadeOutWhenLoaded;
            OpenWaitingCanvas();

            // Games not yet downloaded need a connection, so an online check runs first: on
            // success it calls the preload and on failure it cancels and closes the canvas.
            if(!isDownloaded)
                StartCoroutine(WWWUtility.GetIfIsOnline(true, PreloadDependenciesAndOpenScene, CancelLoadingAndCloseCanvas));
            else
                PreloadDependenciesAndOpenScene();
        }

        void PreloadDependenciesAndOpenScene()
        {
            m_loading = true;

            ConsoleProDebug.LogToFilter("preloading dependencies", "Player");

            if (!testModeOnlyPlayGame)
            {
                try
                {
					if(!string.IsNullOrEmpty(m_extraAssetToPreload))
                    {
						// The extra asset's dependencies load first, and the scene's dependencies
						// start only in its callback. Until then m_sceneDependenciesOp stays null and
						// the bar does not move.
						int loadId = m_loadId;
						// loadId was captured before the request; if a cancel bumped m_loadId in
						// the meantime, the callback returns without starting the scene's preload.
						m_extraOp = AddressablesManager.PreloadDependencies(m_extraAssetToPreload, (IAsyncOperation operation) =>
                        {
                            if (loadId != m_loadId)
                                return;
                            m_sceneDependenciesOp = AddressablesManager.PreloadDependencies(m_loadingScene, OnCatalogueLoaded);
                        });
					}
                    else
                    {
						m_sceneDependenciesOp = AddressablesManager.PreloadDependencies(m_loadingScene, OnCatalogueLoaded);
					}
				}
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                    CancelLoadingAndCloseCanvas();
                }
            }

			// Cleared so that a later load with no extra asset cannot reuse this one.
			m_extraAssetToPreload = string.Empty;
		}

        /// <summary>
        /// A dot is added every 0.45 s. After the third dot the timer restarts at -0.33, so "..."
        /// is held for about 0.78 s. The next tick then strips all dots and the cycle starts again:
        /// dots at 0.45, 0.9 and 1.35 s, and cleared at about 2.13 s.
        /// </summary>
        void UpdateLoadingPoints()
        {
            if (loadingText)
            {
                m_changeLoadingPointsTime += Time.deltaTime;
                if (m_changeLoadingPointsTime > 0.45f)
                {
                    m_numberOfLoadingPoints++;
                    m_changeLoadingPointsTime = m_numberOfLoadingPoints == 3 ? -.33f : 0;
                    if (m_numberOfLoadingPoints > 3)
                    {
                        m_numberOfLoadingPoints = 0;
                        loadingText.text = loadingText.text.TrimEnd('.');
                    }
                    else
                    {
                        loadingText.text += '.';
                    }
                    Debug.Log(loadingText.text);
                }
            }
        }

        /// <summary>
        /// Needs selectedCellData to be set, because it switches the local app to that entry's
        /// AppName. The loading canvas turns active but transparent at once, then fades in after a
        /// one-second wait.
        /// </summary>
        IEnumerator OpenWaitingCanvasCR()
        {
            m_time = 0;
            if (gameSelectionCanvas)
            {
                gameSelectionCanvas.blocksRaycasts = false;
                gameSelectionCanvas.interactable = false;
            }

            if (topCanvas)
            {
                topCanvas.interactable = false;
                topCanvas.blocksRaycasts = false;
            }

            if (canvasOnLoading)
            {
                canvasOnLoading.alpha = 0;
                canvasOnLoading.gameObject.SetActive(true);
            }

            GameManagerJALRITO.SetLocalApp(GameManagerJALRITO.Instance.selectedCellData.AppName);

            yield return new WaitForSeconds(1);
            if (canvasOnLoading)
            {
                canvasOnLoading.DOFade(1, .5f).SetEase(Ease.InOutSine);
            }

            if (minigameParent)
            {
                minigameParent.SetActive(true);
            }
        }

        public void CancelLoadingAndCloseCanvas()
        {
            // Bumping the counter first makes any pending extra-asset callback drop its work
            // before the operations are released.
            m_loadId++;
            if (m_extraOp != null)
            {
                m_extraOp.Release();
                m_extraOp = null;
            }

            if (m_sceneDependenciesOp != null)
            {
                m_sceneDependenciesOp.Release();
                m_sceneDependenciesOp = null;
                // m_time is reset only when a scene operation existed; a cancel during the online
                // check leaves it at the 0 set by OpenWaitingCanvasCR.
                m_time = 0;
            }

            if (m_openingCR != null)
            {
                // Stopping the coroutine prevents its delayed fade-in and minigameParent
                // activation from reopening a canvas that is being closed.
                StopCoroutine(m_openingCR);
            }
            m_openingCR = null;

            m_loading = false;

            if (canvasOnLoading)
            {
                // The canvas object is deactivated only after the half-second fade-out completes.
                canvasOnLoading.DOFade(0, .5f).SetEase(Ease.InOutSine).OnComplete(SetCanvasActiveFalse);
            }

            if (minigameParent)
            {
                minigameParent.SetActive(false);
            }

            if (gameSelectionCanvas)
            {
                gameSelectionCanvas.blocksRaycasts = true;
                gameSelectionCanvas.interactable = true;
            }

            if (topCanvas)
            {
                topCanvas.interactable = true;
                topCanvas.blocksRaycasts = true;
            }

            // Returns the local app setting to the CarCityWorld value whenever a load is
            // abandoned.
            if (GameManagerJALRITO.LocalAppCode != ELLEDEX.Constants.Apps.CarCityWorld)
            {
                GameManagerJALRITO.SetLocalApp(ELLEDEX.Constants.Apps.CurrentAppName.CarCityWorld);
            }
        }

        private void SetCanvasActiveFalse()
        {
            if (canvasOnLoading)
            {
                canvasOnLoading.gameObject.SetActive(false);
            }
        }

        void OnCatalogueLoaded(IAsyncOperation op)
        {
            if (op != null && op.Status == AsyncOperationStatus.Succeeded)
            {
                ConsoleProDebug.LogToFilter("Load Catalogs: operation succeeded! Loading Scene", "Player");
                
                // The local app code becomes the game's AppName plus "_GameManager", and that same
                // string is then used as the Addressables key. For example, AppName "X" loads the
                // asset at "X_GameManager".
                GameManagerJALRITO.SetLocalApp(GameManagerJALRITO.Instance.selectedCellData.AppName + "_GameManager");
                AddressablesManager.LoadAsset<GameObject>(GameManagerJALRITO.LocalAppCode, OnLocalGameLoaded, false);
            }
            else
            {
                if (op != null)
                {
                    ConsoleProDebug.LogToFilter("operation failed. Status: " + op.Status, "Player");
                }
                CancelLoadingAndCloseCanvas();
            }
        }

        /// <summary>
        /// The loaded prefab is instantiated, and its IGameManagerApp component becomes the local
        /// app's manager. The initialized listener is attached before InitializeGame so that a
        /// signal raised during initialization is not missed. When AutoInitializeGame is true,
        /// OnGameInitializedAction is also called directly here.
        /// </summary>
        void OnLocalGameLoaded(IAsyncOperation<GameObject> op)
        {
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                //load the interface go
                bool gameManagerFound = false;
                GameObject localApp = Instantiate(op.Result);
                if (localApp != null)
                {
                    //find the interface
                    IGameManagerApp gameManager = localApp.GetComponent<IGameManagerApp>();
                    if (gameManager != null)
                    {
                        GameManagerJALRITO.SetLocalAppGameManager(gameManager);
                        gameManager.AddOnGameInitializedListener(OnLocalGameManagerInitialized);
                        gameManager.InitializeGame();

                        if (gameManager.AutoInitializeGame())
                        {
                            gameManager.OnGameInitializedAction();
                        }
                        gameManagerFound = true;
                    }
                }

                // A prefab without an IGameManagerApp component is treated like a failed load.
                if (!gameManagerFound)
                {
                    ConsoleProDebug.LogToFilter("ERROR! Game Manager Loaded but could not instantiate go. Are you sure it implements the IGameManagerApp interface?", "Player");
                    CancelLoadingAndCloseCanvas();
                }
            }
            else
            {
                if (op != null)
                {
                    ConsoleProDebug.LogToFilter("operation failed. Status: " + op.Status, "Player");
                }
                CancelLoadingAndCloseCanvas();
            }
        }

        /// <summary>
        /// Final step of the chain; the fadeOutWhenLoaded value stored by DownloadAndLoadScene is
        /// passed on here.
        /// </summary>
        void OnLocalGameManagerInitialized()
        {
            ScenesManager.Instance.FadeAndLoadScene(m_loadingScene, true, false, true, fadeOutWhenLoaded);
        }
        
        #endregion

        /// <summary>
        /// Lists only the immediate subfolders and matches by substring against their full paths.
        /// Only the bundle name is lowercased, so a path containing uppercase letters in the name
        /// does not match. An exception is logged and leaves the list empty, which counts as no
        /// match.
        /// </summary>
        private void DirSearch(string directory, string appBundleName)
        {
            foldersFound.Clear();
            appBundleName = appBundleName.ToLower();
            try
            {
                foreach (string subfolder in Directory.GetDirectories(directory))
                {
                    if (subfolder.Contains(appBundleName))
                    {
                        foldersFound.Add(subfolder);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }
}
