// Stand-in for Unity's Debug: logs to the console.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Every line logged this run, for tests to read.</summary>
        public static readonly List<string> Lines = new List<string>();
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
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }

        public static void LogException(Exception exception)
        {
            FrameLoop.Exceptions.Add(exception);
            Write("Exception: ", exception);
        }
        /// <summary>
        /// Draws nothing; Unity shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public interface ILogger
    {
    }

    class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
