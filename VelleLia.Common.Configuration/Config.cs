/*
 * Holds the application's settings, such as window placement, ports, device address history, alarm
 * and error texts, and the device signal layout, as one shared object loaded lazily from a
 * configuration file. The first read of Instance deserializes the file and parses the MIB
 * definitions file. It then uses reflection to copy a signal name and data type from the matching
 * MIB entry into each SignalConfiguration under DeviceConfiguration it can match. After that, the
 * stored DeviceIP is added to the address history. Changes are made on the shared object and are
 * written back by SaveConfiguration, which serializes the whole instance to the same file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Quavono.General.FileHandling;
using VelleLia.Common.Communication.Snmp.Mib;
using VelleLia.Common.ErrorHandling;
using System.Windows.Forms;
using VelleLia.Common.Configuration.ConfigurationObjects;
using System.Reflection;
using VelleLia.Common.Configuration.Paths;


namespace VelleLia.Common.Configuration
{
    [Serializable]
    public class Config
    {
        #region Private Values

        /// <summary>
        /// Backing field for Instance; once it is loaded, every caller of Instance shares this one
        /// object.
        /// </summary>
        static Config _instance;

        bool setComputerIP;
        bool showVelleLiaTab;
        bool discardOldSamplesIn24Hours;
        bool automaticAcknowledge;
        bool enableOfflineSelection;

        string localFirmwarePartNumber1;
        string localFirmwarePartNumber2;

        string articleNumber;

        double windowPositionLeft;
        double windowPositionTop;
        double windowPositionWidth;
        double windowPositionHeight;

        int serverPort;
        int ftpServerPort;

        string deviceIP;
        string preferredLocalIP;
        /// <summary>
        /// History of device addresses; it may be unset after loading, in which case
        /// AddDeviceAddress creates it.
        /// </summary>
        List<String> previousDeviceIPs;
        int devicePort;
        string community;

        List<AlarmDescription> alarmDescriptions;
        List<SystemErrorDescription> systemErrorDescriptions;

        /// <summary>
        /// Root of the tree that the signal walk fills after loading; ProgramErrors is not passed
        /// to that walk.
        /// </summary>
        DeviceConfiguration deviceConfiguration;
        DeviceErrorConfiguration programErrors;
        #endregion

        #region Properties

        public bool SetComputerIP
        {
            get { return setComputerIP; }
            set { setComputerIP = value; }
        }

        public bool ShowVelleLiaTab
        {
            get { return showVelleLiaTab; }
            set { showVelleLiaTab = value; }
        }

        public bool DiscardOldSamplesIn24hours
        {
            get { return discardOldSamplesIn24Hours; }
            set { discardOldSamplesIn24Hours = value; }
        }

        public bool AutomaticAcknowledge
        {
            get { return automaticAcknowledge; }
            set { automaticAcknowledge = value; }
        }

        public bool EnableOfflineSelection
        {
            get { return enableOfflineSelection; }
            set { enableOfflineSelection = value; }
        }

        public string LocalFirmwarePartNumber1
        {
            get { return localFirmwarePartNumber1; }
            set { localFirmwarePartNumber1 = value; }
        }

        public string LocalFirmwarePartNumber2
        {
            get { return localFirmwarePartNumber2; }
            set { localFirmwarePartNumber2 = value; }
        }

        public string ArticleNumber
        {
            get { return articleNumber; }
            set { articleNumber = value; }
        }

        public double WindowPositionLeft
        {
            get { return windowPositionLeft; }
            set { windowPositionLeft = value; }
        }

        public double WindowPositionTop
        {
            get { return windowPositionTop; }
            set { windowPositionTop = value; }
        }

        public double WindowPositionWidth
        {
            get { return windowPositionWidth; }
            set { windowPositionWidth = value; }
        }

        public double WindowPositionHeight
        {
            get { return windowPositionHeight; }
            set { windowPositionHeight = value; }
        }

        public int ServerPort
        {
            get { return serverPort; }
            set { serverPort = value; }
        }

        public int FtpServerPort
        {
            get { return ftpServerPort; }
            set { ftpServerPort = value; }
        }

        public string DeviceIP
        {
            get { return deviceIP; }
            set { deviceIP = value; }
        }

        public string PreferredLocalIP
        {
            get { return preferredLocalIP; }
            set { preferredLocalIP = value; }
        }

        public List<String> PreviousDeviceIPs
        {
            get { return previousDeviceIPs; }
            set { previousDeviceIPs = value; }
        }

        public int DevicePort
        {
            get { return devicePort; }
            set { devicePort = value; }
        }

        public string Community
        {
            get { return community; }
            set { community = value; }
        }


        public List<AlarmDescription> AlarmDescriptions
        {
            get { return alarmDescriptions; }
            set { alarmDescriptions = value; }
        }

        public List<SystemErrorDescription> SystemErrorDescriptions
        {
            get { return systemErrorDescriptions; }
            set { systemErrorDescriptions = value; }
        }

        public DeviceConfiguration DeviceConfiguration
        {
            get { return deviceConfiguration; }
            set { deviceConfiguration = value; }
        }


        public DeviceErrorConfiguration ProgramErrors
        {
            get { return programErrors; }
            set { programErrors = value; }
        }
        #endregion

        /// <summary>
        /// Recursively visits every public property of obj. A SignalConfiguration value gets its
        /// SignalName and DataType from the first MIB definition whose Name equals its MibName.
        /// Lists of AlarmDescription or SystemErrorDescription are skipped, and any other non-null
        /// value is descended into with the same list. For example, if a signal's MibName is
        /// "reset" and the list holds "Reset" and then "reset", only the second entry matches,
        /// because the comparison is case-sensitive.
        /// </summary>
        private static void AssignSignals(object obj, List<MibDefinition> mibDefinitions)
        {
            // Ends the recursion at null sub-objects, so unset groups are left untouched.
            if (obj == null) return;

            var properties = obj.GetType().GetProperties();
            foreach (PropertyInfo property in properties)
            {
                var propertyValue = property.GetValue(obj, null);

                if (propertyValue is SignalConfiguration)
                {
                    var sigCfg = (SignalConfiguration) propertyValue;

                    //Assign the signal
                    for (int i = 0; i < mibDefinitions.Count; i++)
                    {
                        if (string.Compare(mibDefinitions[i].Name, sigCfg.MibName, false) == 0)
                        {
                            sigCfg.SignalName = mibDefinitions[i].Signal;
                            sigCfg.DataType = mibDefinitions[i].SnmpType;
                            // Removing the used definition means each MIB entry fills at most one
                            // signal, and later searches scan a shorter list. A second signal with
                            // the same MibName is filled only if the list held that name twice.
                            mibDefinitions.RemoveAt(i);
                            break;
                        }
                    }
                }
                else if (propertyValue is List<AlarmDescription> || propertyValue is List<SystemErrorDescription>)
                    continue; //Ignore
                //Assign signals to children
                else if (propertyValue != null) AssignSignals(propertyValue, mibDefinitions);
            }
        }

        #region Common

        /// <summary>
        /// Static Instance property for the singelton Config class.
        /// Also reads the configuration from XML the first time it is referenced.
        /// </summary>
        public static Config Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Loading runs only on the first access; later reads return the same object
                    // without touching the file.
                    _instance = ReadConfiguration();
                    // Seeds the address history with the address stored in the file, and adds
                    // nothing if that address is already listed.
                    _instance.AddDeviceAddress(_instance.DeviceIP);
                }
                return _instance;
            }
        }

        static Config ReadConfiguration()
        {
            try
            {
                var xmlPath = PathSettings.GetFile(AdsFile.Configuration);

                // A missing file is turned into an exception so it takes the same catch path as a
                // failed parse.
                if (!File.Exists(xmlPath))
                    throw new Exception("Failed to find file " + xmlPath);

                Config configuration = FileTools.DeserializeFile<Config>(xmlPath);
                MibParser mibParser = new MibParser(PathSettings.GetFile(AdsFile.MibDefinitions));
                // Must run after deserialization, because the signal objects only exist once the
                // file has been read. The MIB list is consumed as signals are matched.
                AssignSignals(configuration.DeviceConfiguration, mibParser.MibDefinitions);
                return configuration;
            }
            catch (Exception ex)
            {
                // Any failure, including a missing or unreadable MIB file, shows a message box and
                // goes to the error handler. The method then returns null instead of throwing.
                MessageBox.Show("Failed to read configuration! If this problem persists, please try to reinstall the application. Details:\n" + ex.Message);
                ErrorHandler.HandleError(ex, "Config.ReadConfiguration", "Error when reading configuration file", true, true, true);
                return null;
            }
        }

        /// <summary>
        /// Saves the current configuration to the xml file.
        /// </summary>
        public bool SaveConfiguration()
        {
            try
            {
                // Writes the whole object, so everything changed in memory since loading is
                // persisted, including the address history.
                FileTools.SerializeObject<Config>(PathSettings.GetFile(AdsFile.Configuration), this);
                return true;
            }
            catch (UnauthorizedAccessException uaEx)
            {
                // Only access-denied errors are caught and turned into false; any other exception
                // from writing propagates to the caller.
                ErrorHandler.HandleError(uaEx, "SaveConfiguration", "Failed to write to the configuration file, is it being used by another program? Close any other programs using the configuration file and try again!", true, true, false);
                return false;
            }
        }

        /// <summary>
        /// Gets a AlarmDescription object from the Config.
        /// If it can't find it, null will be returned.
        /// </summary>
        /// <param name="errorCode">Errorcode to search for</param>
        /// <returns></returns>
        public AlarmDescription GetAlarmDescription(uint errorCode)
        {
            // Returns the first entry whose Error equals the code, so any later duplicates are
            // never returned. If the list is null, Where throws ArgumentNullException.
            return AlarmDescriptions.Where(ad => ad.Error == errorCode).FirstOrDefault();
        }

        /// <summary>
        /// Gets a SystemErrorDescription object from the Config.
        /// If it can't find it, null will be returned.
        /// </summary>
        /// <param name="systemErrorCode">System error code to search for</param>
        /// <returns></returns>
        public SystemErrorDescription GetSystemErrorDescription(uint systemErrorCode)
        {
            // Uses the same first-match rule as GetAlarmDescription, applied to the system error
            // list.
            return SystemErrorDescriptions.Where(ad => ad.Error == systemErrorCode).FirstOrDefault();
        }

        /// <summary>
        /// Adds a device address to the saved addresses.
        /// </summary>
        /// <param name="deviceAddress">The address to add.</param>
        public void AddDeviceAddress(string deviceAddress)
        {
            // Creates the history on demand, since the file may leave it unset.
            if (PreviousDeviceIPs == null)
                PreviousDeviceIPs = new List<String>();

            // IndexOf uses exact string equality, so the same address is never stored twice.
            // Addresses that differ only in case or spacing are each stored.
            if (PreviousDeviceIPs.IndexOf(deviceAddress) < 0)
                PreviousDeviceIPs.Add(deviceAddress);
        }
        #endregion
    }
}
