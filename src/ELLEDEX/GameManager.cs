/*
 * Starts the app. On Awake it creates each shared manager under its own transform, then loads an
 * addressable game prefab whose address comes from the app code. When loading succeeds, the prefab
 * is instantiated and its IGameManagerApp component is initialized. An optional IAP catalogue is
 * then loaded and turned into a hidden purchase canvas that is handed to UIManager. When the game
 * reports it is initialized, either the splash-screen flow runs, or the screen fades and analytics
 * is switched to the main menu.
 */
using JALRITO.Managers;
using ELLEDEX.Interfaces;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace ELLEDEX
{
public class GameManager : Singleton<GameManager>
{    
    public static string kIapStandaloneUIResourcePath = "Prefabs/UI/IAP/Standalone_IAP_UI";
    
    public IGameManagerApp MainGameManager;

    /// <summary>
    /// Kept static because the static catalogue callback stores the loaded asset here.
    /// </summary>
    private static IAPGameProductsListScriptableObject m_catalogue;
    
    protected override void Awake()
    {
        Init();
        base.Awake();
    }

    protected override void OnAwake()
    {
        // Keeps the device screen from dimming while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        // Each manager is parented under this object. InitializeLocalGameManager, which loads
        // through AddressablesManager, runs only after all of them are created.
        Singleton<AddressablesManager>.Init(transform);
        Singleton<ScenesManager>.Init(transform);
        Singleton<DebugManager>.Init(transform);
        Singleton<SoundManager>.Init(transform);
        Singleton<UIManager>.Init(transform);
        Singleton<TouchManager>.Init(transform);
        Singleton<GAManager>.Init(transform);
        Singleton<UnityAnalyticsManager>.Init(transform);
        Singleton<DataManager>.Init(transform);
        Singleton<IAP.IAPManager>.Init(transform);
        Singleton<MessageNotificationsManager>.Init(transform);
        Singleton<NewsManager>.Init(transform);
        
        InitializeLocalGameManager();
    }

    private void InitializeLocalGameManager()
    {
        string appCode = Constants.Apps.AppBundlesCode;

        Debug.Log("App Code: " + appCode);

        if (string.IsNullOrEmpty(appCode))
        {
            Debug.LogError("App is not defined! Could not load game!");
            return;
        }
        
        // An app code "XYZ" gives the address "XYZ_GameManager".
        string localGameManagerPath = appCode + "_GameManager";

        AddressablesManager.LoadAsset<GameObject>(localGameManagerPath, OnMainAppLoaded, true);
    }

    /// <summary>
    /// Handles the loaded game prefab: a failed load, or a prefab without IGameManagerApp, only
    /// logs an error and nothing further starts.
    /// </summary>
    private void OnMainAppLoaded(IAsyncOperation<GameObject> operation)
    {
        if (operation.Status == AsyncOperationStatus.Succeeded)
        {
            GameObject gameManager = Instantiate(operation.Result);

            if (gameManager)
            {
                IGameManagerApp tempGameManager = gameManager.GetComponent<IGameManagerApp>();

                if (tempGameManager != null)
                {
                    MainGameManager = tempGameManager;
                    // The listener is added before InitializeGame and before the auto-init call,
                    // so OnMainAppInitialized is in place whichever one fires it.
                    MainGameManager.AddOnGameInitializedListener(OnMainAppInitialized);
                    
                    //init game
                    MainGameManager.InitializeGame();

                    // LoadIapStandaloneCatalogue skips loading when the address is empty.
                    LoadIapStandaloneCatalogue(MainGameManager.GetIAPCatalogueAddress());
                       
                    // When this is false, OnMainAppInitialized runs only once
                    // OnGameInitializedAction is called elsewhere.
                    if(MainGameManager.AutoInitializeGame())
                    {
                        MainGameManager.OnGameInitializedAction();
                    }
                }
                else if (tempGameManager == null)
                {
                    Debug.LogError($"Game Manager Local without IGameManagerApp interface");
                }
            }
        }
        else
        {
            Debug.LogError("Game Manager could not be found. App will not initialize!");
        }
    }

    private void LoadIapStandaloneCatalogue(string catalogueAddress)
    {
        ConsoleProDebug.LogToFilter("Loading catalogue: " + catalogueAddress, "Network");

        if (!string.IsNullOrEmpty(catalogueAddress))
        {
            AddressablesManager.LoadAsset<ScriptableObject>(catalogueAddress, OnIAPCatalogueLoaded, true);
        }
    }

    /// <summary>
    /// A result that is not an IAPGameProductsListScriptableObject becomes null and no canvas is
    /// built. An empty category list is only logged, and the canvas is still created.
    /// </summary>
    private static void OnIAPCatalogueLoaded(IAsyncOperation<ScriptableObject> op)
    {
        ConsoleProDebug.LogToFilter("Catalogue Loaded. Result: " + op.Status, "Network");

        if (op.Status == AsyncOperationStatus.Succeeded)
        {
            GetFullVersionCanvasWithCarCityWorld uiMenu = null;

            m_catalogue = op.Result as IAPGameProductsListScriptableObject;

            ConsoleProDebug.LogToFilter("IAP Game Catalogue exists: " + (m_catalogue != null), "Network");

            if (m_catalogue != null && (m_catalogue.categories == null || m_catalogue.categories.Length <= 0))
            {
                ConsoleProDebug.LogToFilter("Empty catalogue!!", "Network");
            }


            if (m_catalogue != null)
            {
                
                GameObject instance = Instantiate(Resources.Load<GameObject>(kIapStandaloneUIResourcePath));
                ConsoleProDebug.LogToFilter("Canvas Instantiated: " + (instance != null), "Network");

                if (instance)
                {
                    uiMenu = instance.GetComponent<GetFullVersionCanvasWithCarCityWorld>();
                    ConsoleProDebug.LogToFilter("UI Menu Found: " + (uiMenu != null), "Network");
                }

                if (uiMenu)
                {
                    uiMenu.IAPCatalogue = m_catalogue;
                    ConsoleProDebug.LogToFilter("Catalogue ui exists: " + (uiMenu.IAPCatalogue != null), "Network");
    
                    // Hands the canvas to UIManager now, or defers the hand-off to UIManager's
                    // initialization callback if it does not exist yet.
                    if (Singleton<UIManager>.Instance != null)
                    {
                        Singleton<UIManager>.Instance.SetGetFullVersionCanvas(uiMenu);
                    }
                    else
                    {
                        Singleton<UIManager>.OnInitializedSingleton += () =>
                        {
                            Singleton<UIManager>.Instance.SetGetFullVersionCanvas(uiMenu);
                        };
                    }

                    // Closed once it has been registered, so the purchase canvas starts hidden.
                    uiMenu.Close();
                }
            }

            ConsoleProDebug.LogToFilter("IAP Catalogue still exists: " + (op.Result != null), "Network");
            if (uiMenu)
            {
                ConsoleProDebug.LogToFilter("Catalogue ui exists: " + (uiMenu.IAPCatalogue != null), "Network");
            }
        }
    }

    private void OnMainAppInitialized()
    {
        // Loaded from the manager scene, the app goes through the splash flow; otherwise the scene
        // fades and the main menu screen is set directly.
        if(ScenesManager.LoadedFromManagerScene)
        {
            FirstSceneLoad();
        }
        else
        {
            Singleton<ScenesManager>.Instance.FadeOut(1f);
            GAManager.SetCurrentScreen(ScreenType.main_menu_screen);
        }
    }

    void FirstSceneLoad()
    {
        // The listener is registered before the load starts, so the splash-finished callback is
        // not missed.
        Singleton<ScenesManager>.Instance.AddOnSplashScreenFinishedListener(OnSplashScreenFinished);
        Singleton<ScenesManager>.Instance.FirstSceneLoad();
    }

    void OnSplashScreenFinished()
    {
        // The screen is set before the scene load begins. The scene name and whether it is
        // addressable both come from the game app.
        GAManager.SetCurrentScreen(ScreenType.main_menu_screen);
        
        if (MainGameManager != null)
        {
            Singleton<ScenesManager>.Instance.LoadSceneAdditive(MainGameManager.GetMainMenuSceneName(), MainGameManager.FirstSceneIsAddressable());
        }
        else 
        {
            Debug.LogError("There is no main menu scene to load!!");
        }
    }
}
}
