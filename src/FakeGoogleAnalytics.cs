using UnityEngine;

/// <summary>
/// Keeps the analytics call surface. Every method does nothing, so callers need no platform checks.
/// </summary>
public class FakeGoogleAnalytics : MonoBehaviour
{
    public string bundleVersion;

    public void StartSession()
    {
        // do nothing. IOS plugin removed
    }

    internal void LogEvent(string kUserSession, string info, string kRatio, long ratio)
    {
        //do nothing. IOS plugin removed
    }

    internal void LogScreen(string v)
    {
        //do nothing. IOS plugin removed
    }

    internal void LogException(string exception, bool isFatal)
    {
        //do nothing. IOS plugin removed
    }
}
