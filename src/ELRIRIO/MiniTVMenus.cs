namespace ELRIRIO
{
    /// <summary>
    /// The mini TV's tabs.
    /// </summary>
    public enum MiniTVMenus
    {
        Videos,
        Music,
        Downloaded
    }
}
