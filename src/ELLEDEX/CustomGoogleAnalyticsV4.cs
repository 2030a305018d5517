namespace ELLEDEX
{
    /// <summary>
    /// The app's Google Analytics tracker: the plug-in's GoogleAnalyticsV4 component, found by
    /// GAManager among its children.
    /// </summary>
    public class CustomGoogleAnalyticsV4 : GoogleAnalyticsV4
    {
    }
}
