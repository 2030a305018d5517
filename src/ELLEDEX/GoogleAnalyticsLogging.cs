namespace ELLEDEX
{
    /// <summary>
    /// Hears GAManager's screen and start/return events to log them for its own app.
    /// </summary>
    public interface IGoogleAnalyticsLogger
    {
        void OnSceneLoadedSetCurrentScenePlusLogs(string sceneName);
        void BeforeSceneLoadedLogs(string sceneName);
        void LogStartEvent(string actionName, bool isPanel, bool useScreenName);
        void LogReturnEvent(string actionName, bool isPanel, bool useScreenName);
        void OnCurrentScreenChanged(ScreenType screen);
        void LogCurrentScreen();
    }
}
