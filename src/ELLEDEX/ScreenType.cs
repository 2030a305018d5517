namespace ELLEDEX
{
    /// <summary>
    /// The screens analytics tells apart; the names go into the event labels.
    /// </summary>
    public enum ScreenType
    {
        NULL,
        splash_screen,
        main_menu_screen,
        map_screen,
        paintshop_screen,
        minigame_screen,
        loading_screen,
        other_screen,
        for_parents_screen,
        other_games_screen,
        get_full_version_screen,
        calculator_screen,
        like_screen
    }

    /// <summary>
    /// Console filters passed to ConsoleProDebug.LogToFilter.
    /// </summary>
    public static class LogFilters
    {
        public const string Player = "Player";
        public const string Localization = "Localization";
        public const string NotImplemented = "NotImplemented";
    }
}
