namespace CR.Managers
{
    /// <summary>
    /// The screens of the Roadworks app that analytics tells apart; the name is the screen class.
    /// </summary>
    public enum ScreenTypeRoadworks
    {
        main_menu_screen,
        road_screen,
        city_screen,
        minigame_screen,
        for_parents_screen,
        get_full_version_screen
    }
}
