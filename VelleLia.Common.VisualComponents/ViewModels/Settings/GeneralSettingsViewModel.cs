/*
 * Backs the general settings screen. It edits the device endpoint, the three SNMP and TFTP ports,
 * the local network address and the device's customer label, and records validation errors per
 * property. Edits are compared with the saved configuration and the live application state, and
 * every change re-evaluates the lazily created save and reset commands. Saving runs in stages: it
 * rebinds the listener to a new local address, moves the trap port, reconnects to a new device
 * endpoint and restarts file transfers on a new TFTP port, and it persists the configuration along
 * the way. Network, connection and device events keep the address list, the selection and the
 * subnet check current.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Quavono.MvvmLibrary.Commands;
using Quavono.MvvmLibrary.ViewModels;
using VelleLia.AdsDiagnostics.Core;
using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.AdsDiagnostics.Core.Sessions;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.VisualComponents.ViewModels.Accessories;
using VelleLia.Common.Communication;
using VelleLia.Common.Communication.Accessories;
using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.Paths;
using VelleLia.Common.Model.Helpers;

namespace VelleLia.Common.VisualComponents.ViewModels.Settings
{
    public class GeneralSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Each command is created on the first read of its ICommand property and is null until
        /// then, so the change notifiers check for null.
        /// </summary>
        private DelegateCommand _saveConnectionCommand;
        private DelegateCommand _resetConnectionCommand;
        private DelegateCommand _saveEncoderNameCommand;
        private DelegateCommand _resetEncoderNameCommand;

        private string _encoderName = string.Empty; //stores the encoder name/label
        private string _encoderIP = string.Empty; //stores the encoder ip
        private IPEndPoint _encoderEndpoint; //stores the encoder endpoint made of the IP and port from the text fields above
        private int _snmpPort = 0; //stores the preferred port that the encoder should use for sending and receiving snmp commands
        private int _snmpTrapPort = 0; //stores the port that the ADS Diagnostics tool should listen to for snmp messages(traps)
        private int _tftpPort = 0; //stores the port that the ADS Diagnostics tool should listen to for TFTP connections (file transfers)
        private Encoding enc = new UTF8Encoding(); //gets UTF8 encoding for converting to UTF8 bytes
        /// <summary>
        /// Set to false when a configuration save fails; ConnectionSettingsHaveChanged then reports
        /// a change, so save and reset stay enabled for a retry.
        /// </summary>
        private bool _lastSaveSucceeded = true;
        /// <summary>
        /// When set through SelectedLocalIP this holds the matching instance from LocalIPs; the
        /// constructor and SaveConnectionSettings write it directly.
        /// </summary>
        private IPAddress _selectedLocalIP;
        private Visibility _portVisibility;
        private ObservableCollection<IPAddress> _localIPs;
        /// <summary>
        /// Sessions found on disk, with at most one per device endpoint, because loading skips
        /// endpoints that are already listed.
        /// </summary>
        private ObservableCollection<Session> _sessionStates;
        public ObservableCollection<IPAddress> LocalIPs { get { return _localIPs; } private set { _localIPs = value; } }
        public ObservableCollection<Session> SessionStates { get { return _sessionStates; } private set { _sessionStates = value; } }

        public GeneralSettingsViewModel()
        {
            // In the designer no configuration or application state is read and no event is
            // subscribed.
            if (!IsInDesignMode)
            {
                // This also sets SnmpPort from the endpoint's port; the port fields below are then
                // loaded from the configuration.
                DeviceIP = EndPointFormatter.FormatEndPoint(Config.Instance.DeviceIP, Config.Instance.DevicePort);
                LocalIPs = new ObservableCollection<IPAddress>();
                // Subscribed before the first refresh, so the enabled state of the address picker
                // follows every change to the list.
                LocalIPs.CollectionChanged += OnCollectionChanged;

                SessionStates = new ObservableCollection<Session>();
                // The collection must exist before loading, because loading adds to it.
                LoadSessionStates();

                CommunicationHelper.RefreshIPCollection(LocalIPs);

                SnmpPort = Config.Instance.DevicePort;
                SnmpTrapPort = Config.Instance.ServerPort;
                TftpPort = Config.Instance.FtpServerPort;

                // These handlers keep the selection, the device address and the port visibility in
                // step with the application state.
                ApplicationState.DisplayDeviceChanged += OnDeviceChanged;
                ApplicationState.ConnectionStatusChanged += OnConnectionStatusChanged;
                ApplicationState.LocalEndpointChanged += OnLocalEndpointChanged;
                ConnectionErrorState.Changed += OnConnectionErrorStateChanged;
                if(ApplicationState.LocalEndpoint != null) // this is just in case the application has recently started
                    {
                    // The preferred address is used only when the configuration asks for it and it
                    // has four dot-separated parts; otherwise the address in use is taken. The
                    // field is written directly, so no subnet check or session load runs here.
                    if (Config.Instance.SetComputerIP && IpHasThreeDots(Config.Instance.PreferredLocalIP))
                    {
                        _selectedLocalIP = IPAddress.Parse(Config.Instance.PreferredLocalIP);
                        RaisePropertyChanged("SelectedLocalIP");
                    }
                    else
                        _selectedLocalIP = ApplicationState.LocalEndpoint.Address;
                }

                NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
                NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;

                UpdatePortVisibility();

                if (ApplicationState.DisplayDevice != null)
                    EncoderName = ApplicationState.DisplayDevice.CustomerLabel;
            }
        }

        private void OnConnectionErrorStateChanged(object sender, System.EventArgs e)
        {
            UpdatePortVisibility();
        }

        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            Debug.WriteLine("Network available: " + e.IsAvailable);
            // NetworkChange raises its events off the UI thread, and LocalIPs is bound to the
            // view, so the refresh is queued on the UI dispatcher.
            ApplicationState.UIThreadDispatcher.BeginInvoke(new System.Action(RefreshIPCollection));
        }

        private void RefreshIPCollection()
        {
            CommunicationHelper.RefreshIPCollection(LocalIPs);
            // When a subnet mismatch is recorded, the listed address closest to the configured
            // device address is selected and, if one is found, saved at once, which rebinds the
            // listener to it.
            if (ConnectionErrorState.HasError(ConnectionError.SubnetMismatch))
            {
                SelectedLocalIP = CommunicationHelper.GetClosestMatchingIP(LocalIPs, IPAddress.Parse(Config.Instance.DeviceIP));
                if (SelectedLocalIP != null)
                    SaveConnectionSettings(null);
            }
        }

        private void OnNetworkAddressChanged(object sender, System.EventArgs e)
        {
            Debug.WriteLine("Address changed!");
            ApplicationState.UIThreadDispatcher.BeginInvoke(new System.Action(RefreshIPCollection));
        }

        private void OnDeviceChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<VelleLia.Common.Model.IDetailedDeviceDescription> e)
        {
            // A null device clears the label but keeps the device address field.
            if (e.NewValue != null)
            {
                EncoderName = e.NewValue.CustomerLabel;
                DeviceIP = e.NewValue.LastEndPointStr;
            }
            else
                EncoderName = string.Empty;
            LoadSessionStates();
        }

        private void OnConnectionStatusChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<bool> e)
        {
            // The selection follows the address in use after a connect or disconnect; the device
            // field is updated only while connected.
            SelectedLocalIP = ApplicationState.LocalEndpoint.Address;
            if (ApplicationState.IsConnected)
                DeviceIP = ApplicationState.Device.LastEndPointStr;
            ConnectionSettingsChanged();
            VerifyIPSelection();
            RaisePropertyChanged("IsConnected");
        }

        private bool ConnectionSettingsHaveChanged()
        {
            // Reports a change when the last save failed, when any port or the device endpoint
            // differs from the configuration, or when a local address other than the one in use is
            // selected. For example, a configured port of 161 with SnmpPort at 162 gives true.
            return (!_lastSaveSucceeded
                    ||
                    (SnmpPort != Config.Instance.DevicePort
                     || SnmpTrapPort != Config.Instance.ServerPort
                     || TftpPort != Config.Instance.FtpServerPort
                     || DeviceIP != EndPointFormatter.FormatEndPoint(Config.Instance.DeviceIP, Config.Instance.DevicePort))
                    ||
                    (ApplicationState.LocalEndpoint != null && SelectedLocalIP != null && !SelectedLocalIP.Equals(ApplicationState.LocalEndpoint.Address))
                );
        }

        private bool EncoderNameSettingsHaveChanged()
        {
            if (EncoderName != null)
            {
                // The name is compared with the label the connected device holds now; a null name
                // or no device counts as unchanged.
                return ApplicationState.Device != null ? !EncoderName.Equals(ApplicationState.Device.Data.CustomerLabel.Value) : false;
            }
            return false;
        }

        private void OnLocalEndpointChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<IPEndPoint> e)
        {
            // An address that is not in the list leaves the selection as it is.
            foreach (var ip in LocalIPs)
            {
                if (ip.Equals(e.NewValue.Address))
                    SelectedLocalIP = ip;
            }
        }

        private void ConnectionSettingsChanged()
        {
            // Makes bound buttons re-query CanSaveConnectionSettings and
            // CanResetConnectionSettings.
            if (_saveConnectionCommand != null)
                _saveConnectionCommand.RaiseCanExecuteChanged();
            if (_resetConnectionCommand != null)
                _resetConnectionCommand.RaiseCanExecuteChanged();
        }

        private void EncoderNameSettingsChanged()
        {
            if (_saveEncoderNameCommand != null)
                _saveEncoderNameCommand.RaiseCanExecuteChanged();
            if (_resetEncoderNameCommand != null)
                _resetEncoderNameCommand.RaiseCanExecuteChanged();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("LocalIPSelectionIsEnabled");
        }

        public int SnmpPort
        {
            get
            {
                return _snmpPort;
            }
            set
            {
                // The error is cleared and rechecked on every set, even when the value is
                // unchanged. A value below 1 is still stored, so the field shows what was typed,
                // and HasOtherError then blocks saving.
                ClearError("SnmpPort");
                if (value < 1)
                    AddError("SnmpPort", "Value must be greater than 0");
                if (_snmpPort == value)
                    return;
                _snmpPort = value;
                RaisePropertyChanged("SnmpPort");
                ConnectionSettingsChanged();
            }
        }

        public int SnmpTrapPort
        {
            get
            {
                return _snmpTrapPort;
            }
            set
            {
                // Same rules as SnmpPort.
                ClearError("SnmpTrapPort");
                if (value < 1)
                    AddError("SnmpTrapPort", "Value must be greater than 0");
                if (_snmpTrapPort == value)
                    return;
                _snmpTrapPort = value;
                RaisePropertyChanged("SnmpTrapPort");
                ConnectionSettingsChanged();
            }
        }

        public int TftpPort
        {
            get
            {
                return _tftpPort;
            }
            set
            {
                // Same rules as SnmpPort.
                ClearError("TftpPort");
                if (value < 1)
                    AddError("TftpPort", "Value must be greater than 0");
                if (_tftpPort == value)
                    return;
                _tftpPort = value;
                RaisePropertyChanged("TftpPort");
                ConnectionSettingsChanged();
            }
        }

        public string EncoderName
        {
            get
            {
                return _encoderName;
            }
            set
            {
                ClearError("EncoderName");
                // The name must encode to UTF-8 bytes that StringHandlerUTF8 accepts. A rejected
                // name is not stored. An empty name is stored together with its error, so the
                // field keeps the input.
                byte[] stringBytes = null;
                if(value != null)
                    stringBytes = enc.GetBytes(value);
                if (StringHandlerUTF8.IsValidString(stringBytes))
                {
                    // An empty name is an error only while connected and while the device field is
                    // not 0.0.0.0.
                    if (_encoderIP != "0.0.0.0")
                    {
                        if (string.IsNullOrEmpty(value) && IsConnected)
                            AddError("EncoderName", "The name cannot be empty!");
                    }
                    _encoderName = value;
                    RaisePropertyChanged("EncoderName");
                }
                else
                    AddError("EncoderName", "The text has some invalid letters.");
                // This runs in every case, so the name commands reflect the new value and its
                // errors.
                EncoderNameSettingsChanged();
            }
        }

        public bool IsConnected
        {
            get
            {
                return ApplicationState.IsConnected;
            }
        }

        public string DeviceIP
        {
            get
            {
                return _encoderIP;
            }
            set
            {
                ClearError("DeviceIP");
                IPAddress ipTest;
                string ip = string.Empty;
                short port = 0;
                if (value != null && value.Contains(':'))
                {
                    var parts = value.Split(':');
                    ip = parts[0];
                    if (!short.TryParse(parts[1], out port))
                    {
                        AddError("DeviceIP", "Not a valid port number!");
                    }
                }
                else
                {
                    ip = value;
                    port = CommunicationConstants.DEFAULT_DEVICE_PORT;
                }

                // TryParse alone accepts short forms such as "10.1", so IpHasThreeDots also
                // requires four parts. On failure the stored text becomes null.
                // ConnectionSettingsHaveChanged then reports a change while the DeviceIP error
                // keeps saving disabled, and VerifyIPSelection skips the check.
                if (value == null || !IPAddress.TryParse(ip, out ipTest) || !IpHasThreeDots(ip))
                {
                    AddError("DeviceIP", "Not a valid IP address!");
                    _encoderIP = null;
                    RaisePropertyChanged("DeviceIP");
                    ConnectionSettingsChanged();
                }
                else
                {
                    // The raw input is compared with the stored, formatted text; equal text stops
                    // here and raises no events.
                    if (_encoderIP == value) // nothing has changed
                        return;
                    _encoderEndpoint = new IPEndPoint(ipTest, port);
                    _encoderIP = EndPointFormatter.FormatEndPoint(_encoderEndpoint);
                    // The SNMP port field follows the port in the address.
                    SnmpPort = port;
                    RaisePropertyChanged("DeviceIP");
                    ConnectionSettingsChanged();
                }
            }
        }

        private void VerifyIPSelection()
        {
            // With no device address or no local selection, the subnet state is left untouched.
            if (_encoderIP == null)
                return;
            if (_encoderIP == string.Empty)
                return;
            if (_selectedLocalIP == null)
                return;
            IPAddress localSubnetMask = IPAddress.Parse("255.255.0.0");
            if (ApplicationState.IsConnected)
            {
                if (ApplicationState.Device != null)
                    localSubnetMask = ApplicationState.Device.CommunicationInterface.SubnetMask.Value;
            }
            else
            {
                localSubnetMask = CommunicationHelper.GetLocalSubnetMask(_selectedLocalIP);
                ApplicationState.Device.CommunicationInterface.SubnetMask.Value = localSubnetMask;
            }

            // A mismatch adds SubnetMismatch, which the next network refresh reacts to
            // by choosing a closer IP.
            if(!CommunicationHelper.AreInSameSubnet(_encoderEndpoint.Address, _selectedLocalIP, localSubnetMask))
                ConnectionErrorState.ConnectionErrors.Add(new ConnectionErrorDescription(ConnectionError.SubnetMismatch));
            else
            {
                if (ConnectionErrorState.HasError(ConnectionError.SubnetMismatch))
                    ConnectionErrorState.ClearError(ConnectionError.SubnetMismatch);
            }
        }

        private bool IpHasThreeDots(string ip)
        {
            string[] ipNumbers = ip.Split('.');
            if (ipNumbers.Length == 4)
            {
                if (ipNumbers[3] == "") return false;
                else return true;
            }
            else return false;
        }

        public bool HasEncoderNameError
        {
            get
            {
                return ContainsError("EncoderName");
            }
        }

        public bool HasOtherError
        {
            get
            {
                // The name error is counted separately. When it is present, more than one error
                // means something else is wrong; when it is absent, any error counts. Saving the
                // connection checks only this value.
                if (HasEncoderNameError && ErrorCount > 1)
                    return true;
                else if (!HasEncoderNameError && HasErrors)
                    return true;
                return false;
            }
        }

        private void LoadSessionStates()
        {
            // Each session lives in a subfolder named by its numeric id, e.g. "...\Sessions\42"
            // gives 42; folders with other names are skipped.
            string path = PathSettings.GetFolder(AdsFolder.Sessions);
            // A new install has no Sessions folder yet: there are no sessions to list.
            if (!System.IO.Directory.Exists(path))
                return;
            string[] folders = System.IO.Directory.GetDirectories(path);
            ArrayList sessionsId = new ArrayList();
            foreach (var folder in folders)
            {
                uint id;
                if (uint.TryParse(folder.Substring(folder.LastIndexOf("\\") + 1), out id))
                {
                    sessionsId.Add(id);
                }
            }
            // Ids are stored as boxed uint values in the ArrayList and unboxed here. A session is
            // skipped when GetState returns null or when one for the same device endpoint is
            // already listed. Repeated calls therefore add only new endpoints, and the first
            // folder found for an endpoint wins.
            Session ss = null;
            foreach (var id in sessionsId)
            {
                ss = Session.GetState((uint)id);
                if (ss != null)
                    if (CanAddSessionState(ss))
                        SessionStates.Add(ss);
            }
        }

        private bool CanAddSessionState(Session newSs)
        {
            foreach (var ss in SessionStates)
            {
                if (ss.DeviceState.LastEndPointStr == newSs.DeviceState.LastEndPointStr)
                    return false;
            }
            return true;
        }


        public IPAddress SelectedLocalIP
        {
            get
            {
                return _selectedLocalIP;
            }
            set
            {
                // Stores the equal entry from LocalIPs, or null when the value is not listed. It
                // then reloads sessions, updates the commands and rechecks the subnet.
                _selectedLocalIP = LocalIPs.Where(ip => ip.Equals(value)).FirstOrDefault();
                LoadSessionStates();
                RaisePropertyChanged("SelectedLocalIP");
                ConnectionSettingsChanged();
                VerifyIPSelection();
            }
        }

        public bool LocalIPSelectionIsEnabled
        {
            get
            {
                // With a single address there is nothing to choose, so the picker is disabled.
                return LocalIPs.Count > 1;
            }
        }

        public void UpdatePortVisibility()
        {
            // The port fields are shown only while one of the three port-unavailable errors is
            // recorded; the setter raises a change only when the value differs.
            bool hasPortError = ConnectionErrorState.HasError(ConnectionError.SnmpPortUnavailable) ||
                ConnectionErrorState.HasError(ConnectionError.SnmpTrapPortUnavailable) ||
                ConnectionErrorState.HasError(ConnectionError.TFTPPortUnavailable);
            if(hasPortError)
                PortVisibility = Visibility.Visible;
            else
                PortVisibility = Visibility.Collapsed;
        }

        public Visibility PortVisibility
        {
            get
            {
                return _portVisibility;
            }
            set
            {
                if (_portVisibility != value)
                {
                    _portVisibility = value;
                    RaisePropertyChanged("PortVisibility");
                }
            }
        }

        public ICommand SaveConnectionCommand
        {
            get
            {
                if (_saveConnectionCommand == null)
                {
                    _saveConnectionCommand = new DelegateCommand(SaveConnectionSettings, CanSaveConnectionSettings);
                }
                return _saveConnectionCommand;
            }
        }

        /// <summary>
        /// Callback for the save connection command
        /// </summary>
        public void SaveConnectionSettings(object notUsed)
        {
            // No selection (the address in use is not listed, e.g. loopback, or the screen was
            // built before the start) keeps the address in use, as ConnectionSettingsHaveChanged
            // counts it.
            if (_selectedLocalIP == null)
                _selectedLocalIP = ApplicationState.LocalEndpoint.Address;
            // A changed SNMP port field applies to the device endpoint.
            if (SnmpPort != _encoderEndpoint.Port)
                DeviceIP = EndPointFormatter.FormatEndPoint(_encoderEndpoint.Address.ToString(), SnmpPort);
            // A different local address drops the device link, and traps are then listened for on
            // the new address with the current trap port. The address in use afterwards is stored
            // as preferred and saved, the subnet is rechecked, and a changed TFTP port is saved as
            // well.
            if (!_selectedLocalIP.Equals(ApplicationState.LocalEndpoint.Address))
            {
                AsyncDeviceCommunicator.Disconnect();
                ApplicationState.DisplayDevice = null;
                AsyncDeviceCommunicator.ListenForMessages(new IPEndPoint(_selectedLocalIP, _snmpTrapPort));
                Config.Instance.PreferredLocalIP = ApplicationState.LocalEndpoint.Address.ToString();
                _lastSaveSucceeded = Config.Instance.SaveConfiguration();
                VerifyIPSelection();
                ApplicationState.DisplayDevice = null;
                if (Config.Instance.FtpServerPort != TftpPort)
                {
                    Config.Instance.FtpServerPort = TftpPort;
                    _lastSaveSucceeded = Config.Instance.SaveConfiguration();
                }
            }
            // A changed trap port is saved, and traps are listened for on it.
            if (Config.Instance.ServerPort != SnmpTrapPort)
            {
                Config.Instance.ServerPort = SnmpTrapPort;
                AsyncDeviceCommunicator.ListenForMessages(new IPEndPoint(_selectedLocalIP, _snmpTrapPort));
                _lastSaveSucceeded = Config.Instance.SaveConfiguration();
            }
            // A device endpoint that differs from the configuration triggers a connect to it, a
            // save, a subnet recheck and an address-list refresh, and clears the displayed device.
            if (!Config.Instance.DeviceIP.Equals(_encoderEndpoint.Address.ToString()) || Config.Instance.DevicePort != _encoderEndpoint.Port)
            {
                AsyncDeviceCommunicator.ConnectToDevice(_encoderEndpoint);
                _lastSaveSucceeded = Config.Instance.SaveConfiguration();
                VerifyIPSelection();
                RefreshIPCollection();
                ApplicationState.DisplayDevice = null;
            }
            // A new TFTP port is saved. While connected, the file handler is restarted and the
            // flash log, RAM log and static data are requested again.
            if (Config.Instance.FtpServerPort != TftpPort)
            {
                Config.Instance.FtpServerPort = TftpPort;
                Config.Instance.SaveConfiguration();
                if (ApplicationState.IsConnected)
                {
                    VelleLia.AdsDiagnostics.Core.FileHandler.Instance.Restart();
                    AsyncDeviceCommunicator.RequestFile(VelleLia.Common.Model.Files.FileType.LogfileFlash, null, null);
                    AsyncDeviceCommunicator.RequestFile(VelleLia.Common.Model.Files.FileType.LogfileRAM, null, null);
                    AsyncDeviceCommunicator.RequestFile(VelleLia.Common.Model.Files.FileType.STATIC_DATA, true, null, null);
                }
            }
            // Re-evaluates the buttons; if the last save failed, _lastSaveSucceeded keeps them
            // enabled.
            ConnectionSettingsChanged();
        }

        public bool CanSaveEncoderNameSettings()
        {
            // Saving the name also requires no name error, an active connection, and that the
            // displayed device is the connected one, compared as formatted endpoint strings.
            return EncoderNameSettingsHaveChanged() && !HasEncoderNameError && IsConnected && ApplicationState.DisplayDevice.LastEndPointStr == EndPointFormatter.FormatEndPoint(ApplicationState.Device.IP, ApplicationState.Device.Port);
        }

        public bool CanSaveConnectionSettings()
        {
            // Only errors other than the name error block saving the connection settings.
            return ConnectionSettingsHaveChanged() && !HasOtherError;
        }

        public ICommand ResetConnectionSettingsCommand
        {
            get
            {
                if (_resetConnectionCommand == null)
                {
                    _resetConnectionCommand = new DelegateCommand(ResetConnectionSettings,
                        CanResetConnectionSettings);
                }
                return _resetConnectionCommand;
            }
        }

        private void ResetConnectionSettings(object notUsed)
        {
            // Restores every field from the configuration and the address in use. Setting DeviceIP
            // also sets SnmpPort, which is then set from the configuration again.
            DeviceIP = EndPointFormatter.FormatEndPoint(Config.Instance.DeviceIP, Config.Instance.DevicePort);
            SelectedLocalIP = ApplicationState.LocalEndpoint.Address;
            SnmpPort = Config.Instance.DevicePort;
            SnmpTrapPort = Config.Instance.ServerPort;
            TftpPort = Config.Instance.FtpServerPort;
            ConnectionSettingsChanged();
        }

        private bool CanResetConnectionSettings()
        {
            return ConnectionSettingsHaveChanged();
        }

        public ICommand SaveEncoderNameCommand
        {
            get
            {
                if (_saveEncoderNameCommand == null)
                {
                    _saveEncoderNameCommand = new DelegateCommand(SaveEncoderNameSettings,
                        CanSaveEncoderNameSettings);
                }
                return _saveEncoderNameCommand;
            }
        }

        public void SaveEncoderNameSettings(object notUsed)
        {
            // While connected, the new label is queued as an edited signal and sent. The
            // completion chain OnEditedSignalsSent, UpdateStaticData and OnStaticDataUpdated
            // refreshes the buttons after the device data has been read again. Offline, only the
            // buttons and the field are refreshed.
            if (IsConnected)
            {
                AsyncDeviceCommunicator.AddEditedSignal<string>(ApplicationState.Device.Data.CustomerLabel, _encoderName);
                AsyncDeviceCommunicator.SendEditedSignals(OnEditedSignalsSent, null);
            }
            else
            {
                EncoderNameSettingsChanged();
                RaisePropertyChanged("EncoderName");
            }
        }

        private void OnEditedSignalsSent(bool notUsed)
        {
            AsyncDeviceCommunicator.UpdateStaticData(OnStaticDataUpdated, null);
        }

        private void OnStaticDataUpdated()
        {
            // This runs from the static data callback, so both updates are marshalled to the UI
            // thread with Invoke.
            ApplicationState.UIThreadDispatcher.Invoke(new System.Action(EncoderNameSettingsChanged));
            ApplicationState.UIThreadDispatcher.Invoke(new System.Action<string>(RaisePropertyChanged), "EncoderName");
        }

        private bool CanResetEncoderNameSettings()
        {
            // Same check as CanSaveEncoderNameSettings but without the name-error test, so a
            // rejected entry can still be reset.
            return EncoderNameSettingsHaveChanged() && IsConnected && ApplicationState.DisplayDevice.LastEndPointStr == EndPointFormatter.FormatEndPoint(ApplicationState.Device.IP, ApplicationState.Device.Port);
        }

        public ICommand ResetEncoderNameSettingsCommand
        {
            get
            {
                if (_resetEncoderNameCommand == null)
                {
                    _resetEncoderNameCommand = new DelegateCommand(ResetEncoderNameSettings,
                        CanResetEncoderNameSettings);
                }
                return _resetEncoderNameCommand;
            }
        }

        private void ResetEncoderNameSettings(object notUsed)
        {
            if (ApplicationState.DisplayDevice != null) //if it is not null we want the saved value from the last time we connected to this encoder
            {
                // Pending edited signals are dropped only when the field differs from the stored
                // label of the displayed device; with no displayed device the field is cleared.
                if(EncoderName != ApplicationState.DisplayDevice.CustomerLabel)
                    AsyncDeviceCommunicator.ClearEditedSignals();
                EncoderName = ApplicationState.DisplayDevice.CustomerLabel;
            }
            else
                EncoderName = string.Empty;
            EncoderNameSettingsChanged();
        }
    }
}
