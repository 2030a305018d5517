using UnityEngine;

namespace CU.Constants
{
    /// <summary>
    /// Which physics layers of the underwater maps meet: the creatures' triggers only ever meet the
    /// player, never one another.
    /// </summary>
    public static class Layers
    {
        /// <summary>
        /// Turns the player's contact with each trigger layer on, and turns off every contact among
        /// the trigger layers, each layer with itself included.
        /// </summary>
        public static void SetCollisionMatrixFromConstants()
        {
            int[] triggers =
            {
                (int)GameConstants.Layers.ACTIVE_ANIMATION_TRIGGER,
                (int)GameConstants.Layers.ACTIVE_ANIMATION_ZONE,
                (int)GameConstants.Layers.ACTIVE_ANIMATION_EXIT_TRIGGER
            };

            for (int i = 0; i < triggers.Length; i++)
            {
                Physics2D.IgnoreLayerCollision((int)GameConstants.Layers.PLAYER, triggers[i], false);
                // j starts at i, not i + 1, so each trigger layer also ignores itself. Each
                // unordered pair is set once, since the matrix is symmetric.
                for (int j = i; j < triggers.Length; j++)
                {
                    Physics2D.IgnoreLayerCollision(triggers[i], triggers[j], true);
                }
            }
        }
    }

    /// <summary>
    /// The scenes of the underwater app.
    /// </summary>
    public static class SceneNames
    {
        public enum SceneName
        {
            MainMenu,
            SummerMap,
            WinterMap,
            NightMap,
            AlienMap
        }

        public static string GetSceneFromEnum(SceneName sceneName)
        {
            switch (sceneName)
            {
                case SceneName.SummerMap:
                    return "Underwater_Summer_Map";
                case SceneName.WinterMap:
                    return "Underwater_Winter_Map";
                case SceneName.NightMap:
                    return "Underwater_Night_Map";
                case SceneName.AlienMap:
                    return "Underwater_Alien_Map";
                // MainMenu, and any value outside the enum, fall back to the main menu scene.
                default:
                    return "Underwater_Main_Menu";
            }
        }
    }
}
