/*
 * Runs a device diagnostics session. A one-second timer either refreshes dynamic data from the
 * connected device or retries the connection, and connection status events run the connect and
 * disconnect sequences. On connect it starts file handling, requests log, history and probe files,
 * checks the firmware part number and MIB version, and loads or creates the session state; on
 * disconnect it saves that state and clears connection errors. Two 25-second watchdog timers turn
 * missing file or trap traffic into connection errors, and the file request methods check for
 * those errors before sending.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Timers;
using System.Windows.Threading;

using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.AdsDiagnostics.Core.Files;
using VelleLia.AdsDiagnostics.Core.Sessions;

using VelleLia.AdsDiagnostics.States;

using VelleLia.Common.Communication;
using VelleLia.Common.Communication.Accessories;
using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.Paths;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model;
using VelleLia.Common.Model.Files;
using VelleLia.Common.Model.Files.Parsing;

namespace VelleLia.AdsDiagnostics.Core
{
    public class OnlineApplication
    {
        /// <summary>
        /// 25,000 ms gives the device 25 s to deliver a file, or a trap-driven reply, after the
        /// connect sequence arms the matching timer.
        /// </summary>
        private const int FILE_TIMEOUT_MS = 25000;
        private const int TRAP_TIMEOUT_MS = 25000;
        private const int FILE_REFRESH_MS = 60*60*1000;
        private const int UPDATE_FREQUENCY_MS = 1000;
        /// <summary>
        /// File name sent by RequestInvalidFile just before the trap watchdog is armed.
        /// </summary>
        private const string NON_EXISTING_FILE = "0000_0000";

        private readonly Timer _updateTimer;
        private readonly Timer _fileRefreshTimer;
        private readonly Timer _fileTimeoutTimer;
        private readonly Timer _trapTimeoutTimer;

        private readonly DeviceMessageHandler _messageHandler;

        /// <summary>
        /// Set by Start and cleared by Stop. The update tick reads it in its finally block, so a
        /// Stop that runs during a tick leaves the timer off.
        /// </summary>
        private bool _started;

        public OnlineApplication()
        {
            // Starts true so Stop saves nothing before a connection has loaded a session; the
            // connect sequence sets it false and the disconnect branch sets it true again.
            StateSaved = true;

            _messageHandler = new DeviceMessageHandler();

            _updateTimer = new Timer(UPDATE_FREQUENCY_MS);
            _updateTimer.Elapsed += OnUpdateTimerElapsed;

            _fileRefreshTimer = new Timer(FILE_REFRESH_MS);
            _fileRefreshTimer.Elapsed += OnRefreshTimerElapsed;

            _fileTimeoutTimer = new Timer(FILE_TIMEOUT_MS);
            _fileTimeoutTimer.Elapsed += OnFileTimeoutTimerElapsed;

            _trapTimeoutTimer = new Timer(TRAP_TIMEOUT_MS);
            _trapTimeoutTimer.Elapsed += OnTrapTimeoutTimerElapsed;

            ApplicationState.Device = new Device();
            DeviceCommunicator.Instance.ConnectionStatusChanged += OnConnectionStatusChanged;
            // Both singletons get the dispatcher of the thread running this constructor, so the
            // constructing thread matters.
            DeviceCommunicator.Instance.Dispatcher = Dispatcher.CurrentDispatcher;
            ApplicationState.LoggedInUser = new User {FirstName = Environment.UserName};

            ApplicationState.DisplayDeviceChanged += OnDisplayDeviceChanged;

            FileHandler.Instance.Dispatcher = Dispatcher.CurrentDispatcher;
            FileHandler.Instance.AlarmReceived += OnAlarmsReceived;
            FileHandler.Instance.FileReceived += OnFileReceived;
            FileHandler.Instance.FileTransferError += OnFileTransferErrorOccurred;
        }

        /// <summary>
        /// Any file transfer error from FileHandler disarms the trap watchdog and clears the trap
        /// error. An error arriving within 25 s of the NON_EXISTING_FILE request therefore keeps
        /// SnmpTrapMessagesNotWorking from being raised.
        /// </summary>
        private void OnFileTransferErrorOccurred(object sender, System.EventArgs e)
        {
            _trapTimeoutTimer.Enabled = false;
            ConnectionErrorState.ClearError(ConnectionError.SnmpTrapMessagesNotWorking);
        }

        private void OnAlarmsReceived(object sender, AlarmReceivedEventArgs e)
        {
            HandleReceivedAlarms(e.Alarms);
        }

        /// <summary>
        /// Any received file disarms the file watchdog and clears its error; after connecting, the
        /// first log file is what this waits for.
        /// </summary>
        private void OnFileReceived(object sender, DeviceFileReceivedEventArgs e)
        {
            _fileTimeoutTimer.Enabled = false;
            ConnectionErrorState.ClearError(ConnectionError.FileTransfersNotWorking);
        }

        /// <summary>
        /// Reached only if the timer is still enabled 25 s after the connect sequence armed it,
        /// meaning no file arrived in that window.
        /// </summary>
        private void OnFileTimeoutTimerElapsed(object sender, ElapsedEventArgs e)
        {
            ConnectionErrorState.ConnectionErrors.Add(new ConnectionErrorDescription(ConnectionError.FileTransfersNotWorking));
        }

        private void OnTrapTimeoutTimerElapsed(object sender, ElapsedEventArgs e)
        {
            ConnectionErrorState.ConnectionErrors.Add(new ConnectionErrorDescription(ConnectionError.SnmpTrapMessagesNotWorking));
        }

        /// <summary>
        /// Matching uses only the first alarm's IdentificationNumberFile, so alarms must be
        /// non-empty because First throws otherwise. If alarms with that id already exist, they
        /// take on the first new alarm's state and nothing is added. Otherwise every new alarm is
        /// appended and the list is re-sorted by descending ID, so IDs 7, 3 plus 5 become 7, 5, 3.
        /// </summary>
        private static void HandleReceivedAlarms(List<Alarm> alarms)
        {
            List<Alarm> oldAlarmWithSameId = ApplicationState.Alarms.Where(ea => ea.IdentificationNumberFile == alarms.First().IdentificationNumberFile).ToList();
            if (oldAlarmWithSameId.Count > 0)
            {
                Alarm newAlarm = alarms.First();
                foreach (Alarm alarm in oldAlarmWithSameId)
                {
                    // Acknowledgement data is copied only once the recording is acknowledged; other
                    // states change just the recording state.
                    if (newAlarm.RecordingFileState == RecordingFileState.Acknowledged)
                    {
                        alarm.AcknowledgeSignature = newAlarm.AcknowledgeSignature;
                        alarm.AcknowledgeTime = newAlarm.AcknowledgeTime;
                    }
                    alarm.RecordingFileState = newAlarm.RecordingFileState;
                }
            }
            else
            {
                foreach (Alarm alarm in alarms)
                    ApplicationState.Alarms.Add(alarm);
                ApplicationState.Alarms.SortDescending(a => a.ID);
            }
        }

        private void OnConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            if (e.IsConnected)
            {
                DateTime startTime = DateTime.Now;
                Debug.WriteLine("Connection established: " + startTime);

                // Order matters here: the endpoint is recorded and FileHandler started before any
                // file request, and the file watchdog is armed only after log files are requested.
                ApplicationState.Device.Data.SerialNumber.BroadcastUpdate();
                
                ApplicationState.Device.IPLatest = ApplicationState.Device.IP;
                ApplicationState.Device.PortLatest = ApplicationState.Device.Port;
                FileHandler.Instance.Start();

                Debug.WriteLine("Serial number change broadcast after " + (DateTime.Now - startTime));

                // RequestLogFiles returns without requesting if any connection error is present;
                // the watchdog is armed in either case.
                RequestLogFiles(ApplicationState.Device.Data.SerialNumber.Value);
                _fileTimeoutTimer.Enabled = true;

                Debug.WriteLine("Log files requested after " + (DateTime.Now - startTime));

                ApplicationState.DisplayDevice = ApplicationState.Device;

                // Runs asynchronously: the part-number check happens in OnWritingEnabled once
                // writing is enabled, so it may finish after the steps below.
                ValidateFirmware();

                ValidateMibFileVersion(ApplicationState.Device.ManufacturerParameters.MibFileVersion.Value);
                Debug.WriteLine("Display device updated after " + (DateTime.Now - startTime));
                
                // Marked unsaved before the session is fetched, so Stop will save it if no
                // disconnect event does. An existing session file is left as is here, while a new
                // session is written at once.
                StateSaved = false;
                State = SessionHandler.GetOrCreateSession(ApplicationState.Device);
                // The session's latest endpoint comes from LastEndPoint, while Device.IPLatest
                // above was copied from Device.IP.
                State.DeviceState.IPLatest = ApplicationState.Device.LastEndPoint.Address.ToString();
                State.DeviceState.PortLatest = ApplicationState.Device.LastEndPoint.Port;
                if (!System.IO.File.Exists(PathSettings.GetSessionStateFile(ApplicationState.Device.SerialNumber)))
                {
                    State?.Save(ApplicationState.Device);
                }

                Debug.WriteLine("Session retrieved after " + (DateTime.Now - startTime));

                // The trap watchdog is armed after the NON_EXISTING_FILE request, giving the
                // resulting transfer error 25 s to arrive.
                RequestHistoryFiles();
                RequestInvalidFile();
                _trapTimeoutTimer.Enabled = true;
                Debug.WriteLine("Done in" + (DateTime.Now - startTime));
            }
            else
            {
                // The watchdogs are stopped before the errors are cleared below, so a late tick
                // cannot add an error afterwards. The session is saved and marked saved so Stop
                // does not save it a second time.
                _fileTimeoutTimer.Enabled = false;
                _trapTimeoutTimer.Enabled = false;

                if (State != null)
                {
                    State.Save(ApplicationState.Device);
                    StateSaved = true;
                }
                ConnectionErrorState.ConnectionErrors.Clear();

                FileHandler.Instance.Stop();
            }
            // Published last in both branches, after the connect or disconnect work has run.
            ApplicationState.IsConnected = e.IsConnected;

        }

        /// <summary>
        /// Compares the version in the local MIB file's name, taken between its first '-' and ".mib",
        /// with the device's; "x-1.5.7.mib" gives "1.5.7".
        /// </summary>
        private void ValidateMibFileVersion(string deviceMibFileVersion)
        {
            // A name without '-' gives mibNameStart = -1, so the substring starts at 0 and "x.mib"
            // yields "x".
            string mibFileName = System.IO.Path.GetFileName(PathSettings.GetFile(AdsFile.MibDefinitions));
            int mibNameStart = mibFileName.IndexOf('-');
            string localMibFileVersion = mibFileName.Substring(mibNameStart + 1, mibFileName.IndexOf(".mib") - mibNameStart - 1);

            if (localMibFileVersion != deviceMibFileVersion)
            {
                Debug.WriteLine("-------Mib-version mismatch-------");
                // A device reporting 1.5.7 only logs the mismatch; any other differing version
                // adds MibFileMismatch.
                if (deviceMibFileVersion != "1.5.7")
                    ConnectionErrorState.ConnectionErrors.Add(new ConnectionErrorDescription(ConnectionError.MibFileMismatch));
            }
            else
            {
                ConnectionErrorState.ClearError(ConnectionError.MibFileMismatch);
            }
        }

        /// <summary>
        /// Refreshes static data, then compares only the text before the first '-' of the device's
        /// firmware part number with that of either configured local part number; an empty or null
        /// device value passes. For example, local "A12-03" and device "A12-07" both give "A12",
        /// which clears VersionMismatch. A differing prefix with showMessage true reports the
        /// error, adds VersionMismatch and records "firmwarePartNumber" in VersionErrors; with
        /// showMessage false it only returns false.
        /// </summary>
        private bool ValidateFirmwarePartNumber(bool showMessage)
        {
            DeviceCommunicator.Instance.UpdateStaticData();

            string firmwarePartNumber = ApplicationState.Device.ManufacturerParameters.FirmwarePartNumber.Value;

            if (firmwarePartNumber == "")
                return true;

            if (firmwarePartNumber != null)
            {
                string[] local1PartNumber = Config.Instance.LocalFirmwarePartNumber1.Split('-');
                string[] local2PartNumber = Config.Instance.LocalFirmwarePartNumber2.Split('-');
                string[] devicePartNumber = firmwarePartNumber.Split('-');

                if (local1PartNumber[0] != devicePartNumber[0] && local2PartNumber[0] != devicePartNumber[0] && showMessage)
                {
                    ErrorHandler.HandleError("AlarmParser.Recording.Parse()", VelleLia.AdsDiagnostics.Language.Properties.Resources.PartNumberMismatch, true, true, false);
                    ConnectionErrorState.ConnectionErrors.Add(new ConnectionErrorDescription(ConnectionError.VersionMismatch));
                    ApplicationState.Device.VersionErrors.Add("firmwarePartNumber");
                    return false;
                }

                if (local1PartNumber[0] == devicePartNumber[0] || local2PartNumber[0] == devicePartNumber[0])
                {
                    ConnectionErrorState.ClearError(ConnectionError.VersionMismatch);
                    return true;
                }
                return false;
            }
            return true;
        }

        private void OnDisplayDeviceChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<IDetailedDeviceDescription> e)
        {
            UpdateDisplayDevice(e.NewValue, e.OldValue);
        }

        private void UpdateDisplayDevice(IDetailedDeviceDescription newDevice, IDetailedDeviceDescription oldDevice)
        {
            // Alarms are cleared even when newDevice is null, which leaves the list empty;
            // otherwise the parser callback refills it.
            ApplicationState.Alarms.Clear();
        
            DateTime startTime = DateTime.Now;
            if (newDevice != null)
                ReadAlarms(newDevice.SerialNumber);

            Debug.WriteLine("Finished reading alarms in: " + (DateTime.Now - startTime));

            State?.Save(ApplicationState.Device);
        }

        /// <summary>
        /// Requests both the flash and the RAM log file, or neither while any connection error is
        /// recorded.
        /// </summary>
        private static void RequestLogFiles(uint serialNumber)
        {
            if (ConnectionErrorState.HasConnectionErrors)
                return;

            DeviceCommunicator.Instance.RequestFile(FileType.LogfileFlash);

            DeviceCommunicator.Instance.RequestFile(FileType.LogfileRAM);
        }

        private static void ReadAlarms(uint serialNumber)
        {
            // Parsed alarms are delivered to OnDeviceAlarmsParsed through the UI thread
            // dispatcher.
            AsyncDeviceFileParser.GetDeviceAlarms(
                serialNumber, 
                OnDeviceAlarmsParsed, 
                ApplicationState.UIThreadDispatcher);
        }

        private static void OnDeviceAlarmsParsed(List<Alarm> alarms)
        {
            foreach (Alarm a in alarms)
                ApplicationState.Alarms.Add(a);
            // Empties the caller's list after its items have been copied into
            // ApplicationState.Alarms.
            alarms.Clear();
        }

        /// <summary>
        /// The timer is paused during the call so a slow update or connect attempt never overlaps
        /// the next tick; finally restarts it even on exceptions, unless Stop ran meanwhile.
        /// </summary>
        private void OnUpdateTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _updateTimer.Enabled = false;
                // When connected each tick refreshes dynamic values, otherwise each tick is a
                // reconnect attempt. Because the timer is re-armed only afterwards, ticks come 1 s
                // after each call returns.
                if (DeviceCommunicator.Instance.IsConnected)
                    DeviceCommunicator.Instance.UpdateDynamicData();
                else
                    DeviceCommunicator.Instance.TryEstablishingConnection();
            }
            finally
            {
                _updateTimer.Enabled = _started;
            }
        }

        private void OnRefreshTimerElapsed(object sender, ElapsedEventArgs e) { }

        private Core.Sessions.Session State { get; set; }

        private bool StateSaved { get; set; }

        /// <summary>
        /// Opens the listening endpoint for device messages on the configured preferred local IP,
        /// or else on the local address matching the device IP. It then enables the update timer,
        /// whose first tick 1 s later tries to connect.
        /// </summary>
        public void Start()
        {
            _started = true;
            if (Config.Instance.SetComputerIP)
            {
                DeviceCommunicator.ListenForMessages(new IPEndPoint(IPAddress.Parse(Config.Instance.PreferredLocalIP), Config.Instance.ServerPort));
            }
            else
            {
                DeviceCommunicator.ListenForMessages(new IPEndPoint(CommunicationHelper.GetLocalMatchingIP(Config.Instance.DeviceIP), Config.Instance.ServerPort));
            }
            _updateTimer.Enabled = true;
        }

        /// <summary>
        /// Does nothing if not started. Saves the session only if the disconnect handler
        /// has not already saved it, then stores the current local IP as preferred for the next
        /// Start.
        /// </summary>
        public void Stop()
        {
            if (!_started)
                return;

            _started = false;
            _updateTimer.Enabled = false;

            if (!StateSaved && State != null)
                State.Save(ApplicationState.Device);

            DeviceCommunicator.Instance.Disconnect();

            FileHandler.Instance.Stop();

            // Start reuses this stored address when SetComputerIP is set.
            Config.Instance.PreferredLocalIP = ApplicationState.LocalEndpoint.Address.ToString();
            Config.Instance.SaveConfiguration();
        }

        /// <summary>
        /// Like RequestSystemReport, skips the request while any connection error is recorded.
        /// </summary>
        public static void RequestHistoryFiles()
        {
            if (ConnectionErrorState.HasConnectionErrors)
                return;

            DeviceCommunicator.Instance.RequestFile(FileType.LogfileFlash, true);
        }

        public static void RequestSystemReport()
        {
            if (ConnectionErrorState.HasConnectionErrors)
                return;

            DeviceCommunicator.Instance.RequestFile(FileType.SystemReport, true);
        }

        private void RequestInvalidFile()
        {
            // A file transfer error from this request is what lets OnFileTransferErrorOccurred
            // disarm the trap watchdog.
            DeviceCommunicator.Instance.RequestFile(NON_EXISTING_FILE);
        }

        private void ValidateFirmware()
        {
            AsyncDeviceCommunicator.EnableWriting(OnWritingEnabled, null);
        }

        private void DisableWriteAccess()
        {
            AsyncDeviceCommunicator.DisableWriting(null, null);
        }

        /// <summary>
        /// Write access stays open only for the part-number check and is closed right after it.
        /// </summary>
        private void OnWritingEnabled()
        {
            ValidateFirmwarePartNumber(true);
            DisableWriteAccess();
        }
    }
}
