/// <summary>
/// Routes messages to the NotImplemented filter through ConsoleProDebug.LogToFilter.
/// </summary>
public static class NotImplementedLogs {
    public static void Log(string message)
    {
        ConsoleProDebug.LogToFilter(message, "NotImplemented");
    }
}
