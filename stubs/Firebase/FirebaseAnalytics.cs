// Stand-in for Firebase Analytics (Firebase.Analytics): the service can't be had, so each event and screen is
// logged to the console as "[Firebase] event name {param=value, ...}" / "[Firebase] screen name (class)".
using System.Text;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string Name;
        internal readonly object Value;

        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        /// <summary>
        /// Names are printed as given, while Firebase checks event and parameter names against its
        /// length and character rules.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            StringBuilder line = new StringBuilder("[Firebase] event ").Append(name).Append(" {");
            for (int i = 0; i < parameters.Length; i++)
            {
                line.Append(i > 0 ? ", " : string.Empty).Append(parameters[i].Name).Append('=').Append(parameters[i].Value);
            }
            Debug.Log(line.Append('}').ToString());
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Debug.Log("[Firebase] screen " + screenName + " (" + screenClass + ")");
        }
    }
}
