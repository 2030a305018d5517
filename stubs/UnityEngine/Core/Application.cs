// Stand-in for Unity's Application, Screen and SystemInfo. Paths come from environment variables:
// UNITY_PERSISTENT_DATA_PATH (default: a folder under the system's temp folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>URLs that Application.OpenURL was asked to open (the host has no browser; they are logged).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "unity-persistent");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Assets"); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string installerName { get { return ""; } }
        public static string identifier { get; set; } = "com.studio.app";
        public static string productName { get; set; } = "App";
        public static string companyName { get; set; } = "Studio";
        public static string version { get; set; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage
        {
            get
            {
                string two = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                switch (two)
                {
                    case "es": return SystemLanguage.Spanish;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "zh": return SystemLanguage.Chinese;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    // Only these nine languages are mapped, and any other culture gives English
                    // here; Unity reports the device language, or Unknown.
                    default: return SystemLanguage.English;
                }
            }
        }

        static bool? s_Offline;

        public static bool IsOffline
        {
            get { return s_Offline ?? Environment.GetEnvironmentVariable("UNITY_OFFLINE") == "1"; }
            set { s_Offline = value; }
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        tvOS = 31
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 160f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        public static Resolution currentResolution
        {
            // The refresh rate is fixed at 60 here; Unity reports the display's own rate.
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The same fixed string on every machine here; Unity gives a per-device identifier.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return "standalone-device"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }
}
