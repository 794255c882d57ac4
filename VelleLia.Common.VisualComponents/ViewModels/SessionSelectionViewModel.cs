/*
 * Keeps the list of known device sessions for the device selector and ties its selected entry to
 * ApplicationState.DisplayDevice. The constructor fills AvailableDevices from
 * SessionHandler.ReadSessions, listens for new sessions and for connection and display-device
 * changes, and chooses the initial display device: the entry whose last endpoint string matches
 * the configured device IP and port, otherwise the first entry. SelectedDevice has no field of its
 * own; it is looked up by serial number from DisplayDevice, and setting it changes DisplayDevice
 * and starts a connection to that device.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quavono.MvvmLibrary.ViewModels;
using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.AdsDiagnostics.Core.Sessions;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Communication.Snmp;
using VelleLia.Common.Configuration;
using VelleLia.Common.Model;
using VelleLia.Common.VisualComponents.ViewModels.Accessories;
using VelleLia.Common.VisualComponents.ViewModels.DeviceSelection;

namespace VelleLia.Common.VisualComponents.ViewModels
{
    public class SessionSelectionViewModel : ViewModelBase, IDeviceSelector
    {
        #region Instance fields

        private Visibility _visibility;

        #endregion

        #region Constructors (1) 

        public SessionSelectionViewModel()
        {
            // In design mode AvailableDevices stays null and nothing is subscribed.
            if (!IsInDesignMode)
            {
                AvailableDevices = new ObservableCollection<SessionViewModel>();

                ApplicationState.ConnectionStatusChanged += OnConnectionStateChanged;
                ApplicationState.DisplayDeviceChanged += OnDisplayDeviceChanged;

                RefreshStates();

                SessionHandler.SessionCreated += OnSessionCreated;

                // Set display device, if possible
                ApplicationState.DisplayDevice =
                    AvailableDevices.Where(ad => ad.LastEndPointStr == EndPointFormatter.FormatEndPoint(Config.Instance.DeviceIP, Config.Instance.DevicePort)).Select(ad => ad.Device).FirstOrDefault();

                // When no entry matches the configured endpoint, the first listed device is
                // displayed instead; with an empty list DisplayDevice stays null.
                if (ApplicationState.DisplayDevice == null && AvailableDevices.Count > 0)
                    ApplicationState.DisplayDevice = AvailableDevices.FirstOrDefault().Device;
            }
        }

        #endregion Constructors

        #region Event handling

        /// <summary>
        /// Duplicates are detected by serial number. The add goes through UIThreadDispatcher.Invoke
        /// because an ObservableCollection bound to WPF views must be changed on the UI thread.
        /// </summary>
        private void OnSessionCreated(object sender, SessionEventArgs e)
        {
            bool deviceFound = false;
            foreach (SessionViewModel device in AvailableDevices)
            {
                if (e.Session.DeviceState.SerialNumber == device.Device.SerialNumber)
                    deviceFound = true;
            }

            if (!deviceFound)
                ApplicationState.UIThreadDispatcher.Invoke(new Action<SessionViewModel>(AvailableDevices.Add), new SessionViewModel(e.Session.DeviceState,SnmpCommunicator.Instance));
        }

        #endregion

        #region Properties (3) 

        /// <summary>
        /// All devices that are available to be selected, <see cref="SessionViewModel"/>
        /// </summary>
        public ObservableCollection<SessionViewModel> AvailableDevices { get; private set; }

        /// <summary>
        /// The currently selected device
        /// </summary>
        public SessionViewModel SelectedDevice
        {
            // Matched by serial number rather than by reference, because RefreshStates replaces
            // entries with new instances. Returns null when nothing is displayed or the displayed
            // device has no entry in the list.
            get
            {
                if(ApplicationState.DisplayDevice != null)
                {
                    return AvailableDevices.Where(a => a.SerialNumber == ApplicationState.DisplayDevice.SerialNumber).FirstOrDefault();
                }
                return null;
            }
            set
            {
                // Before switching, the outgoing entry receives DisplayDevice's current last
                // endpoint string. If the new entry's device differs from the displayed one, it
                // becomes the display device and a connection to its last endpoint starts.
                // Assigning null only updates the outgoing entry and notifies.
                if (SelectedDevice != value)
                {
                    if (SelectedDevice != null)
                    {
                        // A non-null SelectedDevice implies DisplayDevice is non-null, since the
                        // getter returns null otherwise, so this dereference has a value.
                        if (SelectedDevice.LastEndPointStr != ApplicationState.DisplayDevice.LastEndPointStr)
                        {
                            SelectedDevice.LastEndPointStr = ApplicationState.DisplayDevice.LastEndPointStr;
                        }
                    }

                    if (value != null)
                    {
                        if (ApplicationState.DisplayDevice != value.Device)
                        {
                            ApplicationState.DisplayDevice = value.Device;
                            AsyncDeviceCommunicator.ConnectToDevice(ApplicationState.DisplayDevice.LastEndPoint);
                        }
                    }

                    RaisePropertyChanged("SelectedDevice");
                }
            }
        }

        /// <summary>
        /// The visibility of this view
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                // Notifies only on an actual change.
                if (_visibility != value)
                {
                    _visibility = value;
                    RaisePropertyChanged("Visibility");
                }
            }
        }

        #endregion

        #region Methods for updating device states and database

        /// <summary>
        /// SelectedDevice is derived from DisplayDevice, so it is raised first. The Updated
        /// subscription then moves from the old device to the new one; either may be null.
        /// </summary>
        private void OnDisplayDeviceChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<IDetailedDeviceDescription> e)
        {
            RaisePropertyChanged("SelectedDevice");

            if (e.OldValue != null)
                e.OldValue.Updated -= OnDisplayDeviceUpdated;
            if (e.NewValue != null)
                e.NewValue.Updated += OnDisplayDeviceUpdated;
        }

        /// <summary>
        /// Only the customer label is copied to the matching list entry, and only when the sender
        /// is the device currently selected.
        /// </summary>
        private void OnDisplayDeviceUpdated(object sender, EventArgs e)
        {
            IDetailedDeviceDescription device = sender as IDetailedDeviceDescription;

            if (device == null)
                return;

            if (SelectedDevice != null && SelectedDevice.SerialNumber == device.SerialNumber)
            {
                if (SelectedDevice.CustomerLabel != device.CustomerLabel)
                    SelectedDevice.CustomerLabel = device.CustomerLabel;
            }
        }

        /// <summary>
        /// Only a change to connected re-reads the sessions; a disconnect leaves the list as it is.
        /// </summary>
        private void OnConnectionStateChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<bool> e)
        {
            if (e.NewValue == true)
            {
                RefreshStates();
                RaisePropertyChanged("SelectedDevice");
            }
        }

        /// <summary>
        /// Each stored session is matched by serial number: an unknown serial is appended, and a
        /// known one is removed, disposed and replaced by a fresh SessionViewModel built from the
        /// session's current DeviceState, which moves it to the end of the list. Entries whose
        /// sessions are no longer returned are kept.
        /// </summary>
        private void RefreshStates()
        {
            foreach (var session in SessionHandler.ReadSessions())
            {
                SessionViewModel updatedDevice = AvailableDevices.Where(s => s.SerialNumber == session.DeviceState.SerialNumber).FirstOrDefault();
                if (updatedDevice == null)
                {
                    AvailableDevices.Add(new SessionViewModel(session.DeviceState,SnmpCommunicator.Instance));
                }
                else
                {
                    AvailableDevices.Remove(updatedDevice); 
                    updatedDevice.Dispose();
                    SessionViewModel addDevice = new SessionViewModel(session.DeviceState,SnmpCommunicator.Instance);
                    AvailableDevices.Add(addDevice);
                    
                    if (SelectedDevice == updatedDevice)
                        SelectedDevice = addDevice;
                }
            }
        }
        #endregion
    }
}
