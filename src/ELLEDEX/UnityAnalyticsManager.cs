/*
 * Measures how long the app has been running and reports app_start and app_quit custom events to
 * Unity Analytics. Update adds each frame's Time.deltaTime to the timer; Event_AppQuit sends it
 * only when more than 1.3 seconds have passed and resets it either way. OnAwake stores the first
 * instance in the static tracker.
 */
using UnityEngine;
using UnityEngine.Analytics;

using System.Collections.Generic;


namespace ELLEDEX
{
    public class UnityAnalyticsManager : Singleton<UnityAnalyticsManager>
    {
        [HideInInspector] public float      timeSinceAppStart;

        /// <summary>
        /// Set by OnAwake only while still null, so it keeps the first instance that woke.
        /// </summary>
        public static UnityAnalyticsManager tracker;

        [HideInInspector] public string     currentAppName = string.Empty;

        protected override void OnAwake()
        {
            if (tracker == null)
            {
                tracker = GetComponent<UnityAnalyticsManager>();
            }
        }

        void Update()
        {
            // Update the times only if the app is focused (paused)
            // Use Unity Analytics functions to track when you need instead focus.
            timeSinceAppStart += Time.deltaTime;
        }

        #region CUSTOM APP EVENTS
        public void Event_AppStart(string appName)
        {
            Debug.LogWarning("UNITY ANALYTICS :::: app_start (" + appName + ")");

            AnalyticsEvent.Custom("app_start", new Dictionary<string, object>
                {
                    { "name", appName}
                }
            );
        }

        /// <summary>
        /// A quit at 1.0 seconds sends nothing, but the timer still returns to 0, so the next
        /// measurement starts fresh.
        /// </summary>
        public void Event_AppQuit(string appName, string appState = "none")
        {
            if (timeSinceAppStart > 1.3f)
            {
                Debug.LogWarning("UNITY ANALYTICS :::: app_quit (" + appName + ", " + timeSinceAppStart + ", " + appState + ")");
                AnalyticsEvent.Custom("app_quit", new Dictionary<string, object>
                    {
                        { "name", appName},
                        { "time_elapsed", timeSinceAppStart },
                        { "app_state", appState}
                    }
                );
            }
            // Reset the timers:
            timeSinceAppStart = 0;
        }
        #endregion
    }
}
