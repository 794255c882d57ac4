/*
 * Turns a logger name into a log file path: the logs folder, the platform separator, the name,
 * then ".log". LoggerManager reads this path before it creates each cached logger.
 */
using System.IO;

using VelleLia.Common.Configuration.Paths;

namespace Quavono.Logging
{
    public interface ILogger
    {
        void Debug(string message);
        void Warning(string message);
        void Error(string message);
        void Fatal(string message);
        void Information(string message);
    }

    internal class LoggerConfiguration
    {
        internal static LoggerConfiguration GetConfiguration(string name)
        {
            return new LoggerConfiguration()
            {
                FileName = PathSettings.GetFolder(AdsFolder.Logs) + Path.DirectorySeparatorChar + name + ".log"
            };
        }

        private string filename;
        /// <summary>
        /// The setter is private, so the path is set only in GetConfiguration and cannot change
        /// afterwards.
        /// </summary>
        public string FileName
        {
            get { return filename; }
            private set { filename = value; }
        }

    }
}
