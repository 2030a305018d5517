/*
 * Static debug helpers backed by an optional singleton: a gizmo switch read from the instance, an
 * editor-only log, a log gated by the caller's flag, and a canvas log that goes to the Player
 * console filter and, when an instance has a Text assigned, also onto the screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELLEDEX
{
    using Functions;
    using System;

    public class DebugManager : Singleton<DebugManager>
    {
        public bool LodDebug;
        public bool LogGizmos = true;
        public Text DebugText;
        /// <summary>
        /// Counts messages appended to DebugText; being static, it is shared rather than held per
        /// instance.
        /// </summary>
        static int numberOfLines = 0;

        public static bool logInternet = false;

        /// <summary>
        /// With no instance present this reports false, so gizmos stay off.
        /// </summary>
        public static bool DrawGizmos()
        {
            if (Singleton<DebugManager>.Instance != null)
            {
                return Singleton<DebugManager>.Instance.LogGizmos;
            }
            return false;
        }

        #region Logging

        // Debug.Log that only logs when running in the editor
        public static void Log(string message, UnityEngine.Object context = null)
        {
            if (Application.isEditor)
            {
                Debug.Log(message, context);
            }
        }

        // Custom logging, only when the flag is set
        public static void LogCustom(bool log, string message)
        {
            if (log)
            {
                Debug.Log(message);
            }
        }

        //logs on the screen!
        public static void LogCanvas(string message)
        {
            ConsoleProDebug.LogToFilter(message, "Player");

            if (Singleton<DebugManager>.Instance != null &&
                Singleton<DebugManager>.Instance.DebugText != null)
            {
                // Message then newline, so each message takes its own line on screen.
                ++numberOfLines;
                Singleton<DebugManager>.Instance.DebugText.text += message;
                Singleton<DebugManager>.Instance.DebugText.text += System.Environment.NewLine;
            }
        }
        #endregion Logging
    }

}
