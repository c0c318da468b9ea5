/*
 * Builds every log message into one string from a header and an optional body, which can be
 * encrypted. The result goes to a Unity Logger backed by LoggerHelper, or straight to
 * UnityEngine.Debug before Initialize or after Close. All public entry points pass through
 * FormatLog and then LogToConsole, with the caller member, file and line captured by the compiler
 * at the outermost call. The logger, its helper and LogEntropy are static and shared, so
 * Initialize must run before logging that needs the file prefix, and Close ends it.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Assertions;
using Logger = UnityEngine.Logger;

namespace RaldaVio.Helpers
{
    public static class DebugUtil
    {
        /// <summary>
        /// Markers used in the prefix built by FormatLog; the prefix is only added while a logger
        /// is initialized.
        /// </summary>
        public const string SEPARATOR = "_|";
        public const string LOG_UTIL_INDEX = "-d_u_i";

        private static Logger _logger = null;
        private static LoggerHelper _loggerHelper = null;
        
        /// <summary>
        /// Key used to encrypt message bodies when isEncrypt is set outside the editor; it must be
        /// assigned before any such call, or FormatLog throws.
        /// </summary>
        public static IEntropyTransform LogEntropy { get; set; } = null;
        
        /// <summary>
        /// From this point every message gets the file, member and line prefix and goes to the
        /// Logger instead of Debug.
        /// </summary>
        public static void Initialize(string logFilePath, bool logIntoFile, bool createCopy = true)
        {
            _loggerHelper = new LoggerHelper(logFilePath, logIntoFile, createCopy);
            _logger = new Logger(_loggerHelper);
        }
        
        public static void Close()
        {
            _loggerHelper?.Close();
            // Clearing the logger makes later messages fall back to UnityEngine.Debug without the
            // prefix.
            _logger = null;
        }
        
        public static void Log(this Exception ex, string header = null, bool isShort = true, bool isEncrypt = false, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // A null exception is allowed: GetMessage returns an empty string, so only the header
            // is logged.
            LogException(header, ex.GetMessage(isShort), isEncrypt, caller, file, sourceLineNumber);
        }
        
        /// <summary>
        /// The short form is the message plus the first inner exception's message; the long form
        /// adds stack trace and source for both. Deeper inner exceptions are never included, and
        /// each part that is present goes on its own line.
        /// </summary>
        public static string GetMessage(this Exception ex, bool isShort = true)
        {
            string message = string.Empty;

            if (isShort)
            {
                if (!string.IsNullOrEmpty(ex?.Message))
                {
                    message += ex?.Message;
                }
                
                if (!string.IsNullOrEmpty(ex?.InnerException?.Message))
                {
                    message += "\n" + ex?.InnerException?.Message;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(ex?.Message))
                {
                    message += ex?.Message;
                }
                
                if (!string.IsNullOrEmpty(ex?.StackTrace))
                {
                    message += "\n" + ex?.StackTrace;
                }
                
                if (!string.IsNullOrEmpty(ex?.Source))
                {
                    message += "\n" + ex?.Source;
                }

                if (!string.IsNullOrEmpty(ex?.InnerException?.Message))
                {
                    message += "\n" +  ex?.InnerException?.Message;
                }
                
                if (!string.IsNullOrEmpty(ex?.InnerException?.StackTrace))
                {
                    message += "\n" +  ex?.InnerException?.StackTrace;
                }

                if (!string.IsNullOrEmpty(ex?.InnerException?.Source))
                {
                    message += "\n" +  ex?.InnerException?.Source;
                }
            }
            
            return message;
        }
        
        public static void Log(string header, string message = null, bool isEncrypt = false, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            FormatLog(LogType.Info, header, message, isEncrypt, caller, file, sourceLineNumber);
        }
        
        public static void LogWarning(string header, string message = null, bool isEncrypt = false, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            FormatLog(LogType.Warning, header, message, isEncrypt, caller, file, sourceLineNumber);
        }
        
        public static void LogException(string header, string message = null, bool isEncrypt = false, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            FormatLog(LogType.Exception, header, message, isEncrypt, caller, file, sourceLineNumber);
        }
        
        public static void LogError(string header, string message = null, bool isEncrypt = false, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            FormatLog(LogType.Error, header, message, isEncrypt, caller, file, sourceLineNumber);
        }
        
        private static void FormatLog(LogType logType, string header, string message = null, bool isEncrypt = false, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            string formattedMessage = string.Empty;
            
            if (_logger != null)
            {
                formattedMessage = $"{LOG_UTIL_INDEX}{new FileInfo(file).Name}{SEPARATOR}{caller}{SEPARATOR}{sourceLineNumber}{SEPARATOR}";
            }
            
            if (string.IsNullOrEmpty(header))
            {
                formattedMessage += "Header of message is null";
            }
            else
            {
                formattedMessage += header;
            }

            if (!string.IsNullOrEmpty(message))
            {
                // Encryption applies only to the body and only outside the editor; in the editor
                // the plain text is logged even when isEncrypt is set.
                if (isEncrypt && !Application.isEditor)
                {
                    if (LogEntropy == null)
                    {
                        // This exception leaves FormatLog, so the caller of Log sees it and
                        // nothing is logged.
                        throw new Exception("[DebugUtil]: Failed encrypt message!");
                    }
                    
                    message = CryptoHelper.Encrypt(message, LogEntropy).ToBase64String();
                }
                
                // Counts newlines by the length lost when they are removed. A body with two or
                // more goes on its own line below the header; one with zero or one follows the
                // header after a bar. For example, a body with one line break stays after the
                // separator, and one with two starts on a new line.
                if (message.Length - message.Replace("\n", string.Empty).Length > 1)
                {
                    formattedMessage += "\n" + message;
                }
                else
                {
                    formattedMessage += " | " + message;
                }
            }
            
            LogToConsole(formattedMessage, logType);
        }
        
        private static void LogToConsole(string logMessage, LogType logType)
        {
            //format for system console log
            if (_logger == null && !Application.isEditor)
            {
                // Outside the editor and without a logger, each message is framed with the level
                // padded to eight characters and the UTC time, and every inner line is indented by
                // a tab. EXCEPTION has nine letters, so it is left unpadded rather than cut.
                logMessage =
                    $"{logType.ToString().ToUpper().PadRight(8)} | {DateTime.UtcNow.ToString()}\n[\n\t{logMessage.Replace("\n", "\n\t")}\n]";
            }
            
            if (_logger == null)
            {
                switch (logType)
                {
                    case LogType.Warning:
                        Debug.LogWarning(logMessage);
                        break;
                    case LogType.Error:
                        Debug.LogError(logMessage);
                        break;
                    case LogType.Exception:
                        // The text is wrapped in a new, unthrown Exception, so the console shows
                        // no stack trace from the original failure.
                        Debug.LogException(new Exception(logMessage));
                        break;
                    case LogType.Info:
                    default:
                        Debug.Log(logMessage);
                        break;
                }
            }
            else
            {
                // Maps the private levels onto UnityEngine.LogType; Info and any unknown value
                // become Log.
                var loggerLogType = UnityEngine.LogType.Log;
                
                switch (logType)
                {
                    case LogType.Warning:
                        loggerLogType = UnityEngine.LogType.Warning;
                        break;
                    case LogType.Error:
                        loggerLogType = UnityEngine.LogType.Error;
                        break;
                    case LogType.Exception:
                        loggerLogType = UnityEngine.LogType.Exception;
                        break;
                    case LogType.Info:
                    default:
                        loggerLogType = UnityEngine.LogType.Log;
                        break;
                }

                _logger?.Log(loggerLogType, logMessage);
            }
        }

        /// <summary>
        /// Private, so only this class chooses levels; it is mapped to UnityEngine.LogType only
        /// when a Logger is in use.
        /// </summary>
        private enum LogType
        {
            Info,
            Warning,
            Error,
            Exception
        }
    }
    
}
