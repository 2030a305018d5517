/*
 * Sends analytics through a CustomGoogleAnalyticsV4 tracker in player builds, and writes the same
 * events to a console filter in the editor. Most static log methods return early unless
 * TrackerInit sees both the singleton and its tracker. Screen tracking runs through the
 * CurrentScreen setter: OnScreenChanged updates the scene-level and log-level screens, then logs
 * the time spent on the previous screen and fans the new screen out to the registered
 * IGoogleAnalyticsLogger list. m_currentScreenTime grows in Update and is zeroed after each logged
 * interval. Start subscribes to the ScenesManager scene hooks and to IAP purchases; scene unloads
 * force the loading screen.
 */
using System;
using System.Collections.Generic;
using JALRITO.Managers;
using ELLEDEX.Interfaces;
using Polyglot;

using UnityEngine;
using UnityEngine.Events;

namespace ELLEDEX
{
    public class GAManager : Singleton<GAManager>, ILocalize
    {
        /// <summary>
        /// Filled from child components by OnAwake or the Tracker getter when left unassigned.
        /// TrackerInit reads this field and not the getter, so logging stays off while it is null.
        /// </summary>
        [SerializeField] private CustomGoogleAnalyticsV4 tracker;
       
        /// <summary>
        /// Backing field of CurrentScreen, written only through its setter so that every change
        /// runs OnScreenChanged.
        /// </summary>
        [SerializeField] private ScreenType m_currentScreen;
        /// <summary>
        /// Set only for the four scene-level screens in OnScreenChanged, and seeded in Start.
        /// SetCurrentScreenSameAsSceneScreen returns to it.
        /// </summary>
        public ScreenType CurrentSceneScreen;  
        /// <summary>
        /// Follows scene-level screens and also the overlay screens (for parents, other games,
        /// loading). It supplies the per-screen suffix of panel events.
        /// </summary>
        public ScreenType CurrentScreenForLogs;

        /// <summary>
        /// Holds the previous CurrentScreen, because the setter copies the old value here before
        /// overwriting it. LogScreenTime skips logging while this is splash_screen.
        /// </summary>
        public ScreenType LastScreen;
        
        /// <summary>
        /// The screen whose time is still pending. OnScreenChanged compares it with
        /// CurrentScreenForLogs to decide whether a time event is due.
        /// </summary>
        [SerializeField] private ScreenType m_lastScreenForLogs;
        
        /// <summary>
        /// Event categories, and also the two values GetIsGameOrPanelFromScreenType can return.
        /// </summary>
        public const string kGame = "game";
        public const string kPanels = "panels";

        /// <summary>
        /// Receives scene, screen and start/return callbacks. AddListener fills it and
        /// RemoveListener empties it.
        /// </summary>
        public List<IGoogleAnalyticsLogger> loggers = new List<IGoogleAnalyticsLogger>();
        
        
        public bool screenChanged = true;
        /// <summary>
        /// Seconds since the last reset. Update adds deltaTime, and LogScreenTime and
        /// ResetPanelTime set it back to zero.
        /// </summary>
        private float m_currentScreenTime;
        
        /// <summary>
        /// Copied into the tracker in OnAwake, so it has to be set before this component wakes.
        /// </summary>
        [Header("States")]
        public static string bundleVersion = string.Empty;

        /// <summary>
        /// Inspector toggle: the next Update prints each logger once and clears it again.
        /// </summary>
        [Header("Editor")]
        public bool logListeners;

        /// <summary>
        /// Invoked from Start, after StartSession in player builds.
        /// </summary>
        public static UnityAction OnTrackerInitialized;
        public bool trackerInitialized;
        
        /// <summary>
        /// While true, LogScreenTime skips logging. It is cleared by the first LogScreenTime call
        /// made while CurrentScreenForLogs is not splash_screen.
        /// </summary>
        private bool m_isFirstSceneLoadInGame = true;
        /// <summary>
        /// Calls Init when no instance exists and checks again, returning null if there is still
        /// none. A missing tracker is looked up among the instance's children.
        /// </summary>
        public static CustomGoogleAnalyticsV4 Tracker
        {
            get
            {
                if(Instance == null)
                {
                    Init();
                }

                if(Instance == null)
                {
                    return null;
                }

                if (Instance.tracker == null)
                {
                    Instance.tracker = Instance.GetComponentInChildren<CustomGoogleAnalyticsV4>();
                }

                return Instance.tracker;
            }
        }

        public ScreenType CurrentScreen
        {

            get => m_currentScreen;

            // LastScreen must take the old value before it is overwritten, and OnScreenChanged
            // must run after the assignment because it reads the new value.
            private set
            {
                LastScreen = m_currentScreen;
                m_currentScreen = value;
                
                OnScreenChanged();
            }
        }

        protected override void OnAwake()
        {
            // Stays false until Start finishes.
            trackerInitialized = false;
            
            if (tracker == null)
            {
                tracker = GetComponentInChildren<CustomGoogleAnalyticsV4>();
            }

            if(Tracker != null)
            {
                Tracker.bundleVersion = bundleVersion; 
            }
        }

        void Start()
        {
            // A session is started only outside the editor.
            if (!InEditor())
            {
                Tracker.StartSession();
            }

            if (OnTrackerInitialized != null)
            {
                OnTrackerInitialized.Invoke();
            }

            // Only the singleton instance subscribes to scene events, so another copy's Start adds
            // no second set of handlers. CurrentSceneScreen starts from whatever the serialized
            // current screen holds.
            if(Instance != null && Instance.Equals(this))
            {
                CurrentSceneScreen = CurrentScreen;
                ScenesManager.OnBeforeSceneUnloaded += BeforeSceneLoadedLogs;
                ScenesManager.OnSceneLoaded += OnSceneLoadedSetCurrentScenePlusLogs;   
            }

            // Timing state is reset so the first screen counts from here.
            m_currentScreenTime = 0f;
            m_isFirstSceneLoadInGame = true;
            screenChanged = true;

            trackerInitialized = true;
            
            LogSystemLanguage();
            LogUserData();
            
            // Each purchase is logged as a transaction. The matching unsubscribe is in OnDestroy.
            ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackProduct += LogProductBoughtInfo; 
        }

        private void OnDestroy()
        {
            ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackProduct -= LogProductBoughtInfo; 
        }

        void Update()
        {
            m_currentScreenTime += Time.deltaTime;

            if(logListeners)
            {
                for (int i = 0; i < loggers.Count; i++)
                {
                    Debug.Log(loggers[i].ToString());
                }
                logListeners = false;
            }
        }

        /// <summary>
        /// Passes the new scene name on to every registered logger.
        /// </summary>
        private void OnSceneLoadedSetCurrentScenePlusLogs(string sceneName)
        {
            for (int i = 0; i < loggers.Count; i++)
            {
                loggers[i].OnSceneLoadedSetCurrentScenePlusLogs(sceneName);
            }
        }

        /// <summary>
        /// Loggers see the leaving scene first, then the screen switches to loading_screen. Through
        /// the setter this logs the previous screen's time; for example, from map_screen it calls
        /// LogScreenTime("map_screen", true) and zeroes the timer.
        /// </summary>
        private void BeforeSceneLoadedLogs(string sceneName)
        {
            for (int i = 0; i < loggers.Count; i++)
            {
                loggers[i].BeforeSceneLoadedLogs(sceneName);
            }

            CurrentScreen = ScreenType.loading_screen;
        }

        public float GetCurrentScreenTime()
        {
            return m_currentScreenTime;
        }

        public static void LogAgeFromUserInfo()
        {
            if(!TrackerInit())
            {
                return;
            }

            if (!InEditor())
            {
                Tracker.LogEvent("user_session", "age", DataManager.UserInfo.Age.ToString());
            }
        }

        public static void LogGenderFromUserInfo()
        {
            if(!TrackerInit())
            {
                return;
            }

            if (!InEditor())
            {
                Tracker.LogEvent("user_session", "gender", DataManager.UserInfo.Gender.ToString());
            }
        }

        /// <summary>
        /// Does not check TrackerInit and uses the Tracker getter directly. It is called from Start
        /// and again from OnLocalize, sending the selected language's enum name in lower case.
        /// </summary>
        public static void LogSystemLanguage()
        {
            if (InEditor())
            {
                ConsoleProDebug.LogToFilter($"Log Language Event: system_language_{Localization.Instance.SelectedLanguage.ToString().ToLower()}", "GoogleAnalytics");
            }
            else
            {
                Tracker.LogEvent("system", "language", Localization.Instance.SelectedLanguage.ToString().ToLower());
            }
        }

        /// <summary>
        /// If the user has not answered yet, OnAnswered is hooked to UserInfo.OnAnswered, so age
        /// and gender are logged once the answer arrives.
        /// </summary>
        public static void LogUserData()
        {
            if (DataManager.UserInfo.Answered)
            {
                OnAnswered();
            }
            else
            {
                DataManager.UserInfo.OnAnswered += OnAnswered;
            }
        }

        private static void OnAnswered()
        {
            LogAgeFromUserInfo();
            LogGenderFromUserInfo();

            ConsoleProDebug.LogToFilter("Logged User Info. Age: " + DataManager.UserInfo.Age, "GoogleAnalytics");
        }


        /// <summary>
        /// In the editor only a console line is written. The value defaults to 0.
        /// </summary>
        public static void LogCustomEvent(string category, string action, string label, int value = 0)
        {
            if(!TrackerInit())
            {
                return;
            }

            if (!InEditor())
            {
                Tracker.LogEvent(category, action, label, value);
            }
            else
            {
                ConsoleProDebug.LogToFilter($"Log Custom Event. Category: {category} - Action: {action} - Label: {label}  - value: {value}" , "GoogleAnalytics");
            }
        }
        
        /// <summary>
        /// When no instance exists yet, the add waits for the OnInitializedSingleton callback,
        /// which adds without the Contains check. Otherwise a logger already in the list is not
        /// added twice.
        /// </summary>
        public static void AddListener(IGoogleAnalyticsLogger logger)
        {
            if(Instance == null)
            {
                OnInitializedSingleton += () =>
                {
                    Instance.loggers.Add(logger);
                };
            }
            else if(!Instance.loggers.Contains(logger))
            {
                Instance.loggers.Add(logger);   
            }
        }

        /// <summary>
        /// Does nothing if there is no instance or the logger is not in the list.
        /// </summary>
        public static void RemoveListener(IGoogleAnalyticsLogger logger)
        {
            if(Instance != null && Instance.loggers.Contains(logger))
            {
                Instance.loggers.Remove(logger);
            }
        }

        /// <summary>
        /// An empty or null actionName is ignored; each logger decides what to send.
        /// </summary>
        public static void LogStartEvent(string actionName, bool isPanel, bool useScreenName)
        {
            if (!TrackerInit() || String.IsNullOrEmpty(actionName))
            {
                return;
            }

            for (int i = 0; i < Instance.loggers.Count; i++)
            {
                Instance.loggers[i].LogStartEvent(actionName, isPanel, useScreenName);
            }
        }

        public static void LogReturnEvent(string actionName, bool isPanel, bool useScreenName)
        {
            if (!TrackerInit() || String.IsNullOrEmpty(actionName))
            {
                return;
            }

            for (int i = 0; i < Instance.loggers.Count; i++)
            {
                Instance.loggers[i].LogReturnEvent(actionName, isPanel, useScreenName);
            }
        }


        public static void LogScreenTime(string screenToLog, bool isGame = false)
        {
            // The loading screen's own time is not logged, so it keeps adding to the screen that
            // follows.
            if(!TrackerInit() || screenToLog.Equals(ScreenType.loading_screen.ToString())) { return; }

            // The call returns without resetting the timer when the previous or current screen is
            // splash, or on the first scene load, so that time carries into the next logged
            // screen. Example: on splash to main_menu, LastScreen is splash, so it returns;
            // because CurrentScreenForLogs is now main_menu_screen, the flag clears.
            if (!TrackerInit() || Instance.LastScreen.Equals(ScreenType.splash_screen) || Instance.CurrentScreenForLogs.Equals(ScreenType.splash_screen) || Instance.m_isFirstSceneLoadInGame)
            {
                if (!Instance.CurrentScreenForLogs.Equals(ScreenType.splash_screen))
                {
                    Instance.m_isFirstSceneLoadInGame = false;
                }

                return;
            }

            // A game screen sends one event labelled time_screen. A panel sends time_screen_all,
            // plus a second event whose label ends with CurrentSceneScreen, such as
            // time_screen_map_screen, when CurrentScreenForLogs is not NULL.
            if (isGame)
            {
                if (!InEditor())
                {
                    // Convert.ToInt32 rounds half to even, so 2.5 s is sent as 2 and 3.5 s as 4.
                    // The editor branch prints the raw float.
                    Tracker.LogEvent(kGame, screenToLog, "time_screen",
                        Convert.ToInt32(Instance.m_currentScreenTime));   
                }
                else
                {
                    ConsoleProDebug.LogToFilter("Log Time Event: " +
                                                $"{kGame}_{screenToLog}_{"time_screen"}_value_{Instance.m_currentScreenTime}",
                        "GoogleAnalytics");
                }
            }
            else
            {
                if (!InEditor())
                {
                    int value = Convert.ToInt32(Instance.m_currentScreenTime);
                    
                    Tracker.LogEvent(kPanels, screenToLog, "time_screen_all", value);

                    if (Instance.CurrentScreenForLogs != ScreenType.NULL)
                    {
                        Tracker.LogEvent(kPanels, screenToLog, "time_screen_" + Instance.CurrentSceneScreen, value);
                    }
                }
                else
                {
                    ConsoleProDebug.LogToFilter("Log Time Event: " +
                                                $"{kPanels}_{screenToLog}_{"time_screen_all"}_value_{Instance.m_currentScreenTime}",
                        "GoogleAnalytics");
                }
            }

            // Only a logged interval zeroes the timer.
            Instance.m_currentScreenTime = 0f;
        }

        /// <summary>
        /// The setter runs first and may log the previous screen's time. The loggers are told about
        /// the new screen afterwards.
        /// </summary>
        public static void SetCurrentScreen(ScreenType currentScreen)
        {
            if(!TrackerInit())
            {
                return;
            }

            Instance.CurrentScreen = currentScreen;
            for (int i = 0; i < Instance.loggers.Count; i++)
            {
                Instance.loggers[i].OnCurrentScreenChanged(Instance.CurrentScreen);
            }
        }

        /// <summary>
        /// Nothing is logged while the loading screen is current.
        /// </summary>
        public static void LogCurrentScreen()
        {
            if(!TrackerInit() || Instance.CurrentScreen.Equals(ScreenType.loading_screen))
            {
                return;
            }

            for (int i = 0; i < Instance.loggers.Count; i++)
            {
                Instance.loggers[i].LogCurrentScreen();
            }
        }

        //SPECIFIC LOGS:
        public static void LogLikeEvent(string actionName)
        {
            if(!TrackerInit())
            {
                return;
            }

            // Sends two events when a log screen is known. For example, actionName "star" on
            // map_screen gives labels "star_all" and "star_map_screen".
            if (!InEditor())
            {
                Tracker.LogEvent(kPanels, "like", actionName + "_all");

                if (Instance.CurrentScreenForLogs != ScreenType.NULL)
                {
                    Tracker.LogEvent(kPanels, "like", actionName + "_" + Instance.CurrentScreenForLogs);
                }
            }
            else
            {
                string suffix = Instance.CurrentScreenForLogs != ScreenType.NULL ? ("_" + Instance.CurrentScreenForLogs) : string.Empty; 
                ConsoleProDebug.LogToFilter("Log Like Event: " + $"{kPanels}_{"like"}_{actionName + suffix}", "GoogleAnalytics");
            }
        }

        public static void LogOtherGamesClick(string productId)
        {
            if(!TrackerInit())
            {
                return;
            }

            if (!InEditor())
            {
                Tracker.LogEvent(kPanels, "othergames", "click_" + productId);
            }
            else
            {
                ConsoleProDebug.LogToFilter("Log Other Games Click: " + $"{kPanels}_{"othergames"}_{"click_" + productId}", "GoogleAnalytics");
            }
        }

        public static void LogOtherGamesRedirection(string productId)
        {
            if(!TrackerInit())
            {
                return;
            }

            if (!InEditor())
            {
                Tracker.LogEvent(kPanels, "othergames", "redirect_" + productId);
            }
            else
            {
                ConsoleProDebug.LogToFilter("Log Other Games Redirection: " + $"{kPanels}_{"othergames"}_{"redirect_" + productId}", "GoogleAnalytics");
            }
        }

        public static void LogCalculatorEvent(string eventName)
        {
            if(!TrackerInit())
            {
                return;
            }

            if (!InEditor())
            {
                // Same two-label pattern as the like event, under the "calculator" action.
                Tracker.LogEvent(kPanels, "calculator", eventName + "_all");

                if (Instance.CurrentScreenForLogs != ScreenType.NULL)
                {
                    Tracker.LogEvent(kPanels, "calculator", eventName + "_" + Instance.CurrentScreenForLogs);
                }
            }
            else
            {
                string suffix = Instance.CurrentScreenForLogs != ScreenType.NULL ? ("_" + Instance.CurrentScreenForLogs) : string.Empty; 
                ConsoleProDebug.LogToFilter("Log Calculator Event: " + $"{kPanels}_{"calculator"}_{eventName + suffix}", "GoogleAnalytics");
            }
        }

        public static void LogIAPEvent(string eventName)
        {
            if(!TrackerInit())
            {
                return;
            }

            if (!InEditor())
            {
                // Same two-label pattern, under the "iappanel" action.
                Tracker.LogEvent(kPanels, "iappanel", eventName + "_all");

                if (Instance.CurrentScreenForLogs != ScreenType.NULL)
                {
                    Tracker.LogEvent(kPanels, "iappanel", eventName + "_" + Instance.CurrentScreenForLogs);
                }
            }
            else
            {
                string suffix = Instance.CurrentScreenForLogs != ScreenType.NULL ? ("_" + Instance.CurrentScreenForLogs) : string.Empty; 
                ConsoleProDebug.LogToFilter("Log IAP Event: " + $"{kPanels}_{"iappanel"}_{eventName + suffix}", "GoogleAnalytics");
            }
        }

        public static void LogForParentsClick(string clickType)
        {
            if(!TrackerInit())
            {
                return;
            }

            if (!InEditor())
            {
                Tracker.LogEvent(kPanels, "forparents", "click_" + clickType);
            }
            else
            {
                ConsoleProDebug.LogToFilter("Log For Parents Click: " + $"{kPanels}_{"forparents"}_{"click_" + clickType}", "GoogleAnalytics");
            }
        }

        public static void LogProductBoughtInfo(UnityEngine.Purchasing.Product p)
        {
            if(!TrackerInit())
            {
                return;
            }
                
            // Revenue is the store's localized price cast from decimal to double, tagged with its
            // ISO currency code. Tax and shipping are always 0.
            Tracker.LogTransaction(new TransactionHitBuilder()
                .SetTransactionID(p.transactionID)
                .SetAffiliation("Store")
                .SetRevenue((double)p.metadata.localizedPrice)
                .SetTax(0)
                .SetShipping(0)
                .SetCurrencyCode(p.metadata.isoCurrencyCode)
                );
        }

        /// <summary>
        /// Does not check TrackerInit and uses the Tracker getter directly.
        /// </summary>
        public static void LogException(string exception, bool isFatal = false)
        {
            if (!InEditor())
            {
                Tracker.LogException(exception, isFatal);
            }
            else
            {
                ConsoleProDebug.LogToFilter("Log Exception: " + exception + ". Is fatal: " + isFatal, "GoogleAnalytics");
            }
        }

        /// <summary>
        /// Called back through ILocalize, which re-logs the selected language.
        /// </summary>
        public void OnLocalize()
        {
            LogSystemLanguage();
        }

        public static void ResetPanelTime()
        {
            if(!TrackerInit())
            {
                return;
            }

            Instance.m_currentScreenTime = 0;
        }

        public void SetCurrentScreenSameAsScene()
        {
            if(!TrackerInit())
            {
                return;
            }

            for (int i = 0; i < Instance.loggers.Count; i++)
            {
                ConsoleProDebug.LogToFilter("add something here? GA Manager" , "NotImplemented");
            }
        }

        /// <summary>
        /// Only the listed screens change the scene or log fields. Any other value, such as
        /// splash_screen or NULL, leaves both as they were, so no time event follows.
        /// </summary>
        void OnScreenChanged()
        {
            switch (m_currentScreen)
            {
                case ScreenType.main_menu_screen:
                case ScreenType.map_screen:
                case ScreenType.paintshop_screen:
                case ScreenType.minigame_screen:
                    CurrentSceneScreen = m_currentScreen;
                    CurrentScreenForLogs = m_currentScreen;
                    
                break;
                
                case ScreenType.for_parents_screen:
                case ScreenType.other_games_screen:
                case ScreenType.loading_screen:
                CurrentScreenForLogs = m_currentScreen;
                break;
            }
            
            // Example: opening for_parents_screen from main_menu_screen sets CurrentScreenForLogs
            // to for_parents_screen and keeps CurrentSceneScreen. The old screen, main_menu, maps
            // to kGame, so its time is logged as game time.
            if (m_lastScreenForLogs != CurrentScreenForLogs)
            {
                 LogScreenTime(Instance.m_lastScreenForLogs.ToString(), GetIsGameOrPanelFromScreenType(m_lastScreenForLogs) == kGame);
                 LogCurrentScreen();
            }


            // Recorded after logging, so the next change measures from this screen.
            m_lastScreenForLogs = CurrentScreenForLogs;
        }

        /// <summary>
        /// Goes through the setter, so the overlay screen's time is logged when CurrentScreen
        /// returns to the scene-level screen.
        /// </summary>
        public static void SetCurrentScreenSameAsSceneScreen()
        {
            if(Instance)
            {
                Instance.CurrentScreen = Instance.CurrentSceneScreen;
            }
        }

        /// <summary>
        /// The listed screens, including NULL, loading and other, map to kGame. Every other value,
        /// for example for_parents_screen or other_games_screen, maps to kPanels.
        /// </summary>
        public static string GetIsGameOrPanelFromScreenType(ScreenType screenType)
        {
            switch (screenType)
            {
                case ScreenType.splash_screen:
                case ScreenType.main_menu_screen:
                case ScreenType.map_screen:
                case ScreenType.paintshop_screen:
                case ScreenType.minigame_screen:
                case ScreenType.NULL:
                case ScreenType.loading_screen:
                case ScreenType.other_screen:
                    return kGame;
                    
                default:
                    return kPanels;
            }
        }
        
        /// <summary>
        /// Reads the fields directly, so unlike the Tracker getter it neither calls Init nor
        /// searches children.
        /// </summary>
        private static bool TrackerInit()
        {
            if(GAManager.Instance == null || GAManager.Instance.tracker == null)
            {
                ConsoleProDebug.LogToFilter("Tracker or Instance not initialized, not logging info", "GoogleAnalytics");
                return false;
            }

            return true;
        }

        static bool InEditor()
        {
            return Application.isEditor;
        }
    }
}
