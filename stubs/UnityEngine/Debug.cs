// Stand-in for the Unity engine's UnityEngine.Debug: the log goes to the console (errors to stderr), and
// errors are also kept in UnityStandIn.Engine.Errors for the host.
using System;
using UnityStandIn;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message)
        {
            Engine.Errors.Add(message?.ToString());
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception)
        {
            Engine.Errors.Add(exception.ToString());
            Console.Error.WriteLine(exception);
        }
    }
}
