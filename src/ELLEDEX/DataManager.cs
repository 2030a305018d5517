using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ELLEDEX.Functions;

using Polyglot;

namespace ELLEDEX
{
    /// <summary>
    /// Singleton that holds device info, user data, the cached language strings and the shared
    /// random generator used by GetRandomRange.
    /// </summary>
    public class DataManager : Singleton<DataManager>
    {

        [Header("System Info")]
        public DeviceSystemInfo systemInfo;

        public bool EditorOfflineMode;
        public string CurrentDate;

        [Header("Random")]
        public bool useCustomSeed;
        public int customSeed;

        // Static Getters
        private static string m_twoCharLanguage;
        private static string m_threeCharLanguage;

        public const string DefaultLanguage = "ENG";

        public Action OnSystemInfoLoadedCallback;


        [Header("User")]
        [SerializeField]
        private UserData userInfo = new UserData();

        public string welcomeSurveyResourcesPath = "Prefabs/Menus/StartQuestionsCanvas";

        public bool OfflineMode;

        private bool localInfoInit;

        private List<System.Collections.IEnumerator> m_currentCoroutines = new List<IEnumerator>();

        /// <summary>
        /// Seeded with 0 only until OnAwake calls RestartRandomSeed.
        /// </summary>
        private System.Random globalRandom = new System.Random(0);

        private static bool isOnline;

        /// <summary>
        /// Returns null when no instance exists, and the setter then does nothing.
        /// </summary>
        public static UserData UserInfo
        {
            get
            {
                if (DataManager.Instance != null)
                {
                    return DataManager.Instance.userInfo;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (DataManager.Instance != null)
                {
                    DataManager.Instance.userInfo = value;
                }
            }
        }

        /// <summary>
        /// system language
        /// </summary>
        public static string Language
        {
            get
            {
                // Returns DefaultLanguage until ReloadSystemInfo has finished, while
                // SystemLanguage reads systemInfo as soon as an instance exists.
                return Instance && Instance.localInfoInit ? Instance.systemInfo.localLanguage : DefaultLanguage;
            }
        }

        public static string SystemLanguage
        {
            get
            {
                return Instance ? Instance.systemInfo.localLanguage : DefaultLanguage;
            }
        }

        private static string m_language = null;
        public static string CompleteLanguage
        {
            get
            {
                // Cached on first read. Later changes to Localization's selected language are only
                // picked up through the setter.
                if (m_language == null)
                {
                    m_language = Localization.Instance.SelectedLanguage.ToString().ToUpperInvariant();
                }
                return m_language;
            }
            set
            {
                // Refreshes the caches only when value equals the selected language name exactly,
                // compared before upper-casing. Any other value is ignored.
                if (value == Localization.Instance.SelectedLanguage.ToString())
                {
                    m_language = Localization.Instance.SelectedLanguage.ToString().ToUpperInvariant();
                    m_twoCharLanguage = m_language.Substring(0, 2);
                    // Cleared so ThreeCharLanguage recomputes from the new language on its next
                    // read.
                    m_threeCharLanguage = null;
                }
            }
        }

        // useful for big files that use 2 char names instead of 3 char names
        // ex. legal warnings TOM
        public static string TwoCharLanguage
        {
            get
            {
                if (m_language == null)
                {
                    m_language = Localization.Instance.SelectedLanguage.ToString().ToUpperInvariant();
                }
                if (m_twoCharLanguage == null)
                {
                    // Needs at least two characters, for example "GERMAN" -> "GE".
                    m_twoCharLanguage = m_language.Substring(0, 2);
                }
                return m_twoCharLanguage;
            }
        }

        // useful for big files that use 3 char names instead of FULL names
        // ex. MMC splashscreen movies
        public static string ThreeCharLanguage
        {
            get
            {
                // Computed once and then cached; only the CompleteLanguage setter clears it.
                if (String.IsNullOrEmpty(m_threeCharLanguage))
                {
                    string language = CompleteLanguage;

                    if (language.Equals("FRENCH"))
                    {
                        language = "FRA";
                    }
                    else if (language.Equals("SPANISH"))
                    {
                        language = "ESP";
                    }
                    else if (language.Equals("SIMPLIFIED_CHINESE") || language.Equals("TRADITIONAL_CHINESE"))
                    {
                        // Unity only detects the writings "Simplified" or "Traditional", so we can't distinguish between both of them.
                        // to do so, we need to use, for example, <see cref="CultureInfo.CurrentCulture"/>
                        // the devices don't support this, but we can simply choose that
                        // SIMPLIFIED_CHINESE is the only one supported and do that:
                        language = "CHI";
                    }
                    else if (language.Equals("ROMANIAN"))
                    {
                        language = "ROU";
                    }

                    string result = null;
                    // Most of the languages we work with in the company have the FRA, ESP,
                    // etc corresponding abbreviations. Note that these should be uppercase
                    // or else they'll break on clean_name, utilities.cs
                    if (language.Length == 3)
                    {
                        result = language;
                    }
                    else
                    {
                        // Unity static strings
                        result = language.Substring(0, 3);
                    }
                    m_threeCharLanguage = result.ToUpperInvariant();
                }

                return m_threeCharLanguage;
            }
        }

        public static bool IsOnline
        {
            get
            {
                return isOnline;
            }
            set
            {
                isOnline = value;
            }
        }

        public bool IsSystemInfoInitalized
        {
            get
            {
                return localInfoInit;
            }
        }

        protected override void OnAwake()
        {
            // outside of Unity, assume we are online, as there is no NetInit()
            if (!Application.isEditor)
            {
                EditorOfflineMode = false;
            }

            Application.targetFrameRate = 60;

            // Runs before anything else draws random numbers, so both generators share the seed
            // from the start.
            RestartRandomSeed(useCustomSeed, customSeed);

            // TEMP: take userinfo from Unity PlayerPrefs
            DataManager.UserInfo.AssignFromPlayerPrefs();

        }

        // Functions to add the coroutine in the loading list
        public void AddActiveCoroutine(IEnumerator coroutine)
        {
            m_currentCoroutines.Add(coroutine);
        }

        // Stop all the coroutine (not including the sound)
        public void StopActiveCoroutines()
        {
            // Count is read once. Coroutines added while stopping are not stopped by this call.
            for (int i = 0, count = m_currentCoroutines.Count; i < count; ++i)
            {
                StopCoroutine(m_currentCoroutines[i]);
            }
        }

        public void ReloadSystemInfo()
        {
            // While GetLocalInfo runs, Language returns DefaultLanguage. The callback fires only
            // after the flag is set again.
            localInfoInit = false;
            systemInfo.GetLocalInfo();
            localInfoInit = true;
            if (localInfoInit && OnSystemInfoLoadedCallback != null)
            {
                OnSystemInfoLoadedCallback();
            }
        }

        public void StartUserSurvey()
        {

            GameObject survey = Instantiate(Resources.Load(welcomeSurveyResourcesPath) as GameObject);
            // Moves the survey to the end of its siblings so it draws on top of them.
            survey.GetComponent<RectTransform>().SetAsLastSibling();

        }

        private void StartSurveyAfterSceneLoaded(string name)
        {
            StartUserSurvey();
            // Unsubscribes itself, so one scene load shows the survey once.
            ScenesManager.OnSceneLoaded -= StartSurveyAfterSceneLoaded;
        }

        public static int GetRandomRange(int minInclusive, int maxExclusive)
        {
            if (Singleton<DataManager>.Instance == null)
            {
                // Fallback
                return UnityEngine.Random.Range(minInclusive, maxExclusive);
            }
            return DataManager.Instance.globalRandom.Next(minInclusive, maxExclusive);
        }

        public static float GetRandomRange(float minInclusive, float maxExclusive)
        {
            if (Singleton<DataManager>.Instance == null)
            {
                // Fallback
                return UnityEngine.Random.Range(minInclusive, maxExclusive);
            }
            // The bounds are scaled by 1000 and rounded to integers, giving three-decimal steps:
            // (0.5, 2.0) -> Next(500, 2000) -> 1234 -> 1.234. Bounds above about 2147483 overflow
            // Int32 and throw.
            int randomNumber = DataManager.Instance.globalRandom.Next(Convert.ToInt32(minInclusive * 1000f), Convert.ToInt32(maxExclusive * 1000f));
            return (float)(Convert.ToDouble(randomNumber) / 1000.0);
        }

        public void RestartRandomSeed(bool useCustomSeed = false, int seed = 0)
        {
            if (useCustomSeed)
            {
                // Set a random seed after our custom seed, otherwise our custom seed will 
                // propagate to Unity functions that need random numbers, like coroutines or Brainteasers
                // setting a seed too. You have to set the seed like this.
                globalRandom = new System.Random(seed);
                Debug.Log("new random: " + seed);
                UnityEngine.Random.InitState(seed);
            }
            else
            {
                // The issue on restarting the seed with realtimeSinceStartup is that most
                // of the final digits are the same over and over. That way, we will have
                // the same results in the random loops (index picks). Take the last 5
                // characters of the realTime value. This will ensure that you have
                // always a different seed number in each game.
                string timeDigits = Time.realtimeSinceStartup.ToString();
                // Keeps the last five characters: "12.34567" -> "34567". Shorter strings become
                // empty, and a decimal separator inside the last five makes TryParse fail. Both
                // cases go to the deltaTime branch.
                timeDigits = timeDigits.Length >= 5 ? timeDigits.Substring(timeDigits.Length - 5) : string.Empty;

                bool success = Int32.TryParse(timeDigits, out seed);
                if (success)
                {
                    globalRandom = new System.Random(seed);
                    // Set a random seed after our custom seed, otherwise our custom seed will 
                    // propagate to Unity functions that need random numbers, like coroutines or Brainteasers
                    // setting a seed too. You have to set the seed like this.
                    UnityEngine.Random.InitState(seed);
                }
                else
                {
                    // if realtimeSinceStartup is 0 (sometimes it is on Mobile Platforms), then use deltaTime
                    // as seed. Then, you at least have a semi-random seed
                    seed = (int)(Time.deltaTime * 1000f);
                    globalRandom = new System.Random(seed);
                    // Set a random seed after our custom seed, otherwise our custom seed will 
                    // propagate to Unity functions that need random numbers, like coroutines or Brainteasers
                    // setting a seed too. You have to set the seed like this.
                    UnityEngine.Random.InitState(seed);
                }

            }
        }
    }
}
