namespace RENVOZO
{
    /// <summary>
    /// The ways a puzzle is played: Swap exchanges pieces on the board, the others drop pieces from
    /// the deck onto the board.
    /// </summary>
    public enum GameMode
    {
        Jigsaw,
        Shapes,
        Shattered,
        Swap
    }
}
