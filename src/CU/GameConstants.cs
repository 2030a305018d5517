namespace CU
{
    public static class GameConstants
    {
        /// <summary>
        /// The physics layers of the maps: the player, a creature's tap trigger (its passive
        /// animation), the zone that counts down to its primary animation and the box that rearms it.
        /// </summary>
        public enum Layers
        {
            PLAYER = 8,
            ACTIVE_ANIMATION_TRIGGER = 9,
            ACTIVE_ANIMATION_ZONE = 10,
            ACTIVE_ANIMATION_EXIT_TRIGGER = 12
        }
    }
}
