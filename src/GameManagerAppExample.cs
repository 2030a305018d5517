/*
 * Serves as a per-app game manager with the shape GameManager expects. InitializeGame registers
 * the Planes app locally and reports an app start to Unity analytics. Fixed getters name the main
 * menu scene, give no IAP catalogue and ask for auto-initialization. Lifecycle callbacks report an
 * app quit with the reason "none", "pause" or "kill".
 */
using JALRITO.Managers;
using ELLEDEX;
using ELLEDEX.Interfaces;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class GameManagerAppExample : Singleton<GameManagerAppExample>
{
    /// <summary>
    /// OnGameInitializedAction invokes and then clears this, so each listener added runs at most
    /// once.
    /// </summary>
    private UnityAction m_onGameInitialized;

    public void InitializeGame()
    {
        Init();
        GameManagerJALRITO.SetLocalApp(Constants.Apps.CurrentAppName.Planes);
        
        //log unity analytics
        UnityAnalyticsManager
            .tracker
            .Event_AppStart(Constants.Apps.GetAppCodeAsString(Constants.Apps.CurrentAppName.Planes));
        
    }

    public string GetMainMenuSceneName()
    {
        return "ABC_Selection_Menu";
    }

    public string GetIAPCatalogueAddress()
    {
        // An empty address makes GameManager skip the IAP catalogue load.
        return string.Empty;
    }

    public bool AutoInitializeGame()
    {
        return true;
    }

    public bool FirstSceneIsAddressable()
    {
        // Passed as the addressable flag when GameManager loads the main menu scene additively.
        return false;
    }

    public void UnloadGame()
    {
        
    }

    public void OnGameInitializedAction()
    {
        if(m_onGameInitialized != null)
        {
            m_onGameInitialized();
        }
        
        m_onGameInitialized = null;
    }

    public void AddOnGameInitializedListener(UnityAction action)
    {
        m_onGameInitialized += action;
    }
    
    private void OnDestroy()
    {
        // Reports a quit only if the analytics tracker still exists.
        if (UnityAnalyticsManager.tracker != null)
        {
            UnityAnalyticsManager
                .tracker
                .Event_AppQuit(Constants.Apps.GetAppCodeAsString(Constants.Apps.CurrentAppName.Planes), "none");
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Reports only when pausing, not when resuming, and never in the editor.
        if (pause && !Application.isEditor)
        {
            UnityAnalyticsManager
                .tracker
                .Event_AppQuit(Constants.Apps.GetAppCodeAsString(Constants.Apps.CurrentAppName.Planes), "pause");
        }
    }

    private void OnApplicationQuit()
    {
        if (!Application.isEditor)
        {
            UnityAnalyticsManager
                .tracker
                .Event_AppQuit(Constants.Apps.GetAppCodeAsString(Constants.Apps.CurrentAppName.Planes), "kill");
        }
    }
}
