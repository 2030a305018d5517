/*
 * Maps scene identifiers to the scene names used for loading.
 */
using UnityEngine;

namespace JALRITO.Constants
{
    public static class SceneNames
    {
        public const string ScenesManager = "JALRITO_Scenes_Manager";

        /// <summary>
        /// TitleMenu and GameSelectionMenu hold the same name, so both enum values open the same
        /// scene.
        /// </summary>
        public const string TitleMenu = "JALRITO_Game_Selection";
        public const string GameSelectionMenu = "JALRITO_Game_Selection";

        public enum SceneName
        {
            ManagersScene = 0,
            TitleMenu = 1,
            GameSelectionMenu = 2,
        }

        public static string GetSceneFromEnum(SceneName sceneName)
        {
            switch (sceneName)
            {
                // Any value outside the enum, such as (SceneName)5, also falls back to the game
                // selection scene.
                default: return GameSelectionMenu;
                case SceneName.ManagersScene: return ScenesManager;
                case SceneName.TitleMenu: return TitleMenu;
                case SceneName.GameSelectionMenu: return GameSelectionMenu;
            }
        }
    }

}
