/*
 * Sends every log call through a header-building step and then to the engine's previous console
 * handler, and can also append the same text to a file. The constructor opens the file once.
 * LogFormat and LogException build each entry through GetFormat, which picks a layout from the
 * first argument, and Close releases the writer. Messages carrying a marker are split into three
 * header fields plus a body; other messages get only the log type and UTC time.
 */
using System;
using System.IO;
using UnityEngine;
#nullable enable
namespace RaldaVio.Helpers
{
    public class LoggerHelper : ILogHandler
    {
        /// <summary>
        /// Read once when the instance is created, so console output keeps going to whatever
        /// handler the engine had at that moment.
        /// </summary>
        private readonly ILogHandler _defaultLogHandler = Debug.unityLogger.logHandler;

        private bool _logIntoFile;
        
        private FileInfo? _logFileInfo;
        private FileStream? _fileStream;
        private StreamWriter? _streamWriter;
        
        public LoggerHelper(string logFilePath, bool logIntoFile, bool createCopy = false)
        {
            _logIntoFile = logIntoFile;
            if (_logIntoFile)
            {
                _logFileInfo = new FileInfo(logFilePath);
                
                var dir = new DirectoryInfo(_logFileInfo.DirectoryName);
                if (!dir.Exists)
                {
                    dir.Create();
                }

                // The copy has to happen before the stream below opens with FileMode.Create, which
                // empties the file. For example, logs/app.txt is saved as logs/app-Prev.txt,
                // overwriting any older copy.
                if (_logFileInfo.Exists & createCopy)
                {
                    var newName = string.Format("{0}{1}{2}", _logFileInfo.DirectoryName, Path.DirectorySeparatorChar, Path.GetFileNameWithoutExtension(_logFileInfo.Name) + "-Prev" + _logFileInfo.Extension);
                    File.Copy(logFilePath, newName, true);
                }
                
                _fileStream = new FileStream(logFilePath, FileMode.Create, FileAccess.ReadWrite);
                _streamWriter = new StreamWriter(_fileStream);
                _streamWriter.AutoFlush = true;
            }
        }

        public void LogFormat(LogType logType, UnityEngine.Object? context, string format, params object?[]? args)
        {
            (string, object[]) formatData = GetFormat(logType, args);

            format = formatData.Item1;
            args = formatData.Item2;
            // In the editor only the bare message body reaches the console. Elsewhere the header
            // sits on its own line, and newlines in the body become newline-plus-tab to fit the
            // bracketed layout.
            if (Application.isEditor)
            {
                format = "{0}";
            }
            else
            {
                format = string.Empty + "\n" + format;
                args[0] = args[0]?.ToString().Replace("\n", "\n\t");
            }
            
            if (_logIntoFile)
            {
                // The file always gets the full header layout, even in the editor.
                LogToFile(string.Format(formatData.Item1, Application.isEditor ? args[0]?.ToString().Replace("\n", "\n\t") : args[0]));
            }
            _defaultLogHandler.LogFormat(logType, context, format, args);
        }

        private (string, object[]) GetFormat(LogType logType, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return ("{0}", new object[] { "Message is empty. Args of log is null" });
            }

            string formatStr = args[0].ToString();
            if (!string.IsNullOrEmpty(formatStr))
            {
                // Marked input is expected as four fields joined by "_|". For example,
                // "A_|B_|C_|hi-d_u_i" gives the type padded to eight characters, the UTC time,
                // then A, B and C, each separated by " | ", and finally hi.
                if (formatStr.Contains("-d_u_i"))
                {
                    formatStr = formatStr.Replace("-d_u_i", string.Empty);

                    string[] str = formatStr.Split(new string[] { "_|" }, StringSplitOptions.None);
                    if (str != null && str.Length > 3)
                    {
                        // Counts newline characters by comparing lengths. A body with two or more
                        // goes into the bracketed multi-line layout; otherwise it stays on the
                        // header line.
                        if (str[3].Length - str[3].Replace("\n", string.Empty).Length > 1)
                        {
                            return (logType.ToString().ToUpper().PadRight(8) + " | " + DateTime.UtcNow.ToString() + " | " + str[0] + " | " + str[1]+ " | " + str[2] +"\n"+ @"[" + "\n\t" + "{0}" + "\n]", new object[] { str[3] });
                        }
                        else
                        {
                            return (logType.ToString().ToUpper().PadRight(8) + " | " + DateTime.UtcNow.ToString() + " | " + str[0] + " | " + str[1]+ " | " + str[2] +" | {0}", new object[] { str[3] });
                        }
                    }
                }
            }

            return (logType.ToString().ToUpper().PadRight(8) + " | " + DateTime.UtcNow.ToString() + "\n" + @"[" + "\n\t" + "{0}" + "\n]", args);
        }
        
        public void LogException(Exception exception, UnityEngine.Object? context)
        {
            LogFormat(LogType.Exception, context, "{0}", exception != null ? DebugUtil.GetMessage(exception, false) : null);
        }

        /// <summary>
        /// Each entry is followed by a blank line as a separator, and nothing is written when no
        /// file was opened.
        /// </summary>
        public void LogToFile(string logMessage)
        {
            if (_streamWriter == null)
            {
                return;
            }
            
            _streamWriter.WriteLine(logMessage);
            _streamWriter.WriteLine();
            _streamWriter.Flush();
        }
        
        public void Close()
        {
            if (!_logIntoFile)
            {
                return;
            }
            
            _streamWriter?.Close();
        }
    }
}
