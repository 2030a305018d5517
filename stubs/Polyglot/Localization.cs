// Stand-in for Polyglot's Localization: the selected language (kept in PlayerPrefs, else the system language), look-up
// of the strings that LocalizationImporter holds, and the OnLocalize callbacks on language change.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Polyglot
{
    public interface ILocalize
    {
        void OnLocalize();
    }

    public class Localization
    {
        const string kSelectedLanguageKey = "Polyglot.SelectedLanguage";

        static Localization s_Instance;

        readonly List<ILocalize> m_LocalizeListeners = new List<ILocalize>();
        Language m_FallbackLanguage = Language.English;

        public static Localization Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new Localization();
                }
                return s_Instance;
            }
        }

        public Language SelectedLanguage
        {
            get
            {
                int saved = PlayerPrefs.GetInt(kSelectedLanguageKey, -1);
                if (saved >= 0 && Enum.IsDefined(typeof(Language), saved))
                {
                    return (Language)saved;
                }
                return FromSystemLanguage(Application.systemLanguage);
            }
            set
            {
                PlayerPrefs.SetInt(kSelectedLanguageKey, (int)value);
                InvokeOnLocalize();
            }
        }

        public LanguageDirection SelectedLanguageDirection
        {
            get
            {
                Language language = SelectedLanguage;
                return language == Language.Arabic || language == Language.Hebrew ? LanguageDirection.RightToLeft : LanguageDirection.LeftToRight;
            }
        }

        /// <summary>Registers the listener and localizes it at once, as Polyglot does.</summary>
        public void AddOnLocalizeEvent(ILocalize localize)
        {
            m_LocalizeListeners.Remove(localize);
            m_LocalizeListeners.Add(localize);
            localize.OnLocalize();
        }

        public void RemoveOnLocalizeEvent(ILocalize localize)
        {
            m_LocalizeListeners.Remove(localize);
        }

        public void InvokeOnLocalize()
        {
            foreach (ILocalize localize in m_LocalizeListeners.ToArray())
            {
                UnityEngine.Object unityObject = localize as UnityEngine.Object;
                if (!ReferenceEquals(unityObject, null) && unityObject == null)
                {
                    m_LocalizeListeners.Remove(localize);
                    continue;
                }
                localize.OnLocalize();
            }
        }

        public static bool KeyExist(string key)
        {
            return key != null && LocalizationImporter.GetLanguages(key) != null;
        }

        /// <summary>The string for the selected language, the fallback language's when that cell is empty, the key itself when unknown.</summary>
        public static string Get(string key)
        {
            List<string> languages = key != null ? LocalizationImporter.GetLanguages(key) : null;
            if (languages == null)
            {
                return key;
            }
            Language language = Instance.SelectedLanguage;
            string value = Cell(languages, (int)language);
            if (string.IsNullOrEmpty(value))
            {
                value = Cell(languages, (int)Instance.m_FallbackLanguage);
                Debug.LogWarning("Could not find key " + key + " for current language " + language + ". Falling back to " + Instance.m_FallbackLanguage + " with " + value);
            }
            return value ?? string.Empty;
        }

        static string Cell(List<string> languages, int index)
        {
            return index < languages.Count ? languages[index] : null;
        }

        static Language FromSystemLanguage(SystemLanguage system)
        {
            switch (system)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    return Language.Simplified_Chinese;
                case SystemLanguage.ChineseTraditional:
                    return Language.Traditional_Chinese;
                case SystemLanguage.Portuguese:
                    return Language.Portuguese;
                case SystemLanguage.Hungarian:
                    return Language.Hungarian;
            }
            Language language;
            return Enum.TryParse(system.ToString(), out language) ? language : Language.English;
        }
    }
}
