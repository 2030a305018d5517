namespace RENVOZO
{
    /// <summary>
    /// Unity serializes these by index, so reordering them changes saved values.
    /// </summary>
    public enum GameDifficulty
    {
        Easy,
        Medium,
        Hard
    }
}
