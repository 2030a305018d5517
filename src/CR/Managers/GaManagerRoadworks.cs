/*
 * Sends gameplay analytics to Firebase and to a Google Analytics tracker, and times gameplay spans
 * with EventWithTimer objects. Three single slots (road level, game mode, minigame) and a list of
 * deletable timers advance each frame in Update. Ending an event logs its elapsed seconds and how
 * it ended, then nulls the slot. Starting a level or mode, or changing screen, first flushes and
 * clears the deletable list. Every tracker call sits behind TrackerInit, which returns false, so
 * those calls return early while most Firebase calls still run; SetCurrentScreen's Firebase call
 * is behind the same check. OnDestroy unsubscribes from purchases and ends all open events.
 */
using System;
using System.Collections.Generic;
using ELLEDEX;
using ELLEDEX.IAP;
using ELLEDEX.Interfaces;
using Firebase.Analytics;
using Polyglot;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace CR.Managers
{
    public class GaManagerRoadworks : Singleton<GaManagerRoadworks>, ILocalize
    {
        //GA is running via custom "Tracker" added to the GA SDK.
        // see http://docs.unity3d.com/Manual/RunTimeInitialization.html for why we don't use Awake()
        public ELLEDEX.CustomGoogleAnalyticsV4 GATracker;

        /// <summary>
        /// Flushed as a group by EndDeletableEvents. StartEventInRoad adds to it and EndEventInRoad
        /// removes entries by name.
        /// </summary>
        [SerializeField] private List<EventWithTimer> deletableTimers = new List<EventWithTimer>();
        /// <summary>
        /// Last screen passed to SetCurrentScreen; a repeat of the same name is ignored.
        /// </summary>
        [SerializeField] string currentScreenName = "splash_screen";

        /// <summary>
        /// Single slots: starting a new road level or mode ends the previous one through
        /// EndEventAndStartNewOne.
        /// </summary>
        private EventWithTimer currentRoadLevelEvent;
        private EventWithTimer currentGameModeEvent;
        private EventWithTimer currentMinigameEvent;
        public string currentBuyScreenName = string.Empty;

        /// <summary>
        /// The A/B assignment runs before any logging. LogProductBoughtInfo is subscribed here and
        /// removed in OnDestroy.
        /// </summary>
        private void Start()
        {
            //Check if it is AB TEST Period
            ABTest();


            LogSystemLanguage();
            LogUserDataWhenAnswered();
            IAPManager.OnProductBoughtCallbackProduct += LogProductBoughtInfo;
        }

        private void ABTest()
        {
            //Creation of liste of AB Test Possibility :
            List<DateTime> abTestDateList = new List<DateTime>();

            //New A/B test
            abTestDateList.Add(new DateTime(2017, 11, 07));

            // A random 50/50 pick between "vehicle" and "tool" is stored only when today matches a
            // listed date and nothing was stored before. break stops at the first matching date.
            for (int i = 0; i < abTestDateList.Count; i++)
            {
                if (DateTime.Now.Day == abTestDateList[i].Day)
                {
                    if (DateTime.Now.Month == abTestDateList[i].Month)
                    {
                        if (DateTime.Now.Year == abTestDateList[i].Year)
                        {
                            Debug.Log("Today is a day of AB TEST !");

                            if (!PlayerPrefs.HasKey("vehicle_panel_locked_type"))
                            {
                                // The float overload of Random.Range includes both ends, so the <=
                                // 100 branch takes every value the first branch does not.
                                float random = UnityEngine.Random.Range(0f, 100f);

                                if (random <= 50) //50%
                                {
                                    PlayerPrefs.SetString("vehicle_panel_locked_type", "vehicle");
                                }
                                else if (random <= 100) //50%
                                {
                                    PlayerPrefs.SetString("vehicle_panel_locked_type", "tool");
                                }
                            }
                            break;
                        }
                    }
                }
            }

            // Any stored value is then overwritten with "vehicle", so a device that drew "tool"
            // reads "vehicle" after this runs.
            if (PlayerPrefs.HasKey("vehicle_panel_locked_type"))
            {
                //UI elements are setting weeks ago, we can not set them back, we need to leave the default value for Device A/B 
                PlayerPrefs.SetString("vehicle_panel_locked_type", "vehicle");
            }

            // free_vehicle is rewritten only when the key already exists; a missing key stays
            // missing.
            if (PlayerPrefs.HasKey("free_vehicle"))
            {
                PlayerPrefs.SetString("free_vehicle", "grue");
            }
        }

        void OnDestroy()
        {
            //End Events if possiblles
            EndDeletableEvents();
            Debug.Log("DESTROYING GA ROADWORKS");
            // Deletable timers are flushed first, then every slot is ended as Return. The game
            // mode and road level send the enum's integer; the minigame sends the text
            // "Exit_Game".
            EndEventByReference(ref currentGameModeEvent, LogEventCallback.Return, true);
            EndEventByReference(ref currentRoadLevelEvent, LogEventCallback.Return, true);
            EndEventByReference(ref currentMinigameEvent, LogEventCallback.Return, false);

            IAPManager.OnProductBoughtCallbackProduct -= LogProductBoughtInfo;
        }

        void Update()
        {
            //events.
            if (currentRoadLevelEvent != null && currentRoadLevelEvent.eventName != string.Empty)
            {
                // Time.deltaTime is in seconds, so each timer holds elapsed unpaused seconds. A
                // slot whose name is empty is not advanced.
                currentRoadLevelEvent.UpdateTimer(Time.deltaTime);
            }

            if (currentGameModeEvent != null && currentGameModeEvent.eventName != string.Empty)
            {
                currentGameModeEvent.UpdateTimer(Time.deltaTime);
            }

            if (currentMinigameEvent != null && currentMinigameEvent.eventName != string.Empty)
            {
                currentMinigameEvent.UpdateTimer(Time.deltaTime);
            }

            for (int i = 0; i < deletableTimers.Count; i++)
            {
                deletableTimers[i].UpdateTimer(Time.deltaTime);
            }
        }

        void OnApplicationPause(bool pause)
        {
            // Resuming also calls SetPaused(false) on the road level while a minigame has it
            // paused, because both uses share the one flag in EventWithTimer.
            if (currentRoadLevelEvent != null)
            {
                currentRoadLevelEvent.SetPaused(pause);
            }

            if (currentGameModeEvent != null)
            {
                currentGameModeEvent.SetPaused(pause);
            }

            for (int i = 0; i < deletableTimers.Count; i++)
            {
                if (deletableTimers[i] != null)
                {
                    deletableTimers[i].SetPaused(pause);
                }
            }
        }

        public void OnLocalize()
        {
            // Logs the language again each time OnLocalize is called, as the lowercased
            // SelectedLanguage name, e.g. "english".
            LogSystemLanguage();
        }

        public static void LogProductBoughtInfo(Product p)
        {
            if (!TrackerInit())
            {
                return;
            }

            // Revenue is the localized price converted from decimal to double; tax and shipping
            // are always zero.
            Instance.GATracker.LogTransaction(
                new TransactionHitBuilder()
                .SetTransactionID(p.transactionID)
                .SetAffiliation("Store")
                .SetRevenue((double)p.metadata.localizedPrice)
                .SetTax(0)
                .SetShipping(0)
                .SetCurrencyCode(p.metadata.isoCurrencyCode));
        }

        public static void LogAgeFromUserInfo()
        {
            if (!TrackerInit())
            {
                return;
            }

            // In the editor the value only goes to the console filter, not to the tracker.
            if (!InEditor())
            {
                Instance.GATracker.LogEvent(
                    "user_session",
                    "age",
                    DataManager.UserInfo.Age.ToString(),
                    0);
            }
            else
            {
                ConsoleProDebug.LogToFilter(
                    String.Format("Log Age Event: user_session_age_{0}", DataManager.UserInfo.Age.ToString()),
                    "GoogleAnalytics");
            }
        }

        public static void LogGenderFromUserInfo()
        {
            if (!TrackerInit())
            {
                return;
            }

            if (!InEditor())
            {
                Instance.GATracker.LogEvent(
                    "user_session",
                    "gender",
                    DataManager.UserInfo.Gender.ToString(),
                    0);
            }
            else
            {
                ConsoleProDebug.LogToFilter(
                    String.Format("Log Gender Event: user_session_gender_{0}", DataManager.UserInfo.Gender.ToString()),
                    "GoogleAnalytics");
            }
        }

        public static void LogSystemLanguage()
        {
            if (!TrackerInit())
            {
                return;
            }

            if (InEditor())
            {
                ConsoleProDebug.LogToFilter(
                    string.Format("Log Language Event: system_language_{0}",
                        Localization.Instance.SelectedLanguage.ToString().ToLower()), "GoogleAnalytics");
            }
            else
            {
                Instance.GATracker.LogEvent(
                    "system",
                    "language",
                    Localization.Instance.SelectedLanguage.ToString().ToLower(),
                    0);
            }
        }

        public static void LogUserDataWhenAnswered()
        {
            // If the user has already answered, age and gender are logged at once; otherwise
            // OnAnswered runs when the answer comes in.
            if (DataManager.UserInfo.Answered)
            {
                OnAnswered();
                return;
            }

            DataManager.UserInfo.OnAnswered += OnAnswered;
        }

        static void OnAnswered()
        {
            LogAgeFromUserInfo();
            LogGenderFromUserInfo();
        }

        public static void LogGoogleAnalytics(string action, string label, int value)
        {
            if (!TrackerInit())
            {
                return;
            }

            ConsoleProDebug.LogToFilter("Event: " + "game_" + action + "_" + label + "_" + value, "GoogleAnalytics");

            Instance.GATracker.LogEvent("game", action, label, value);
        }

        /// <summary>
        /// Start an event timer that will be delete it self wheter the level ends or the new level starts. Uses OnDestroy
        /// </summary>
        public static EventWithTimer StartEventInRoad(string name, bool addToDeletableList = true)
        {
            if (Instance == null)
            {
                Init(null);
            }

            // The timer starts at zero, and only entries in deletableTimers are advanced by
            // Update. With addToDeletableList false, nothing here advances it.
            var newEvent = new EventWithTimer(name);

            if (addToDeletableList)
            {
                Instance.deletableTimers.Add(newEvent);
            }

            ConsoleProDebug.LogToFilter("Event: " + newEvent.eventName + "_Started", "GoogleAnalytics");

            return newEvent;
        }

        /// <summary>
        /// End an event timer that will be done each time the new level starts. Uses Ondestroy
        /// </summary>
        /// <param name="name"></param>
        /// <param name="removeFromList"></param>
        public static void EndEventInRoad(string name, bool removeFromList = true)
        {
            if (Instance == null)
            {
                Init(null);
            }

            // Finds the first deletable timer with exactly this name. If none matches, a warning
            // is logged and nothing is sent.
            var eventWithTimer = Instance.FindTimerInListByEventName(name);

            if (eventWithTimer == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(name))
            {
                // Convert.ToInt32 on a float rounds to nearest, with ties going to the even
                // number: 12.5 s logs 12 and 13.5 s logs 14.
                int eventTimer = Convert.ToInt32(eventWithTimer.GetTime());

                ConsoleProDebug.LogToFilter("Event: " + "timer for event is " + eventTimer, "GoogleAnalytics");

                FirebaseAnalytics.LogEvent(name, "Time", eventTimer);
                GaManagerRoadworks.LogGoogleAnalytics(name, "Time", eventTimer);

                // With removeFromList false the timer stays in the list, keeps running, and is
                // logged again at the next flush.
                if (removeFromList)
                {
                    // The second lookup returns the same first match, so that exact timer is
                    // removed.
                    Instance.deletableTimers.Remove(Instance.FindTimerInListByEventName(name));
                }
            }
        }

        public static void StartRoadLevel(string nameOfNewLevel, LogEventCallback callbackLog)
        {
            if (Instance == null)
            {
                Init(null);
            }

            if (Instance != null)
            {
                // Open deletable timers are logged and cleared before the level changes, so none
                // of them spans two levels.
                EndDeletableEvents();
                EndEventAndStartNewOne(ref Instance.currentRoadLevelEvent, nameOfNewLevel, callbackLog, true);
            }
        }

        public static void EndRoadLevel(LogEventCallback callbackLog, bool logAsInt = true)
        {
            // Unlike the Start methods, this calls no Init; with no instance nothing is logged.
            if (Instance != null)
            {
                EndDeletableEvents();
                EndEventByReference(ref Instance.currentRoadLevelEvent, callbackLog, logAsInt);
            }
        }

        //current mode
        public static void StartRoadMode(bool isCity, LogEventCallback callbackLog)
        {
            if (Instance == null)
            {
                Init(null);
            }

            if (Instance != null)
            {
                EndDeletableEvents();

                // isCity true gives "game_mode_city" and false gives "game_mode_road".
                string nameEvent = isCity ? "game_mode_city" : "game_mode_road";

                EndEventAndStartNewOne(ref Instance.currentGameModeEvent, nameEvent, callbackLog, true);
                ConsoleProDebug.LogToFilter(
                    "Event: " + Instance.currentGameModeEvent.eventName + "_Started",
                    "GoogleAnalytics");
            }
        }

        public static void EndRoadMode(LogEventCallback callbackLog, bool logAsInt = true)
        {
            if (Instance != null)
            {
                EndDeletableEvents();

                if (Instance.currentGameModeEvent != null)
                {
                    ConsoleProDebug.LogToFilter(
                        "Event: " + Instance.currentGameModeEvent + ": Time_" +
                        Instance.currentGameModeEvent.GetTime().ToString(),
                        "GoogleAnalytics");
                }

                EndEventByReference(ref Instance.currentGameModeEvent, callbackLog, logAsInt);
            }
        }

        //mineigame
        public static void StartMinigameLevel(string minigameName, bool pauseRoadLevel = true)
        {
            if (Instance == null)
            {
                Init(null);
            }

            if (Instance != null)
            {
                // The slot is replaced directly, so a minigame that was never ended is dropped
                // without being logged.
                Instance.currentMinigameEvent = new EventWithTimer(minigameName);

                ConsoleProDebug.LogToFilter("Event: " + minigameName + "_Started", "GoogleAnalytics");

                // With pauseRoadLevel false, the road timer keeps running through the minigame.
                if (pauseRoadLevel && Instance.currentRoadLevelEvent != null)
                {
                    Instance.currentRoadLevelEvent.SetPaused(true);
                }
            }
        }

        public static void EndMinigameLevel(LogEventCallback callbackType, bool logAsInt = false)
        {
            if (Instance == null)
            {
                Init(null);
            }

            if (Instance != null && Instance.currentMinigameEvent != null)
            {
                int eventTimer = Convert.ToInt32(Instance.currentMinigameEvent.GetTime());

                // logAsInt true sends the enum's integer. false sends its name as it is, without
                // the Return-to-"Exit_Game" mapping that EndEventByReference applies.
                Parameter endParam = logAsInt
                    ? new Parameter("Ended", (int)callbackType)
                    : new Parameter("Ended", callbackType.ToString());

                Parameter[] eventParams =
                {
                    new Parameter("Time", eventTimer),
                    endParam
                };

                if (!string.IsNullOrEmpty(Instance.currentMinigameEvent.eventName))
                {
                    FirebaseAnalytics.LogEvent(Instance.currentMinigameEvent.eventName, eventParams);
                    GaManagerRoadworks.LogGoogleAnalytics(Instance.currentMinigameEvent.eventName, "Time", eventTimer);
                    GaManagerRoadworks.LogGoogleAnalytics(Instance.currentMinigameEvent.eventName, "Ended" + "_" + callbackType.ToString(), 0);
                }

                Instance.currentMinigameEvent = null;

                // The road level is resumed even when StartMinigameLevel did not pause it.
                if (Instance.currentRoadLevelEvent != null)
                {
                    Instance.currentRoadLevelEvent.SetPaused(false);
                }
            }
        }

        public static void LogSelectedObject(string sceneName, string objectName)
        {
            FirebaseAnalytics.LogEvent("selected_object", "object", objectName);
            GaManagerRoadworks.LogGoogleAnalytics("selected_object", objectName, 0);
        }

        public static void SetCurrentScreen(string screenName, ScreenTypeRoadworks screenType)
        {
            if (!TrackerInit())
            {
                return;
            }

            // A repeated screen name is ignored, so deletable timers are flushed only on a real
            // screen change.
            if (Instance != null && Instance.currentScreenName != screenName)
            {
                EndDeletableEvents();
                FirebaseAnalytics.SetCurrentScreen(screenName, screenType.ToString());
                Instance.GATracker.LogScreen(screenName);
                Instance.currentScreenName = screenName;
            }
        }

        static bool InEditor()
        {
            return Application.isEditor;
        }

        static bool TrackerInit()
        {
            ConsoleProDebug.LogToFilter("GA Analytics desactivated for the moment", "NotImplemented");
            // Returning false stops every caller that checks it before any of its logging.
            return false;
        }

        #region OTHERS
        private static void EndEventAndStartNewOne(ref EventWithTimer trackedEvent, string newEventName, LogEventCallback previousEventCallbackLog, bool logAsInt)
        {
            // The previous event is ended with the callback given for it before the slot is
            // overwritten; an empty slot is just started.
            if (trackedEvent != null)
            {
                EndEventByReference(ref trackedEvent, previousEventCallbackLog, logAsInt);
            }

            StartEventByReference(ref trackedEvent, newEventName);
        }

        private static void StartEventByReference(ref EventWithTimer eventWithTimer, string eventName)
        {
            // Assigning through ref replaces the caller's field, e.g.
            // Instance.currentRoadLevelEvent.
            eventWithTimer = new EventWithTimer(eventName);
            DebugManager.Log(eventName + "_Started");
        }

        private static void EndEventByReference(ref EventWithTimer eventWithTimer, LogEventCallback callbackLog, bool logAsInt)
        {
            if (Instance == null || eventWithTimer == null)
            {
                return;
            }

            var endParam = new Parameter("Ended", "null");
            // Return first maps to "Return" and is then replaced by "Exit_Game" just below. The
            // final text is "Exit_Game" for Return and "Finished" for every other value.
            string callbackLogString = callbackLog.ToString().Equals(LogEventCallback.Return.ToString())
                ? "Return"
                : "Finished";

            if (callbackLog.ToString().Equals(LogEventCallback.Return.ToString()))
            {
                callbackLogString = "Exit_Game";
            }

            int eventTimer = Convert.ToInt32(eventWithTimer.GetTime());

            if (logAsInt)
            {
                endParam = new Parameter("Ended", (int)callbackLog);
            }
            else
            {
                endParam = new Parameter("Ended", callbackLogString);
            }

            Parameter[] eventParams =
            {
                new Parameter("Time", eventTimer),
                endParam
            };

            // An event with an empty name is dropped without logging, but its slot is still
            // cleared below.
            if (!string.IsNullOrEmpty(eventWithTimer.eventName))
            {
                FirebaseAnalytics.LogEvent(eventWithTimer.eventName, eventParams);
                GaManagerRoadworks.LogGoogleAnalytics(eventWithTimer.eventName, "Time", eventTimer);
                GaManagerRoadworks.LogGoogleAnalytics(eventWithTimer.eventName, "Ended" + "_" + callbackLogString, 0);
                ConsoleProDebug.LogToFilter("Event: " + eventWithTimer.eventName + "_" + "Time" + "_" + eventTimer, "GoogleAnalytics");
            }

            // Nulling through ref makes a second End on the same slot do nothing.
            eventWithTimer = null;
        }

        private static void EndDeletableEvents()
        {
            if (Instance == null)
            {
                return;
            }

            // Each named timer logs only its time, with no Ended parameter. The whole list, null
            // entries included, is cleared afterward.
            foreach (EventWithTimer eventWithTimer in Instance.deletableTimers)
            {
                if (eventWithTimer != null && !string.IsNullOrEmpty(eventWithTimer.eventName))
                {
                    int eventTimer = Convert.ToInt32(eventWithTimer.GetTime());
                    FirebaseAnalytics.LogEvent(eventWithTimer.eventName, "Time", eventTimer);
                    GaManagerRoadworks.LogGoogleAnalytics(eventWithTimer.eventName, "Time", eventTimer);
                    ConsoleProDebug.LogToFilter("Event: " + eventWithTimer.eventName + "_" + "Time" + "_" + eventTimer, "GoogleAnalytics");
                }
            }

            Instance.deletableTimers.Clear();
        }

        private EventWithTimer FindTimerInListByEventName(string eventName)
        {
            for (int i = 0; i < deletableTimers.Count; i++)
            {
                // Entries and their names must be non-null here, since Equals is called on the
                // stored name.
                if (Instance.deletableTimers[i].eventName.Equals(eventName))
                {
                    return Instance.deletableTimers[i];
                }
            }

            Debug.LogWarning("Event name not found, returning null");
            return null;
        }
        #endregion OTHERS
    }

    /// <summary>
    /// Adds up the seconds passed to UpdateTimer while not paused. It never advances on its own, so
    /// its owner must call UpdateTimer each frame.
    /// </summary>
    public class EventWithTimer
    {
        [SerializeField]
        private float timer = 0;
        [SerializeField]
        private bool paused = false;
        public string eventName = string.Empty;

        public EventWithTimer(string eventName)
        {
            this.eventName = eventName;
            timer = 0;
            paused = false;
        }

        /// <summary>
        /// The same flag serves app pause and minigame pause, so the last SetPaused call decides.
        /// </summary>
        public void SetPaused(bool paused)
        {
            this.paused = paused;
        }

        public void UpdateTimer(float deltaTime)
        {
            if (!paused)
            {
                timer += deltaTime;
            }
        }

        /// <summary>
        /// Returns seconds as a float; callers round it with Convert.ToInt32 before logging.
        /// </summary>
        public float GetTime()
        {
            return timer;
        }
    }
}
