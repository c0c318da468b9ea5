// Stand-in for UnityEngine.Debug, Logger, ILogHandler and LogType: the console log, printed by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public class Logger
    {
        public ILogHandler logHandler;
        public Logger(ILogHandler logHandler) { this.logHandler = logHandler; }
        public void Log(LogType logType, object message) => logHandler.LogFormat(logType, null, "{0}", message);
    }

    public static partial class Debug
    {
        class ConsoleHandler : ILogHandler
        {
            public void LogFormat(LogType logType, Object context, string format, params object[] args)
            {
                // With no arguments the format is stored as it is, so stray braces pass through.
                // Unity's handler always runs string.Format, which throws on them.
                var text = args == null || args.Length == 0 ? format : string.Format(format, args);
                lock (Entries) Entries.Add((logType, text));
                LogReceived?.Invoke(logType, text);
            }
            public void LogException(Exception exception, Object context) => LogFormat(LogType.Exception, context, "{0}", exception);
        }

        /// <summary>Every message logged so far, in order (the host prints them).</summary>
        public static readonly List<(LogType type, string message)> Entries = new List<(LogType, string)>();
        public static event Action<LogType, string> LogReceived;
        public static Logger unityLogger = new Logger(new ConsoleHandler());

        public static void Log(object message) => unityLogger.logHandler.LogFormat(LogType.Log, null, "{0}", message);
        public static void Log(object message, Object context) => unityLogger.logHandler.LogFormat(LogType.Log, context, "{0}", message);
        public static void LogWarning(object message) => unityLogger.logHandler.LogFormat(LogType.Warning, null, "{0}", message);
        public static void LogWarning(object message, Object context) => unityLogger.logHandler.LogFormat(LogType.Warning, context, "{0}", message);
        public static void LogError(object message) => unityLogger.logHandler.LogFormat(LogType.Error, null, "{0}", message);
        public static void LogError(object message, Object context) => unityLogger.logHandler.LogFormat(LogType.Error, context, "{0}", message);
        public static void LogException(Exception exception) => unityLogger.logHandler.LogException(exception, null);
        public static void LogException(Exception exception, Object context) => unityLogger.logHandler.LogException(exception, context);
        public static void LogFormat(string format, params object[] args) => unityLogger.logHandler.LogFormat(LogType.Log, null, format, args);
        public static void LogWarningFormat(string format, params object[] args) => unityLogger.logHandler.LogFormat(LogType.Warning, null, format, args);
        public static void LogErrorFormat(string format, params object[] args) => unityLogger.logHandler.LogFormat(LogType.Error, null, format, args);
    }
}
