using UnityEngine;

namespace CR.Constants
{
    /// <summary>
    /// Layers of the Roadworks app and the 2D collision matrix its boot applies.
    /// </summary>
    public static class Layers
    {
        // Unity predefined layers
        public const int Default = 0;
        public const int TransparentFX = 1;
        public const int Ignore_Raycast = 2;
        public const int Water = 4;
        public const int UI = 5;

        /// <summary>
        /// What each layer collides with, one entry per layer (bit n set: collides with layer n).
        /// All layers collide with all layers.
        /// </summary>
        public static readonly int[] LayerCollisionMasks = new int[]
        {
            -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
            -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
            -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
            -1, -1,
        };

        public static void SetCollisionMatrixFromConstants()
        {
            for (int i = 0; i < LayerCollisionMasks.Length; i++)
            {
                Physics2D.SetLayerCollisionMask(i, LayerCollisionMasks[i]);
            }
        }
    }
}
