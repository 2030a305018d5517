namespace CR.Managers
{
    /// <summary>
    /// How a timed analytics event ended: the player finished it or returned out of it.
    /// </summary>
    public enum LogEventCallback
    {
        Finished,
        Return
    }
}
