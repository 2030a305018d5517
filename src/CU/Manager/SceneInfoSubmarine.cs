/*
 * Remembers, across scene changes, the player's last position and the map scene that was last
 * unloaded, by subscribing to ScenesManager's before-unload event. LoadLastMapScene plays a back
 * sound if available and fades to the recorded scene. The two subscriptions made in Start are
 * removed in OnDestroy.
 */
using CU.Constants;
using ELLEDEX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace CU.Manager
{
    public class SceneInfoSubmarine : Singleton<SceneInfoSubmarine>
    {


        public Vector3 lastPlayerPosition;

        /// <summary>
        /// Defaults to the main menu, and Start resets it to the main menu again.
        /// </summary>
        public SceneNames.SceneName lastMapScene = SceneNames.SceneName.MainMenu;


        private void Start()
        {
            lastMapScene = SceneNames.SceneName.MainMenu;
            // Both handlers run on each before-unload event with the same scene name.
            ScenesManager.OnBeforeSceneUnloaded += SavePlayerPosition;
            ScenesManager.OnBeforeSceneUnloaded += AssignMapScene;
        }


        public void LoadLastMapScene()
        {
            string scene = SceneNames.GetSceneFromEnum(lastMapScene);
            // The sound plays only when SoundManager settings exist; the scene loads either way.
            if(SoundManager.Settings != null)
                SoundManager.Settings.PlayGoBackButtonSound();
            
            ScenesManager.Instance.FadeAndLoadSceneAddressable(scene);
        }

        private void OnDestroy()
        {
            ScenesManager.OnBeforeSceneUnloaded -= SavePlayerPosition;
            ScenesManager.OnBeforeSceneUnloaded -= AssignMapScene;
        }

        

        private void SavePlayerPosition(string sceneName)
        {
            // Without a player, the previously saved position is kept.
            if (PlayerControllerUnderwater.Transform == null) return;
            lastPlayerPosition = PlayerControllerUnderwater.Transform.position;
        }
        private void AssignMapScene(string sceneName)
        {
            // Exact, case-sensitive matches. For example, leaving "Underwater_Night_Map" records
            // NightMap, while any unlisted scene name resets to the main menu.
            if (sceneName.Equals("Underwater_Main_Menu"))
            {
                lastMapScene = SceneNames.SceneName.MainMenu;
            }
            else if (sceneName.Equals("Underwater_Summer_Map"))
            {
                lastMapScene = SceneNames.SceneName.SummerMap;
            }
            else if (sceneName.Equals("Underwater_Winter_Map"))
            {
                lastMapScene = SceneNames.SceneName.WinterMap;
            }
            else if (sceneName.Equals("Underwater_Night_Map"))
            {
                lastMapScene = SceneNames.SceneName.NightMap;
            }
            else if (sceneName.Equals("Underwater_Alien_Map"))
            {
                lastMapScene = SceneNames.SceneName.AlienMap;
            }
            else
            {
                lastMapScene = SceneNames.SceneName.MainMenu;
            }
        }

        
    }

}
