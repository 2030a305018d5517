/*
 * Serves as the singleton game manager of the drawings app. InitializeGame marks the local app,
 * sends an app-start analytics event and clears the current category and selection. A tenth of a
 * second later it loads the DrawingsData scriptable object from Addressables. When that load calls
 * back, the static DrawingData is set if the load succeeded, and the queued initialization
 * listeners run once whether it succeeded or not. Scene tiles write SelectedDrawing and
 * CurrentCategory here for the game scene to read.
 */
using UnityEngine;
using ELLEDEX;
using static ELLEDEX.Constants;
using ELLEDEX.Functions;
using JALRITO.Managers;
using UnityEngine.Assertions;

namespace CCDRAWING
{
    public class GameManagerAppDrawing : Singleton<GameManagerAppDrawing>, ELLEDEX.Interfaces.IGameManagerApp
    {
        public CategoryDrawingData CurrentCategory;
        public DrawingElementData SelectedDrawing;

        /// <summary>
        /// Null until the load succeeds, and stays null if it fails.
        /// </summary>
        public static DrawingsDataScriptableObject DrawingData;

        // Use this for initialization
        public void InitializeGame()
        {
            GameManagerJALRITO.SetLocalApp(Apps.CurrentAppName.Drawings);


            ELLEDEX.UnityAnalyticsManager.tracker.Event_AppStart(ELLEDEX.Constants.Apps.GetAppCodeAsString(ELLEDEX.Constants.Apps.CurrentAppName.Drawings));

            CurrentCategory = null;
            SelectedDrawing = null;
            // Invoke finds the method by its name string, so renaming LoadDrawingsData without
            // updating this text stops the data from ever loading.
            Invoke("LoadDrawingsData", 0.1f);
        }

        public string GetMainMenuSceneName()
        {
            return "Drawings_Main_Menu";
        }

        public string GetIAPCatalogueAddress()
        {
            return string.Empty;
        }

        public bool AutoInitializeGame()
        {
            return false;
        }

        public bool FirstSceneIsAddressable()
        {
            return false;
        }

        public void UnloadGame()
        {
            ScriptableObjectAddressable<DrawingsDataScriptableObject>.Release();
        }

        UnityEngine.Events.UnityAction m_onGameInitialized;

        /// <summary>
        /// Listeners are cleared after they run, so each runs once; a listener added later waits
        /// for the next call.
        /// </summary>
        public void OnGameInitializedAction()
        {
            if(m_onGameInitialized != null)
            {
                m_onGameInitialized.Invoke();
            }

            m_onGameInitialized = null;
        }

        public void AddOnGameInitializedListener(UnityEngine.Events.UnityAction action)
        {
            // Actions are combined, so adding the same action twice makes it run twice.
            m_onGameInitialized += action;
        }

        void OnDestroy()
        {
            // Releases the SVG addresses of the current category's drawings, then drops the SVG
            // reference of every drawing in the catalogue.
            if (CurrentCategory != null)
            {
                for (int i = 0; i < CurrentCategory.drawings.Length; i++)
                {
                    AddressablesManager.ReleaseAsset(CurrentCategory.drawings[i].svgAssetAddress);
                }
            }

            if (DrawingData != null)
            {
                for (int i = 0; i < DrawingData.categories.Length; i++)
                {
                    for (int j = 0; j < DrawingData.categories[i].drawings.Length; j++)
                    {
                        DrawingData.categories[i].drawings[j].svgAsset = null;
                    }
                }
            }

            // Only the instance that the singleton returns reports the quit event.
            if (UnityAnalyticsManager.tracker != null && GameManagerAppDrawing.Instance == this)
            {
                UnityAnalyticsManager.tracker.Event_AppQuit(ELLEDEX.Constants.Apps.GetAppCodeAsString(ELLEDEX.Constants.Apps.CurrentAppName.Drawings), "none");
            }
        }

        private void OnApplicationPause(bool pause)
        {
        }

        void OnApplicationQuit()
        {
        }

        public void CreateDrawingSavedSprite()
        {
            if(GameManagerAppDrawing.Instance.SelectedDrawing != null)
            {
                var tex = GameManagerAppDrawing.Instance.SelectedDrawing.savedDrawingTexture2D;
                if(tex != null)
                {
                    // At 100 pixels per unit, a 1024-pixel-wide saved texture gives a sprite 10.24
                    // units wide.
                    GameManagerAppDrawing.Instance.SelectedDrawing.savedDrawingSprite = Sprite.Create(GameManagerAppDrawing.Instance.SelectedDrawing.savedDrawingTexture2D,
                        new Rect(0, 0, tex.width, tex.height), Vectors.Half2D, 100.0f);
                }
            }
        }

        void LoadDrawingsData()
        {
            ScriptableObjectAddressable<DrawingsDataScriptableObject>.LoadInstance("DrawingsData", AssignDrawingsAndInit);
        }

        /// <summary>
        /// Listeners run even when the load fails, so they must cope with DrawingData being null.
        /// </summary>
        void AssignDrawingsAndInit(DrawingsDataScriptableObject drawingsData, bool succeed)
        {
            if (succeed)
            {
                DrawingData = drawingsData;
            }
            else
            {
                Debug.LogError("Could not retrieve DrawingsData addressable!");
            }

            OnGameInitializedAction();
        }
    }
}
