// Stand-in for the Google Analytics v4 plug-in's tracker component, GoogleAnalyticsV4: the analytics service can't be
// had, so each hit is logged to the console.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string bundleVersion;

    public void StartSession()
    {
        Debug.Log("[GoogleAnalytics] session start (" + bundleVersion + ")");
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value = 0)
    {
        Debug.Log("[GoogleAnalytics] event " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
    }

    public void LogScreen(string title)
    {
        Debug.Log("[GoogleAnalytics] screen " + title);
    }

    public void LogTransaction(TransactionHitBuilder builder)
    {
        Debug.Log("[GoogleAnalytics] transaction " + builder.GetTransactionID() + " " + builder.GetRevenue() + " " + builder.GetCurrencyCode());
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        Debug.Log("[GoogleAnalytics] exception " + exceptionDescription + " fatal=" + isFatal);
    }
}
