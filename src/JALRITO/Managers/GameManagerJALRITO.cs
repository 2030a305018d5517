/*
 * Sets up the app at startup and holds state shared across the program. InitializeGame chooses the
 * local app code outside the editor, clears any earlier planet order, initializes the IAP
 * singleton and starts an asynchronous download of the planet order. When
 * waitForServerResponseBeforeLoadingScene is set, either download callback fires the initialized
 * listeners, and AutoInitializeGame returns false. LocalAppCode and LocalAppGameManager are
 * static, so they outlive any single instance.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using static ELLEDEX.Constants;
using ELLEDEX.Functions;
using ELLEDEX.Interfaces;
using UnityEngine.Purchasing;

namespace JALRITO.Managers
{
    public class GameManagerJALRITO : Singleton<GameManagerJALRITO>,IGameManagerApp
    {
        public bool waitForServerResponseBeforeLoadingScene;
        public GameSelectionCellDto selectedCellData;
        public string[] planetsInOrderFromServer;
        
        public static IGameManagerApp LocalAppGameManager { get; private set; }
        
        private UnityAction m_onGameInitialized;
        private static string m_localAppCode;

        /// <summary>
        /// The app set by SetLocalApp; Apps.AppBundlesCode until one is set.
        /// </summary>
        public static string LocalAppCode {
            // A null or empty stored code falls back to AppBundlesCode, so SetLocalApp(null) or
            // SetLocalApp("") restores the default.
            get { return string.IsNullOrEmpty(m_localAppCode) ? ELLEDEX.Constants.Apps.AppBundlesCode : m_localAppCode; }
            private set { m_localAppCode = value; }
        }

        public void InitializeGame()
        {
            if (!Application.isEditor)  // Only set the Local App if we are not in the editor
            {
                SetLocalApp(Apps.CurrentAppName.CarCityWorld);
            }

            // Cleared first so an order from an earlier initialization is not kept when the new
            // download fails or returns empty text.
            planetsInOrderFromServer = null;
            
            Singleton<IAPCarCityWorld>.Init(transform);
            
            WWWUtility.DownloadTextAsync("https://cdn.appbundles.example/car-city-world-bundles-v2/planets.txt", OnPlanetsOrderedFileFoundOnline, OnPlanetsNotFound, this);
        }

        public string GetMainMenuSceneName()
        {
            return "JALRITO_Game_Selection";
        }

        public string GetIAPCatalogueAddress()
        {
            return string.Empty;
        }

        public bool FirstSceneIsAddressable()   // The first scene is not an addressable scene, which is the MainMenu
        {
            return false;
        }

        public bool AutoInitializeGame()
        {
            return !waitForServerResponseBeforeLoadingScene;
        }
        
        public void UnloadGame()
        {
            // Add any action here to be executed when the game is terminated
        }
        
        public void OnGameInitializedAction()
        {
            // Listeners are one-shot: they run once and are then cleared, so a listener added
            // afterwards runs only on a later call.
            if (m_onGameInitialized != null)
                m_onGameInitialized();
            m_onGameInitialized = null;
        }

        public void AddOnGameInitializedListener(UnityAction action)
        {
            // Adding the same action twice makes it run twice on the next call.
            m_onGameInitialized += action;
        }
        
        #region Static Methods

        public static void SetLocalApp(string currentApp)
        {
            LocalAppCode = currentApp;
        }

        public static void SetLocalApp(Apps.CurrentAppName currentApp)
        {
            switch (currentApp)
            {
                case Apps.CurrentAppName.ABC:
                    LocalAppCode = Apps.ABC;
                    break;
                case Apps.CurrentAppName.Drawings:
                    LocalAppCode = Apps.Drawings;
                    break;
                case Apps.CurrentAppName.Puzzles:
                    LocalAppCode = Apps.Puzzles;
                    break;
                case Apps.CurrentAppName.Roadworks:
                    LocalAppCode = Apps.Roadworks;
                    break;
                case Apps.CurrentAppName.Underwater:
                    LocalAppCode = Apps.Underwater;
                    break;
                case Apps.CurrentAppName.CarCityWorld:
                    LocalAppCode = Apps.CarCityWorld;
                    break;
                case Apps.CurrentAppName.CCTV:
                    LocalAppCode = Apps.CCTV;
                    break;
                // Any value without its own case also maps to CarCityWorld.
                default:
                    LocalAppCode = Apps.CarCityWorld;
                    break;
            }
        }
        
        public static void SetLocalAppGameManager(IGameManagerApp gameManager)
        {
            if (LocalAppGameManager != null)
            {
                // The previous manager is unloaded before it is replaced, even when the same
                // manager is passed again.
                LocalAppGameManager.UnloadGame();
            }
            LocalAppGameManager = gameManager;
        }

        private void OnPlanetsOrderedFileFoundOnline(string text)
        {
            // Empty text leaves planetsInOrderFromServer null, the same result as a failed
            // download.
            if (string.IsNullOrEmpty(text) == false)
            {
                Debug.Log("new order is: " + text);
                // Entries are not trimmed: "a, b" gives "a" and " b".
                planetsInOrderFromServer = text.Split(',');
            }

            // Only the path that waits for the server fires the listeners here; otherwise the
            // download just fills the order in the background.
            if (waitForServerResponseBeforeLoadingScene)
            {
                OnGameInitializedAction();
            }
            
        }

        private void OnPlanetsNotFound()
        {
            if (waitForServerResponseBeforeLoadingScene)
            {
                OnGameInitializedAction();
            }
        }
        
        #endregion
    }
}
