/*
 * Maps data file names of the form "serial_id.extension" to a file type and to the device session
 * folder that holds the file. GetFileInfoFromFileName drives the chain: GetFileTypeFromFileName
 * splits the name into serial number and ID, GetFileTypeFromID turns the ID into a FileType, and
 * GetDirectoryFromFileType picks the session folder from PathSettings. A name that cannot be
 * parsed becomes serial 0 and FileType.Unknown, and GetDirectoryFromFileType then throws
 * ArgumentException, because Unknown has no case in its switch.
 */
using System;
using System.IO;

using VelleLia.Common.Configuration.Paths;

namespace VelleLia.Common.Model.Files
{
    /// <summary>
    /// Provides static methods for the file naming convention
    /// </summary>
    public static class FileDefinitions
    {
        /// <summary>
        /// The listed IDs in the 10000 and 100000 ranges are matched exactly first. Any other ID is
        /// rounded down to its block of 10000, so 30012 becomes 30000 before the cast. The cast
        /// does not check that the result is a defined FileType member.
        /// </summary>
        public static FileType GetFileTypeFromID(uint id)
        {
            /* Special cases */
            if (id == 10001) return FileType.HistoryLast24Hours;
            if (id == 10002) return FileType.HistoryLifetime;
            if (id == 10000) return FileType.HistoryLastHour;
            if (id == 10003) return FileType.HistoryLastMonth;

            if (id == 100001) return FileType.ErrorLogfile;
            if (id == 100002) return FileType.LogfileRAM;
            if (id == 100000) return FileType.LogfileFlash;
            if (id == 100003) return FileType.SystemLogfile;
            if (id == 100004) return FileType.SystemReport;

            /* General cases */
            return (FileType)((id / 10000) * 10000);
        }

        public static int GetIDFromFileName(string fileName)
        {
            // The name is split on both SEPARATOR and '.', and the second token is taken, so
            // "123_40005.bin" gives "40005" and then 40005. A name without a separator throws
            // IndexOutOfRangeException, and a non-numeric token makes int.Parse throw. Nothing
            // here catches either exception.
            string id = fileName.Split(new char[] { SEPARATOR, '.' })[1];
            return int.Parse(id);
        }

        public static int GetIDNoFromFileName(string fileName)
        {
            // Keeps only the running number within the type's block of 10000, so 40005 gives 5.
            return GetIDFromFileName(fileName) % 10000;
        }

        public static FileType GetFileTypeFromID(string id)
        {
            return GetFileTypeFromID(uint.Parse(id));
        }

        public static FileInfo GetFileInfoFromFileName(string filename)
        {
            uint serialNumber; FileType type;
            GetFileTypeFromFileName(filename, out serialNumber, out type);
            
            DirectoryInfo deviceDirectory = GetDirectoryFromFileType(serialNumber, type);

            return new FileInfo(Path.Combine(deviceDirectory.FullName, filename));
        }

        /// <summary>
        /// The extension is removed before splitting, so only the serial number and the ID remain.
        /// Tokens after the second one are ignored. Any exception, such as a missing token, a
        /// non-numeric part or an overflowing uint, is swallowed and reported through the Unknown
        /// result instead.
        /// </summary>
        public static void GetFileTypeFromFileName(string filename, out uint serialNumber, out FileType fileType)
        {
            try
            {
                string nameNoExtension = Path.GetFileNameWithoutExtension(filename);
                string[] splits = nameNoExtension.Split(new char[] { SEPARATOR });

                serialNumber = uint.Parse(splits[0]);

                fileType = GetFileTypeFromID(splits[1]);
            }
            catch
            {
                serialNumber = 0;
                fileType = FileType.Unknown;
            }
        }

        /// <summary>
        /// Types are grouped into four session folders. Any type not listed, including Unknown,
        /// reaches the throw below.
        /// </summary>
        public static DirectoryInfo GetDirectoryFromFileType(uint serialNumber, FileType fileType)
        {
            switch (fileType)
            {
                case FileType.HistoryLastHour:
                case FileType.HistoryLast24Hours:
                case FileType.HistoryLifetime:
                case FileType.HistoryLastMonth:
                    return new DirectoryInfo(PathSettings.GetSessionFolder(serialNumber, AdsSessionFolder.HistoryRecordings));
            
                case FileType.LogWarning:
                case FileType.LogError:
                case FileType.SystemErrorFile:
                    return new DirectoryInfo(PathSettings.GetSessionFolder(serialNumber, AdsSessionFolder.AlarmRecordings));
            
                case FileType.ManualRecording:
                    return new DirectoryInfo(PathSettings.GetSessionFolder(serialNumber, AdsSessionFolder.ManualRecordings));

                case FileType.GeneralRecording:
                case FileType.LogfileFlash:
                case FileType.ErrorLogfile:
                case FileType.LogfileRAM:
                case FileType.SystemLogfile:
                case FileType.SystemReport:
                    return new DirectoryInfo(PathSettings.GetSessionFolder(serialNumber, AdsSessionFolder.Log));
            }

            throw new ArgumentException("GetDirectoryFromFileType not compatible with FileType." + fileType);
        }

        /// <summary>
        /// Suffix used for all Ads Diagnostics data files.
        /// </summary>
        public static readonly string SUFFIX = ".bin";
        /// <summary>
        /// Extension for log files, kept separate from SUFFIX.
        /// </summary>
        public static readonly string LOGFILE_SUFFIX = ".md5";
        /// <summary>
        /// Splits the serial number from the ID in file names, and is used by both parsing methods.
        /// </summary>
        public static readonly char SEPARATOR = '_';
    }
}
