using UnityEngine.Events;

namespace ELLEDEX.Interfaces
{
    /// <summary>
    /// The game manager of one app, loaded by ELLEDEX.GameManager (or the hub's loader) from the
    /// addressable "<app code>_GameManager".
    /// </summary>
    public interface IGameManagerApp
    {
        void InitializeGame();
        string GetMainMenuSceneName();
        string GetIAPCatalogueAddress();
        bool AutoInitializeGame();
        bool FirstSceneIsAddressable();
        void UnloadGame();
        void OnGameInitializedAction();
        void AddOnGameInitializedListener(UnityAction action);
    }
}
