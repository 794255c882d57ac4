/*
 * Hands out one file-backed logger per name and filters each message against a single process-wide
 * level. GetLogger looks up the log file path from LoggerConfiguration, creates its folder if
 * needed and caches the Logger, so later calls with the same name return the same instance. Each
 * Logger method compares the shared LoggerManager.LoggingLevel with its own level and, if allowed,
 * WriteMessage appends one formatted line to the file.
 */
using System.Collections.Generic;
using System;
using System.IO;


using VelleLia.Common.Configuration.Paths;
using Quavono.General.FileHandling;
namespace Quavono.Logging
{
    public static class LoggerManager
    {
		private static Dictionary<string, ILogger> _loggers = new Dictionary<string, ILogger>();
        public static ILogger GetLogger(string name)
        {
            // The dictionary is locked, so two threads asking for a new name at the same moment
            // get the one logger added for it.
            lock (_loggers)
            {
                // The configuration lookup and folder creation run only the first time a name is
                // seen; names are dictionary keys, so they match case-sensitively by default.
                if (!_loggers.ContainsKey(name))
                {
                    LoggerConfiguration conf = LoggerConfiguration.GetConfiguration(name);

                    if (!Directory.Exists(Path.GetDirectoryName(conf.FileName)))
                        Directory.CreateDirectory(Path.GetDirectoryName(conf.FileName));

                    _loggers.Add(name, new Logger(conf.FileName));
                }
                return _loggers[name];
            }
        }

        /// <summary>
        /// Never assigned here, so it starts at Debug, the enum's zero value, and every level is
        /// written until a caller sets it.
        /// </summary>
        private static LoggingLevel _loggingLevel;
        public static LoggingLevel LoggingLevel
        {
            get { return LoggerManager._loggingLevel; }
            set { LoggerManager._loggingLevel = value; }
        }
    }

    internal class Logger : ILogger
    {
        private FileInfo _file;

        public Logger(string filename)
        {
            this._file = new FileInfo(filename);
        }

        /// <summary>
        /// Static, so writes from all loggers, even to different files, run one at a time.
        /// </summary>
        private static Object _lock = new Object();
        
        private static string _format = "[{0}] {1}: {2}";
        
        #region ILogger Members

        public void Debug(string message)
        {
            // Levels compare by enum order: with the manager at Warning (2), Debug (0) and
            // Information (1) are dropped while Warning, Error and Fatal are written.
            if (LoggerManager.LoggingLevel <= LoggingLevel.Debug)
            {
                this.WriteMessage(LoggingLevel.Debug, message);

                // Only debug messages also go to attached debug listeners, after the file write.
                System.Diagnostics.Debug.WriteLine(message);

            }
        }

        public void Information(string message)
        {
            if (LoggerManager.LoggingLevel <= LoggingLevel.Information)
            {
                this.WriteMessage(LoggingLevel.Information, message);
            }
        }

        public void Warning(string message)
        {
            if (LoggerManager.LoggingLevel <= LoggingLevel.Warning)
            {
                this.WriteMessage(LoggingLevel.Warning, message);
            }
        }

        public void Error(string message)
        {
            if (LoggerManager.LoggingLevel <= LoggingLevel.Error)
            {
                this.WriteMessage(LoggingLevel.Error, message);
            }
        }

        public void Fatal(string message)
        {
            if (LoggerManager.LoggingLevel <= LoggingLevel.Fatal)
            {
                this.WriteMessage(LoggingLevel.Fatal, message);
            }
        }

        private void WriteMessage(LoggingLevel level, string message)
        {
            lock (_lock)
            {
                using (var sw = FileProvider.OpenTextFileForWritingOrWait(this._file, TimeSpan.FromSeconds(10)))
                {
                    // A log kept locked for longer than the time out loses this message.
                    if (sw == null)
                        return;

                    // Messages are appended to the end of the log.
                    sw.BaseStream.Seek(0, SeekOrigin.End);
                    // Produces lines like "[time] Error: text", with the time in the current
                    // culture's default format.
                    sw.WriteLine(String.Format(_format, DateTime.Now, level, message));
                    sw.Flush();
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// The filters in Logger rely on this order, Debug lowest and Fatal highest.
    /// </summary>
    public enum LoggingLevel
    {
        Debug,
        Information,
        Warning,
        Error,
        Fatal
    }
}
