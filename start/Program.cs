using System;
using CCDRAWING;
using ELLEDEX;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The engine's part of a start: opens the managers' scene with its GameManager, serves the
    /// Drawings app's game manager prefab, composes the splash scene when it loads and runs the frame
    /// loop until the main menu scene is loaded.
    /// </summary>
    public static class Program
    {
        public const string kManagersScene = "Drawings_Scenes_Manager";
        public const int kMaxFrames = 3000;

        public static int Main(string[] args)
        {
            Boot.ComposeAssetsAndScenes();
            SceneManager.LoadScene(kManagersScene);

            string menu = ELLEDEX.Constants.Apps.AppBundlesCode + "_Main_Menu";
            bool reached = FrameLoop.RunUntil(() => SceneManager.GetSceneByName(menu).isLoaded, kMaxFrames);
            FrameLoop.RunFrames(10);

            Console.WriteLine(reached
                ? "Boot reached " + menu + " after " + Time.frameCount + " frames (" + Time.time.ToString("0.00") + " s)."
                : "Boot did not reach " + menu + " within " + kMaxFrames + " frames.");
            return reached ? 0 : 1;
        }
    }

    /// <summary>
    /// What the Unity project holds as scenes and prefabs, composed with the game's own classes.
    /// </summary>
    public static class Boot
    {
        public static void ComposeAssetsAndScenes()
        {
            EngineAssets.RegisterAddressable("Drawings_GameManager",
                EngineAssets.Prefab("Drawings_GameManager", go => go.AddComponent<GameManagerAppDrawing>()));

            SceneManager.RegisterScene(Program.kManagersScene, scene => ManagersScene.Compose());

            SceneManager.RegisterScene(ScenesManager.kSplashScene, scene =>
            {
                GameObject root = new GameObject("Splashscreen", typeof(RectTransform));
                root.AddComponent<Canvas>();
                GameObject logo = new GameObject("Logo", typeof(RectTransform));
                logo.transform.SetParent(root.transform, false);
                CanvasGroup group = logo.AddComponent<CanvasGroup>();
                logo.AddComponent<Image>();
                root.AddComponent<SplashscreenAnim>().splashscreenGroup = group;
            });
        }
    }
}
