using System;
using System.Windows.Forms;
using System.IO;
 
namespace VelleLia.Common.Configuration.Paths
{
    /// <summary>
    /// Provides full paths to the application's directories and files on disk.
    /// </summary>
    public class PathSettings
    {
        #region Constants
        // Application specific directories
        private const string COMPANY_NAME = "Dorbetec & Draravo";
        private const string APPLICATION_NAME = "ADS Online";
        private const string FTP_FOLDER = "FTP";
        private const string IMAGES_FOLDER = "Images";
        /// <summary>
        /// This is a relative path of two levels, Images\Devices, so device images always sit
        /// inside the general image folder.
        /// </summary>
        private static readonly string DEVICE_IMAGES_FOLDER = Path.Combine(IMAGES_FOLDER, "Devices");
        private const string DOCUMENTATION_FOLDER = "Documentation";
        private const string LOGGER_FOLDER = "Logs";
		private const string CONFIGURATION_FOLDER = "Configuration";
        /// <summary>
        /// Name of 'Session' Directory
        /// </summary>
        private const string SESSIONS_FOLDER             = "Sessions";
        /// <summary>
        /// Name of a session's 'Session Recordings' Directory (Sessions->'SerialNumber')
        /// </summary>
        private const string SESSION_RECORDINGS_FOLDER         = "Recordings";
        /// <summary>
        /// Name of a session's 'Alarm Recordings' Directory (Recordings->Alarms)
        /// </summary>
        private const string SESSION_RECORDINGS_ALARMS_FOLDER  = "Alarms";
        /// <summary>
        /// Name of a session's 'Manual Recordings' Directory (Recordings->Manual)
        /// </summary>
        private const string SESSION_RECORDINGS_MANUAL_FOLDER  = "Manual";
        /// <summary>
        /// Name of a session's 'History Recordings' Directory (Recordings->Default)
        /// </summary>
        private const string SESSION_RECORDINGS_DEFAULT_FOLDER = "Default";
        
        // Application specific files
        private const string CONFIG_FILE = "configuration.xml";
        /// <summary>
        /// The file name carries a version, so replacing the MIB definitions with a new one means
        /// changing this constant to match the deployed file.
        /// </summary>
        private const string MIB_FILE = "ADS-1.5.8.1.mib";
        private const string LOG_FILE = "default.log";
        private const string SESSION_STATE_FILE = "SessionState.xml";
        private const string PDF_HELP_FILE_En = "ADS_Online_Manual_En.pdf";
        private const string PDF_HELP_FILE_De = "ADS_Online_Manual_De.pdf";

        #endregion

        #region Public API
        /// <summary>
        /// Gets full path to the specified ADS directory on disk.
        /// </summary>
        /// <remarks>
        /// Paths are dependent on the current logged on user and the operating system that the application
        /// is running under.
        /// </remarks>
        /// <param name="folder">The specified ADS directory that we want the full path to.</param>
        /// <returns>A string path to the specified ADS directory on disk.</returns>
        public static string GetFolder(AdsFolder folder)
        {
            // Each case returns a fresh string built from the current data root. Callers should
            // not assume the folder exists.
            switch (folder)
            {
                case AdsFolder.Configuration:
                    return GetConfigRoot();
                case AdsFolder.DeviceImages:
                    return GetDeviceImagesFolder();
                case AdsFolder.Documentation:
                    return GetDocumentationFolder();
                case AdsFolder.FTP:
                    return GetFtpFolder();
                case AdsFolder.Images:
                    return GetImageFolder();
                case AdsFolder.Logs:
                    return GetLogFolder();
                case AdsFolder.Sessions:
                    return GetSessionsFolder();
                default:
                    // Concatenating the enum gives its name, or its number if the value is not
                    // defined in AdsFolder. Only the seven listed values return a path.
                    throw new DirectoryNotFoundException("The specified ADS directory was not found: " + folder);
            }
        }
        /// <summary>
        /// Gets a full path to the specified process session folder on disk.
        /// </summary>
		/// <remarks>
		/// Paths are dependent on the current logged on user and the operating system that the application
		/// is running under.
		/// </remarks>
		/// <param name="folder">The specified session directory that we want the full path to.</param>
        /// <param name="serialNumber">
        /// unsigned integer that holds the serial number of the device to which the returned path corresponds.
        /// </param>
        /// <returns>A string path to the specified session directory on disk.</returns>
        public static string GetSessionFolder(uint serialNumber, AdsSessionFolder folder)
        {
            // Every case derives from the device folder under Sessions, so the serial number
            // decides the whole subtree.
            switch (folder)
            {
                case AdsSessionFolder.Root:
                    return GetSessionFolder(serialNumber);
                case AdsSessionFolder.AlarmRecordings:
                    return GetSessionRecordingsAlarmFolder(serialNumber);
                case AdsSessionFolder.HistoryRecordings:
                    return GetSessionRecordingsDefaultFolder(serialNumber);
                case AdsSessionFolder.ManualRecordings:
                    return GetSessionRecordingsManualFolder(serialNumber);
                case AdsSessionFolder.Recordings:
                    return GetSessionRecordingsFolder(serialNumber);
                case AdsSessionFolder.Log:
                case AdsSessionFolder.Communiction:
                case AdsSessionFolder.Diagnostics:
                case AdsSessionFolder.Exports:
                case AdsSessionFolder.Reports:
                    // These folders lie directly in the session folder and carry the member's name.
                    return Path.Combine(GetSessionFolder(serialNumber), folder.ToString());
                default:
                    // An undefined AdsSessionFolder value ends up here. All defined values are
                    // handled above.
                    throw new DirectoryNotFoundException("The specified ADS directory was not found: " + folder);
            }
        }

        /// <summary>
        /// Gets a full path to the specified session state file on disk.
        /// </summary>
        /// <param name="serialNumber">
        /// An unsigned integer that holds the serial number of the device to which the returned path corresponds.
        /// </param>
        /// <returns>a string path to the specified session state file on disk.</returns>
        public static string GetSessionStateFile(uint serialNumber)
        {
            // The session folder is not created here. Callers writing the state file must make
            // sure the folder exists first.
            return Path.Combine(GetSessionFolder(serialNumber, AdsSessionFolder.Root), SESSION_STATE_FILE);
        }
        /// <summary>
        /// Gets a full path to the provided file name in the image folder.
        /// </summary>
        /// <remarks>
        /// Paths are dependent on the current logged on user and the operating system that the application
        /// is running under.
        /// </remarks>
        /// <param name="imageName">a string name of an image file contained in the image directory.</param>
        /// <returns>a string path to the specified image file stored in the image directory.</returns>
        public static string GetImage(string imageName)
        {
            // The name is not checked. If imageName is rooted, Path.Combine returns imageName as
            // is and the image folder is dropped. A null name throws ArgumentNullException.
            return Path.Combine(GetImageFolder(), imageName);
        }
        /// <summary>
        /// Gets a full path to the specified ADS file on disk.
        /// </summary>
        /// <remarks>
        /// Paths are dependent on the current logged on user and the operating system that the application
        /// is running under.
        /// </remarks>
        /// <param name="file">The specified ADS file that we want the full path to.</param>
        /// <returns>A string path to the specified ADS file on disk.</returns>
        public static string GetFile(AdsFile file)
        {
            // Files resolve through GetFolder, so they follow the same OS-dependent root as the
            // folders.
            switch (file)
            {
                case AdsFile.Configuration:
                    return GetConfigFile();
                case AdsFile.MibDefinitions:
                    return GetMibFile();
                case AdsFile.PDFHelpFileEn:
                    return GetPdfHelpFileEn();
                case AdsFile.PDFHelpFileDe:
                    return GetPdfHelpFileDe();
                case AdsFile.Log:
                    return GetLogFile();
                case AdsFile.GeneralHelp:
                case AdsFile.ConnectionHelp:
                case AdsFile.ContactHelp:
                    // The help pages lie in Documentation and carry the member's name.
                    return Path.Combine(GetFolder(AdsFolder.Documentation), file + ".html");
                default:
                    // Any value cast from outside the enum lands here and throws.
                    throw new FileNotFoundException("The specified ADS file was not found: " + file);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Gets a full path to the ADS log folder on the current logged on user's disk.
        /// </summary>
        /// <returns>A path to the ADS log folder on the current logged on user's disk.</returns>
        private static string GetLogFolder()
        {
            // On older Windows this resolves beneath the executable's folder; on newer Windows it
            // resolves beneath the public documents root.
            return Path.Combine(GetPublicReadWriteFolder().FullName, LOGGER_FOLDER);
        }
        /// <summary>
        /// Gets a full path to the ADS configuration folder.
        /// </summary>
        /// <returns>A path to the ADS configuration folder on the current logged on user's disk.</returns>
        private static string GetConfigRoot()
        {
            // Configuration and the MIB file share this folder.
            return Path.Combine(GetPublicReadWriteFolder().FullName, CONFIGURATION_FOLDER);
        }
        /// <summary>
        /// Gets a folder in the public documents folder with read and write access.
        /// </summary>
        /// <returns>a DirectoryInfo object to the read and write folder.</returns>
        private static DirectoryInfo GetPublicReadWriteFolder()
        {
            //if the OS major version is above 5 the path is C:\Users\Public\Documents\COMPANY_NAME\APPLICATION_NAME
            //otherwise it is the startup path of the application

            if (Environment.OSVersion.Version.Major <= 5)
            {
                DirectoryInfo path;
                path = new DirectoryInfo(Application.StartupPath);

                // A startup folder named "debug" or "ide" is treated as a development run, and
                // paths resolve to the installed copy under Program Files instead of the build
                // output. The name match ignores case.
                if (path.Name.Equals("debug", StringComparison.InvariantCultureIgnoreCase)
                    || path.Name.Equals("ide", StringComparison.InvariantCultureIgnoreCase))
                {
                    DirectoryInfo altPath = new DirectoryInfo("C:\\Program Files\\Dorbetec & Draravo\\ADS Online");
                    if (altPath.Exists) return altPath;

                    // This fallback is returned without checking that it exists, so a development
                    // run on a machine with neither install folder gets a path that is not there.
                    return new DirectoryInfo("C:\\Program Files (x86)\\Dorbetec & Draravo\\ADS Online");
                }
                
                return path;
            }
            else
            {
                // On Windows 6 and later, data lives in a shared folder that is fixed rather than
                // per user, so every account on the machine sees the same configuration, logs and
                // sessions.
                DirectoryInfo dataFilePath = new DirectoryInfo(
                   String.Format(@"C:\Users\Public\Documents\{0}\{1}", COMPANY_NAME,APPLICATION_NAME));
                
                if (!dataFilePath.Exists)
                {
                    // Create makes any missing parent folders as well, so the company and
                    // application levels appear together. It throws if the user cannot write to
                    // the public documents folder. Only this root is created here; Logs, Sessions
                    // and the other subfolders are never created by this class.
                    dataFilePath.Create();
                }                
                return dataFilePath;
            }
        }
        /// <summary>
        /// Gets the full path to a session folder on the current logged on user's disk.
        /// </summary>
        /// <param name="serialNumber">
        /// The serial number of the device to which the returned path corresponds.
        /// </param>
        /// <returns>The path of the session folder on the current logged on user's disk.</returns>
        private static String GetSessionFolder(uint serialNumber)
        {
            // The serial number is written in decimal with no padding. For example, 1234 gives
            // <root>\Sessions\1234 and 0 gives <root>\Sessions\0. Every path for a device is built
            // from this folder.
            return Path.Combine(GetPublicReadWriteFolder().FullName, SESSIONS_FOLDER, serialNumber.ToString());
        }


        /// <summary>
        /// This returns the parent of every per-device folder and does not include a serial number.
        /// </summary>
        private static String GetSessionsFolder()
        {
            return Path.Combine(GetPublicReadWriteFolder().FullName, SESSIONS_FOLDER);
        }
        /// <summary>
        /// gets the full path to a Session's Recordings folder on the current logged on user's disk.
        /// </summary>
        /// <param name="serialNumber">
        /// An unsigned integer that holds the serial number of the device to which the returned path corresponds.
        /// </param>
        /// <returns>The path of the session's 'Recordings' folder on the current logged on user's disk.</returns>
        private static String GetSessionRecordingsFolder(uint serialNumber)
        {
            // This goes through the public GetSessionFolder with Root, so it resolves to the same
            // folder as GetSessionStateFile. The state file and the recordings always share one
            // device folder.
            return Path.Combine(GetSessionFolder(serialNumber, AdsSessionFolder.Root), SESSION_RECORDINGS_FOLDER);
        }
        /// <summary>
        /// Gets the full path to a Session's Alarm Recording folder on the current logged on user's disk.
        /// </summary>
        /// <param name="serialNumber">
        /// unsigned integer that holds the serial number of the device to which the returned path corresponds.
        /// </param>
        /// <returns>
        /// A session's 'Alarm Recordings' folder on the current logged on user's disk.
        /// </returns>
        private static String GetSessionRecordingsAlarmFolder(uint serialNumber)
        {
            // This builds on the Recordings level, so serial 1234 gives
            // <root>\Sessions\1234\Recordings\Alarms. If the layout of Recordings changes, it
            // moves all three recording subfolders with it.
            return Path.Combine(GetSessionFolder(serialNumber,AdsSessionFolder.Recordings), SESSION_RECORDINGS_ALARMS_FOLDER);
        }
        /// <summary>
        /// Gets the full path to a Session's Default Recording folder on the current logged on user's disk.
        /// </summary>
        /// <param name="serialNumber">
        /// An unsigned integer that holds the serial number of the device to which the returned path corresponds.
        /// </param>
        /// <returns>The session's 'Default Recordings' folder on the current logged on user's disk.</returns>
        private static String GetSessionRecordingsDefaultFolder(uint serialNumber)
        {
            return Path.Combine(GetSessionFolder(serialNumber, AdsSessionFolder.Recordings), SESSION_RECORDINGS_DEFAULT_FOLDER);
        }
        /// <summary>
        /// Gets the full path to a Session's Manual Recording folder on the current logged on user's disk.
        /// </summary>
        /// <param name="serialNumber">
        /// An unsigned integer that holds the serial number of the device to which the returned path corresponds.
        /// </param>
        /// <returns>The session's 'Manual Recordings' folder on the current logged on user's disk.</returns>
        private static string GetSessionRecordingsManualFolder(uint serialNumber)
        {
            return Path.Combine(GetSessionFolder(serialNumber, AdsSessionFolder.Recordings), SESSION_RECORDINGS_MANUAL_FOLDER);
        }
        /// <summary>
        /// Gets the full path to the Ftp folder on the current logged on user's disk.
        /// </summary>
        /// <returns>path to the Ftp folder on the current logged on user's disk.</returns>
        private static String GetFtpFolder()
        {
            // The FTP transfer folder sits directly under the data root.
            return Path.Combine(GetPublicReadWriteFolder().FullName, FTP_FOLDER);
        }
        /// <summary>
        /// Gets the full path to the image folder on the current logged on user's disk.
        /// </summary>
        /// <returns>path to the image folder on the current logged on user's disk.</returns>
        private static string GetImageFolder()
        {
            // GetImage and the device images folder both build on this path.
            return Path.Combine(GetPublicReadWriteFolder().FullName, IMAGES_FOLDER);
        }
        /// <summary>
        /// Gets the full path to the device images folder on the current logged on user's disk.
        /// </summary>
        /// <returns>path to the device images folder on the current logged on user's disk.</returns>
        private static string GetDeviceImagesFolder()
        {
            // Combining with the two-level relative name gives <root>\Images\Devices.
            return Path.Combine(GetPublicReadWriteFolder().FullName, DEVICE_IMAGES_FOLDER);
        }
        /// <summary>
        /// Gets the full path to the document folder on the current logged on user's disk.
        /// </summary>
        /// <returns>path to the documentation folder on the current logged on user's disk.</returns>
        private static string GetDocumentationFolder()
        {
            // This is the same folder as the one the PDF help files use.
            return Path.Combine(GetPublicReadWriteFolder().FullName, DOCUMENTATION_FOLDER);
        }
        /// <summary>
        /// Gets the full path to the ADS configuration file on the current logged on user's disk.
        /// </summary>
        /// <returns>The path of the ADS configuration file on the current logged on user's disk.</returns>
        private static string GetConfigFile()
        {
            // This goes through GetFolder, so on newer Windows each call can create the data root
            // as a side effect.
            return Path.Combine(GetFolder(AdsFolder.Configuration), CONFIG_FILE);
        }
        /// <summary>
        /// Gets the full path to the ADS device list mib definition file on the current logged on user's disk.
        /// </summary>
        /// <returns>The path of the ADS device list mib file on the current logged on user's disk.</returns>
        private static string GetMibFile()
        {
            // The MIB file sits next to configuration.xml.
            return Path.Combine(GetFolder(AdsFolder.Configuration), MIB_FILE);
        }
        /// <summary>
        /// Gets the full path to the ADS log file on the current logged on user's disk.
        /// </summary>
        /// <returns>The path of the ADS log file on the current logged on user's disk.</returns>
        private static string GetLogFile()
        {
            // The log goes directly into Logs under the data root, so on older Windows it sits
            // under the install folder. That folder must be writable by the user running the
            // program.
            return Path.Combine(GetFolder(AdsFolder.Logs), LOG_FILE);
        }
        /// <summary>
        /// Gets the full path to the English ADS PDF Help file.
        /// </summary>
        /// <returns>The path of the English ADS PDF Help file.</returns>
        private static String GetPdfHelpFileEn()
        {
            // The manuals are looked up in Documentation under the data root. On newer Windows
            // this is the shared public folder, not the install folder, so the PDFs must be placed
            // there.
            return Path.Combine(GetFolder(AdsFolder.Documentation), PDF_HELP_FILE_En);
        }
        /// <summary>
        /// Gets the full path to the German ADS PDF Help file.
        /// </summary>
        /// <returns>The path of the German ADS PDF Help file.</returns>
        private static String GetPdfHelpFileDe()
        {
            return Path.Combine(GetFolder(AdsFolder.Documentation), PDF_HELP_FILE_De);
        }
        #endregion
    }

    /// <summary>
    /// Indicates the various systemwide files.
    /// </summary>
    public enum AdsFile
    {
        /// <summary>
        /// Indicates the location of the system configuration file.
        /// </summary>
        Configuration,
        /// <summary>
        /// Indicates the location of the system MIB Definitions file.
        /// </summary>
        MibDefinitions,
        /// <summary>
        /// Indicates the location of the system General Help file.
        /// </summary>
        GeneralHelp,
        /// <summary>
        /// Indicates the location of the system Connection Help file.
        /// </summary>
        ConnectionHelp,
        /// <summary>
        /// Indicates the location of the system Contact Help file.
        /// </summary>
        ContactHelp,
        /// <summary>
        /// Indicates the location of the system log file.
        /// </summary>
        Log,
        /// <summary>
        /// Indicates the location of the system English PDF Help file.
        /// </summary>
        PDFHelpFileEn,
        /// <summary>
        /// Indicates the location of the system German PDF Help file.
        /// </summary>
        PDFHelpFileDe
    }

    /// <summary>
    /// Indicates the location of the given directory
    /// </summary>
    public enum AdsFolder
    {
        /// <summary>
        /// The location of the FTP folder.
        /// </summary>
        FTP,
        /// <summary>
        /// The location of the Images folder.
        /// </summary>
        Images,
        /// <summary>
        /// The location of the Device Images folder.
        /// </summary>
        DeviceImages,
        /// <summary>
        /// The location of the Documentation folder.
        /// </summary>
        Documentation,
        /// <summary>
        /// The location of the Logs folder.
        /// </summary>
        Logs,
        /// <summary>
        /// The location of the configuration folder.
        /// </summary>
        Configuration,
        /// <summary>
        /// The location of the session folder.
        /// </summary>
        Sessions
    }

    /// <summary>
    /// Indicates the folder within a session directory
    /// </summary>
    public enum AdsSessionFolder
    {
        /// <summary>
        /// The session folder's root.
        /// </summary>
        Root,
        /// <summary>
        /// The session folder's recordings folder.
        /// </summary>
        Recordings,
        /// <summary>
        /// The session folder's manual recordings folder.
        /// </summary>
        ManualRecordings,
        /// <summary>
        /// The session folder's history recordings folder.
        /// </summary>
        HistoryRecordings,
        /// <summary>
        /// The session folder's alarm recordings folder.
        /// </summary>
        AlarmRecordings,
        /// <summary>
        /// The session folder's log files folder (device logs, general recordings, system reports).
        /// </summary>
        Log,
        Communiction,
        Diagnostics,
        Exports,
        Reports
    }
}
