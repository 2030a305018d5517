using ELLEDEX;

namespace CU.Manager
{
    /// <summary>
    /// The underwater app's analytics events, logged through GAManager as custom events.
    /// </summary>
    public static class GAManagerUnderwater
    {
        private const string kCategory = "underwater";

        public static void LogPrimaryAnimation(string mapId, string animationId)
        {
            GAManager.LogCustomEvent(kCategory, "primary_animation_" + mapId, animationId);
        }

        public static void LogMapEvent(string mapCode, string action, int value)
        {
            // For example, mapCode "summer", action "open" and value 3 give the action
            // "summer_open", the label "summer" and the value 3.
            GAManager.LogCustomEvent(kCategory, mapCode + "_" + action, mapCode, value);
        }

        public static void LogMapCollectedStars(string mapCode, int stars)
        {
            GAManager.LogCustomEvent(kCategory, mapCode + "_collected_stars", mapCode, stars);
        }

        public static void LogTitleScreenClick(string label)
        {
            GAManager.LogCustomEvent(kCategory, "title_screen_click", label);
        }

        public static void LogPaintshopEvent(string action, string label)
        {
            GAManager.LogCustomEvent(kCategory, "paintshop_" + action, label);
        }

        /// <summary>
        /// "Underwater_Winter_Map" gives "winter_map"; other names are only lowered.
        /// </summary>
        public static string SceneActionNameFromSceneName(string sceneName)
        {
            // Replace drops every occurrence of the prefix, not only a leading one. The match is
            // case-sensitive, because lowering comes after it.
            return sceneName.Replace(ELLEDEX.Constants.Apps.Underwater + "_", string.Empty).ToLowerInvariant();
        }

        /// <summary>
        /// "main_menu_screen" gives "main_menu".
        /// </summary>
        public static string ScreenTypeToScreenLogName(ScreenType screenType)
        {
            // Every "_screen" in the enum name is removed, not only a trailing one. The case stays
            // as the enum has it.
            return screenType.ToString().Replace("_screen", string.Empty);
        }
    }
}
