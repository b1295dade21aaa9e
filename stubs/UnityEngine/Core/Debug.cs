// Stand-in for Unity: UnityEngine.Debug (prints to the console and raises Logged), LogType, UnityException.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public static class Debug
    {
        /// <summary>Every message logged (stand-in only: tests and hosts read the log here).</summary>
        public static event Action<LogType, string> Logged;

        private static void Write(LogType type, string message)
        {
            string prefix = type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : "[Error] ";
            Console.Out.WriteLine(prefix + message);
            Logged?.Invoke(type, message);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message)
        {
            Write(LogType.Log, Text(message));
        }

        /// <summary>
        /// The context argument is ignored here and in the other overloads that take one, whereas
        /// Unity uses it to link the console entry to that object.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, Text(message));
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, Text(message));
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.ToString());
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }
    }
}
