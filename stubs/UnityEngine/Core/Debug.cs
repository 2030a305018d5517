// Stand-in for Unity's Debug: logs to the console.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Every line logged this run, for tests to read.</summary>
        public static readonly List<string> Lines = new List<string>();

        public static bool isDebugBuild { get { return true; } }
        public static bool developerConsoleVisible { get; set; }
        public static ILogger unityLogger { get; } = new Logger();

        static void Write(string kind, object message)
        {
            string line = kind + (message == null ? "Null" : message.ToString());
            lock (Lines)
            {
                Lines.Add(line);
            }
            Console.WriteLine(line);
        }

        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogAssertion(object message) { Write("Assertion: ", message); }

        public static void LogException(Exception exception)
        {
            FrameLoop.Exceptions.Add(exception);
            Write("Exception: ", exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write("Assertion failed", "");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write("Assertion failed: ", message);
            }
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(object message);
    }

    class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;

        public void Log(object message)
        {
            if (logEnabled)
            {
                Debug.Log(message);
            }
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
