using static ELLEDEX.Constants;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Analytics;
using UnityEngine.ResourceManagement.AsyncOperations;
using ELLEDEX;
using Events = UnityEngine.Events;
using static ELLEDEX.Constants.Apps;
using RENVOZO.Managers;
using ELLEDEX.Interfaces;
using JALRITO.Managers;

namespace RENVOZO.Managers
{
    /// <summary>
    /// Centralized Game manager class of the local application
    /// </summary>
    public class GameManagerAppPuzzles : Singleton<GameManagerAppPuzzles>, IGameManagerApp
    {
        /// <summary>
        /// The selected puzzle texture.
        /// </summary>
        public Texture SelectedPuzzleTexture;

        /// <summary>
        /// The current game mode
        /// </summary>
        public GameMode CurrentGameMode;

        public GameDifficulty CurrentDifficulty = GameDifficulty.Medium;

        public string CurrentCategoryID;

        /// <summary>
        ///Addressable Reference to the data
        /// </summary>
        public static PuzzlesDataScriptableObject PuzzlesData;

        /// <summary>
        /// Returns true if SPECIAL PACK is given
        /// </summary>
        public static bool IsPremiumApp
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The game initialized event (this app is called puzzles).
        /// </summary>
        private Events.UnityAction m_onGameInitialized;

        /// <summary>
        /// Only switches the local app, reports app start and schedules the data load; it is never
        /// auto-run because AutoInitializeGame returns false.
        /// </summary>
        public void InitializeGame()
        {
            GameManagerJALRITO.SetLocalApp(CurrentAppName.Puzzles);

            UnityAnalyticsManager.tracker.Event_AppStart(Apps.GetAppCodeAsString(CurrentAppName.Puzzles));
            // The data load is deferred a tenth of a second by name through Invoke, so renaming
            // LoadPuzzlesData silently stops initialization.
            Invoke("LoadPuzzlesData", 0.1f);
        }

        public string GetMainMenuSceneName()
        {
            return "Puzzles_Main_Menu";
        }

        public bool FirstSceneIsAddressable()
        {
            return false;
        }

        public string GetIAPCatalogueAddress()
        {
            // IsPremiumApp always returns true, so this always yields an empty address and no IAP
            // catalogue is named.
            return IsPremiumApp ? string.Empty : "Puzzles_IAP_Catalogue";
        }

        public bool AutoInitializeGame()
        {
            return false;
        }

        public void UnloadGame()
        {
            ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Release();
        }

        /// <summary>
        /// Listeners fire at most once; the delegate is cleared afterwards, so a listener added
        /// later waits for the next call.
        /// </summary>
        public void OnGameInitializedAction()
        {
            if (m_onGameInitialized != null)
            {
                m_onGameInitialized();
            }

            m_onGameInitialized = null;
        }

        public void AddOnGameInitializedListener(Events.UnityAction action)
        {
            m_onGameInitialized += action;
        }

        /// <summary>
        /// Destroy this instance releasing the puzzles data and sending the analytics app quit event
        /// </summary>
        private void OnDestroy()
        {
            // Only the live singleton releases the data and reports quit, so a duplicate instance
            // being destroyed does not free assets it never owned.
            if (Instance != null && Instance == this)
            {
                if (ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance != null)
                {
                    AddressablesManager.ReleaseAsset(ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance);
                }

                if (UnityAnalyticsManager.tracker != null)
                {
                    UnityAnalyticsManager.tracker.Event_AppQuit(Apps.GetAppCodeAsString(CurrentAppName.Puzzles), "none");
                }
            }
        }

        /// <summary>
        /// On application pause.
        /// </summary>
        /// <param name="pause"></param>
        private void OnApplicationPause(bool pause)
        {
            if (pause && Instance != null && !Application.isEditor && Instance == this)
            {
            }
        }

        /// <summary>
        /// Quit the game event (this app is called puzzles).
        /// </summary>
        private void OnApplicationQuit()
        {
            if (!Application.isEditor && Instance != null && Instance == this)
            {
            }
        }

        /// <summary>
        /// Loads the puzzles data from the corresponding addressable.
        /// </summary>
        private void LoadPuzzlesData()
        {
            ScriptableObjectAddressable<PuzzlesDataScriptableObject>.LoadInstance("PuzzlesData", AssignPuzzlesDataThenLoadIAP);
        }

        /// <summary>
        /// Assigns the puzzles data and notifies the game initialized listeners.
        /// </summary>
        /// <param name="puzzleData">Puzzles data.</param>
        /// <param name="succeed">If set to <c>true</c> succeed.</param>
        private void AssignPuzzlesDataThenLoadIAP(PuzzlesDataScriptableObject puzzleData, bool succeed)
        {
            // On failure PuzzlesData keeps its previous value, which may be null, yet listeners
            // are still notified below.
            if (succeed)
            {
                PuzzlesData = puzzleData;
            }
            else
            {
                UnityEngine.Debug.LogError("Could not retrieve PuzzlesData addressable!");
            }

            // Notifies listeners whether or not the load succeeded, so they must not assume
            // PuzzlesData is set.
            OnGameInitializedAction();
        }
    }
}
