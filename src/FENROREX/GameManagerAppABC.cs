using ELLEDEX;
using ELLEDEX.Interfaces;
using UnityEngine;
using JALRITO.Managers;
using UnityEngine.Events;

namespace FENROREX
{
    public class GameManagerAppABC : Singleton<GameManagerAppABC>, ELLEDEX.Interfaces.IGameManagerApp
    {
        /// <summary>
        /// AssignSymbolByCode and AssignSymbolByIndex always set code and index together, keeping
        /// them in step.
        /// </summary>
        public string SelectedSymbolCode = "A";
        public int SelectedSymbolIndex = 0;

        /// <summary>
        /// Starts empty, so GetCurrentABCSymbol throws until Symbols is filled.
        /// </summary>
        public ABCSymbolInfo[] Symbols = new ABCSymbolInfo[0];

        UnityAction m_onGameInitialized;

        public void InitializeGame()
        {
            Init();

            // Set local app
            GameManagerJALRITO.SetLocalApp(ELLEDEX.Constants.Apps.CurrentAppName.ABC);

            // Analytics: Track app start
            UnityAnalyticsManager.tracker.Event_AppStart(ELLEDEX.Constants.Apps.GetAppCodeAsString(ELLEDEX.Constants.Apps.CurrentAppName.ABC));
        }

        public string GetMainMenuSceneName()
        {
            return Constants.SceneNames.SelectionMenu;
        }

        public string GetIAPCatalogueAddress()
        {
            return "ABC_IAP_Catalogue";
        }

        public bool AutoInitializeGame()
        {
            return true;
        }

        public bool FirstSceneIsAddressable()
        {
            return true;
        }

        public void UnloadGame()
        {

        }

        /// <summary>
        /// Each registered listener runs once; listeners added after this call wait for the next
        /// call.
        /// </summary>
        public void OnGameInitializedAction()
        {
            if (m_onGameInitialized != null)
            {
                m_onGameInitialized();
            }

            m_onGameInitialized = null;
        }

        public void AddOnGameInitializedListener(UnityAction action)
        {
            m_onGameInitialized += action;
        }

        void OnDestroy()
        {
            // Unity's bool check is false for a destroyed object, so the quit event is skipped if
            // the tracker was torn down first.
            if (UnityAnalyticsManager.tracker)
            {
                // Track AppQuit event to indicate user quit the app
                UnityAnalyticsManager.tracker.Event_AppQuit(ELLEDEX.Constants.Apps.GetAppCodeAsString(ELLEDEX.Constants.Apps.CurrentAppName.ABC), "none");
            }
        }

        void OnApplicationPause(bool pause)
        {
        }

        void OnApplicationQuit()
        {
            // Note that this is not called when the app is suspended (switched to background)
        }

        /// <summary>
        /// Find and assign a symbol by its code
        /// </summary>
        /// <param name="code">The code identifier of the symbol to assign</param>
        /// <returns>True if symbol was found and assigned, false otherwise</returns>
        public bool AssignSymbolByCode(string code)
        {
            for (int i = 0; i < Symbols.Length; i++)
            {
                // Null entries are skipped. With duplicate codes the lowest index wins. The ==
                // comparison is case-sensitive.
                if (Symbols[i] != null && Symbols[i].code == code)
                {
                    SelectedSymbolCode = code;
                    SelectedSymbolIndex = i;
                    return true;
                }
            }

            Debug.LogError("No symbol found with this code: " + code);
            return false;
        }

        /// <summary>
        /// Assign a symbol by its array index
        /// </summary>
        /// <param name="index">The index in the Symbols array</param>
        public void AssignSymbolByIndex(int index)
        {
            // An out-of-range index leaves the current selection unchanged.
            if (index >= 0 && index < Symbols.Length)
            {
                SelectedSymbolIndex = index;
                SelectedSymbolCode = Symbols[index].code;
            }
            else
            {
                Debug.LogError("Could not assign index. Out of range");
            }
        }

        /// <summary>
        /// Get the currently selected symbol info
        /// </summary>
        /// <returns>The selected ABCSymbolInfo</returns>
        public ABCSymbolInfo GetCurrentABCSymbol()
        {
            // There is no bounds check here, so this throws if Symbols is empty or shorter than
            // SelectedSymbolIndex.
            return Symbols[SelectedSymbolIndex];
        }

        public static bool IsPremiumUser()
        {
            return true;
        }
    }
}
