using UnityEngine;

namespace FENROREX
{
    /// <summary>
    /// Game constants specific to the classification game.
    /// For generic framework constants, see MM.Constants.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Layer constants for this game.
        /// </summary>
        public static class Layers
        {
            // Unity predefined layers
            public const int Default = 0;
            public const int TransparentFX = 1;
            public const int Ignore_Raycast = 2;
            public const int Water = 4;
            public const int UI = 5;
            
            // Layer masks (2^layer for filtering collisions and queries)
            public const int DefaultMask = 1 << Default;
            public const int TransparentFXMask = 1 << TransparentFX;
            public const int Ignore_RaycastMask = 1 << Ignore_Raycast;
            /// <summary>
            /// Water is layer 4, so WaterMask = 1 &lt;&lt; 4 = 16; masks combine with |, e.g.
            /// WaterMask | UIMask = 16 | 32 = 48.
            /// </summary>
            public const int WaterMask = 1 << Water;
            public const int UIMask = 1 << UI;

            /// <summary>
            /// 2D physics collision masks, one entry per layer.
            /// Each entry defines what that layer collides with. Modify this array to customize collision matrix.
            /// Current setup: all layers collide with all layers for maximum flexibility.
            /// Example: layers[0] = -1 means "Default layer collides with all layers"
            /// </summary>
            public static readonly int[] LayerCollisionMasks = new int[]
            {
                -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
                -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
                -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
                -1, -1,
            };

            /// <summary>
            /// Applies the predefined 2D collision matrix to Unity's physics system for layers 0-30.
            /// </summary>
            public static void SetCollisionMatrixFromConstants()
            {
                // Covers layers 0-30 only, so entry 31 of LayerCollisionMasks is not passed to
                // Physics2D here.
                for (int i = 0; i < 31; i++)
                {
                    // Each entry is a bitmask over layers, with bit n meaning "collides with layer
                    // n". -1 has all 32 bits set, so that layer hits every layer.
                    Physics2D.SetLayerCollisionMask(i, LayerCollisionMasks[i]);
                }
            }
        }

        /// <summary>
        /// Constants related to Environments
        /// </summary>
        public static class Environments
        {
            public const int Length = 12;
        }

        /// <summary>
        /// Constants related to Layers Test
        /// </summary>
        public static class LayersTest
        {
            /// <summary>
            /// These are layer indices, not masks; build a mask with 1 &lt;&lt; Floor.
            /// </summary>
            public const int Floor = 8;
            public const int Wall = 9;
            public const int Player = 18;
            public const int NPC = 19;
            public const int plyObject = 20;
            public const int plyItem = 21;
            public const int plyTrigger = 22;
        }

        /// <summary>
        /// Constants related to Resources
        /// </summary>
        public static class Resources
        {
            /// <summary>
            /// The trailing slash lets a prefab name be appended directly, e.g. Letters + "A" gives
            /// "Prefabs/Letters/A".
            /// </summary>
            public const string Letters = "Prefabs/Letters/";
            public const string Numbers = "Prefabs/Numbers/";
        }

        /// <summary>
        /// Constants related to Scene Names
        /// </summary>
        public static class SceneNames
        {
            /// <summary>
            /// These strings must match the scene names exactly, since they are used as names
            /// rather than build indices.
            /// </summary>
            public const string TitleMenu = "ABC_Main_Menu";
            public const string SelectionMenu = "ABC_Selection_Menu";
            public const string Game = "ABC_Game";
        }

        /// <summary>
        /// Constants related to SortingLayers
        /// </summary>
        public static class SortingLayers
        {
            /// <summary>
            /// These are sorting layer IDs, not sort orders; their values say nothing about draw
            /// order.
            /// </summary>
            public const int Background = 549174887;
            public const int Default = 0;
            public const int Foreground = -1299175653;
            public const int Effects = 66935395;
        }
    }
}
