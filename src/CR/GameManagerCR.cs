using JALRITO.Managers;
using CR.Constants;
using CR.Managers;
using ELLEDEX;
using static ELLEDEX.Constants;
using ELLEDEX.Interfaces;
using static ELLEDEX.UIManager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace CR
{
    /// <summary>
    /// App entry for the Roadworks game, which registers the app and creates its managers under
    /// this transform.
    /// </summary>
    public class GameManagerCR : Singleton<GameManagerCR>, IGameManagerApp
    {
        private UnityAction m_onGameInitialized;
        
        public string iapCatalogueAddress = "Roadworks_IAP_Catalogue";
        
        /// <summary>
        /// Initialize the Roadworks app
        /// </summary>
        public void InitializeGame()
        {
            // The app must be registered before the start event uses its code.
            GameManagerJALRITO.SetLocalApp(Apps.CurrentAppName.Roadworks);
           
            UnityAnalyticsManager.tracker.Event_AppStart(Apps.GetAppCodeAsString(Apps.CurrentAppName.Roadworks));
            
            // Collision layers are set before the managers that rely on them are created.
            Layers.SetCollisionMatrixFromConstants();
            Singleton<GaManagerRoadworks>.Init(transform);
            
            Singleton<TouchManagerCR>.Init(transform);          
            
            Singleton<BlockingCanvasRoadworksManager>.Init(transform);
            
            Singleton<DataRoadworks>.Init(transform);

            // The panels are registered after the blocking canvas manager exists. UnloadGame
            // removes these two panels and one more.
            BlockingCanvasRoadworksManager.AddPanel(ParentsVerificationTools.GetCanvasGroup());
            BlockingCanvasRoadworksManager.AddPanel(ForParentsTools.canvasGroup);
        }
        
        /// <summary>
        /// Return de name of the scene where the main menu of the Roadworks app is
        /// </summary>
        public string GetMainMenuSceneName()
        {
            return "Roadworks_MainMenu";
        }

        public string GetIAPCatalogueAddress()
        {
            return iapCatalogueAddress;
        }

        public bool FirstSceneIsAddressable()
        {
            return false;
        }

        /// <summary>
        /// Return true or false to sepecify if game need to be initialized quickly in the Game manager Start method
        /// </summary>
        public bool AutoInitializeGame()
        {
            return true;
        }

        /// <summary>
        /// Called when we unload game. Place your unload method in this method
        /// </summary>
        public void UnloadGame()
        {
            BlockingCanvasRoadworksManager.RemovePanel(ParentsVerificationTools.GetCanvasGroup());
            BlockingCanvasRoadworksManager.RemovePanel(ForParentsTools.canvasGroup);
            BlockingCanvasRoadworksManager.RemovePanel(GetFullVersionTools.canvasGroup);
        }

        /// <summary>
        /// When the game is initialized, call actions that needs the game to be initialized
        /// </summary>
        public void OnGameInitializedAction()
        {
            // The callbacks run once; the delegate is then cleared, so listeners added later wait
            // for the next call.
            if (m_onGameInitialized != null)
            {
                m_onGameInitialized();
            }

            m_onGameInitialized = null;
        }

        /// <summary>
        /// Add actions for when the game is initialized
        /// </summary>
        public void AddOnGameInitializedListener(UnityAction action)
        {
            m_onGameInitialized += action;
        }
        
        void OnDestroy()
        {
            // Only the live singleton reports the quit, so a destroyed duplicate does not send a
            // second quit event.
            if (Singleton<GameManagerCR>.Instance != null && Singleton<GameManagerCR>.Instance == this && UnityAnalyticsManager.tracker != null)
            {
                UnityAnalyticsManager.tracker.Event_AppQuit(ELLEDEX.Constants.Apps.GetAppCodeAsString(ELLEDEX.Constants.Apps.CurrentAppName.Roadworks), "none");
            }
        }

        void OnApplicationPause(bool pause)
        {
            if (pause && Singleton<GameManagerCR>.Instance != null && !Application.isEditor && Singleton<GameManagerCR>.Instance == this)
            {
            }
        }

        void OnApplicationQuit()
        {
            if (!Application.isEditor && Singleton<GameManagerCR>.Instance != null && Singleton<GameManagerCR>.Instance == this)
            {
            }
        }
    }
}
