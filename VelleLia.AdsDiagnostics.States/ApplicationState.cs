using System;
using System.Collections.Generic;
using System.Linq;
using VelleLia.Common.Model;
using Quavono.General.Events;
using Quavono.MvvmLibrary.Collections;
using System.Net;
using VelleLia.Common.ErrorHandling;
using System.Windows.Threading;
using VelleLia.Common.Configuration;

namespace VelleLia.AdsDiagnostics.States
{
    /// <summary>
    /// This class contains the state of the running application.
    /// </summary>
    public static class ApplicationState
    {

        #region Members

        /// <summary>
        /// Acknowledgement identifiers kept here; the list itself is shared by reference and never
        /// replaced, so callers add and remove on it directly.
        /// </summary>
        private static readonly List<uint> _ackingList = new List<uint>();

        /// <summary>
        /// Shared by reference and never replaced; bindings made once stay valid for the whole run.
        /// </summary>
        private static readonly SortableObservableCollection<Alarm> _alarms = new SortableObservableCollection<Alarm>();

        private static IDetailedDeviceDescription _displayDevice;
        private static bool _isConnected;
        private static User _loggedInUser;
        private static IPEndPoint _localEndpoint;
        private static Device _device;

        // Default dummy implementation of an ValueChanged EventHandler
        private static EventHandler<ValueChangedEventArgs<IPEndPoint>> OnLocalEndpointChanged = (e, a) => { };
        /// <summary>
        /// Each handler starts as an empty delegate so it can be called without a null check, even
        /// after every subscriber has removed itself.
        /// </summary>
        private static EventHandler<ValueChangedEventArgs<bool>> OnConnectionStatusChanged = (e, a) => { };
        private static EventHandler<ValueChangedEventArgs<IDetailedDeviceDescription>> OnDisplayDeviceChanged = (e, a) => { };
        private static EventHandler<ValueChangedEventArgs<Device>> OnDeviceChanged = (e, a) => { };
        private static EventHandler<ValueChangedEventArgs<User>> OnLoggedInUserChanged = (e, a) => { };

        /// <summary>
        /// When null, every event below is raised on the calling thread instead of being
        /// marshalled.
        /// </summary>
        private static Dispatcher _uiThreadDispatcher;

        /// <summary>
        /// Occurs when the local endpoint of the connection has changed.
        /// </summary>
        public static event EventHandler<ValueChangedEventArgs<IPEndPoint>> LocalEndpointChanged
        {
            add { OnLocalEndpointChanged += value; }
            remove { OnLocalEndpointChanged -= value; }
        }

        /// <summary>
        /// Event that gets called when the connection status changes.
        /// </summary>
        public static event EventHandler<ValueChangedEventArgs<bool>> ConnectionStatusChanged
        {
            add { OnConnectionStatusChanged += value; }
            remove { OnConnectionStatusChanged -= value; }
        }

        /// <summary>
        /// Occurs when display device has changed.
        /// </summary>
        public static event EventHandler<ValueChangedEventArgs<IDetailedDeviceDescription>> DisplayDeviceChanged
        {
            add { OnDisplayDeviceChanged += value; }
            remove { OnDisplayDeviceChanged -= value; }
        }

        /// <summary>
        /// Occurs when the device has changed.
        /// </summary>
        public static event EventHandler<ValueChangedEventArgs<Device>> DeviceChanged
        {
            add { OnDeviceChanged += value; }
            remove { OnDeviceChanged -= value; }
        }

        /// <summary>
        /// Occurs when the logged in user has changed
        /// </summary>
        public static event EventHandler<ValueChangedEventArgs<User>> LoggedInUserChanged
        {
            add { OnLoggedInUserChanged += value; }
            remove { OnLoggedInUserChanged -= value; }
        }

        #endregion Members

        #region Properties

        public static List<UInt32> AckingList
        {
            get
            {
                return _ackingList;
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        public static bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            set
            {
                // Assigning the same value again raises nothing; the old value passed on is always
                // the negation of the new one.
                if (_isConnected != value)
                {
                    _isConnected = value;
                    if (UIThreadDispatcher != null)
                        UIThreadDispatcher.Invoke(OnConnectionStatusChanged, null,
                            new ValueChangedEventArgs<bool>(_isConnected, !_isConnected));
                    else
                        OnConnectionStatusChanged(null,
                            new ValueChangedEventArgs<bool>(_isConnected, !_isConnected));
                }
            }
        }


        public static IPEndPoint LocalEndpoint
        {
            get
            {
                return _localEndpoint;
            }
            set
            {
                // When no endpoint is set yet, any value counts as a change, including null, so
                // the event fires even for null over null.
                if (_localEndpoint == null || !_localEndpoint.Equals(value))
                {
                    var oldEndpoint = _localEndpoint;

                    // Once an endpoint exists and a preferred address is configured, the given
                    // address is ignored: the configured address is used with the new port, the
                    // one just listened on. Example: new port 48898 with a configured address
                    // gives that address on 48898.
                    if (Config.Instance.SetComputerIP && oldEndpoint != null)
                        _localEndpoint = new IPEndPoint(IPAddress.Parse(Config.Instance.PreferredLocalIP), value.Port);
                    else
                        _localEndpoint = value;

                    // Invoke is synchronous, so handlers have finished before the setter returns.
                    if (UIThreadDispatcher != null)
                        UIThreadDispatcher.Invoke(OnLocalEndpointChanged, null, new ValueChangedEventArgs<IPEndPoint>(_localEndpoint, oldEndpoint));
                    else
                        OnLocalEndpointChanged(null, new ValueChangedEventArgs<IPEndPoint>(_localEndpoint, oldEndpoint));
                }
            }
        }

        public static IDetailedDeviceDescription DisplayDevice
        {
            get
            {
                return _displayDevice;
            }
            set
            {
                // Reference comparison; an equal but distinct instance still counts as a change.
                if (_displayDevice != value)
                {
                    var oldDisplayDevice = _displayDevice;
                    _displayDevice = value;
                    // A display device that is a Device also becomes the current Device, raising
                    // DeviceChanged before DisplayDeviceChanged. A display device that is not a
                    // Device leaves the current Device unchanged.
                    if (value is Device)
                    {
                        Device = value as Device;
                    }
                    RaiseDisplayDeviceChanged(_displayDevice, oldDisplayDevice);
                }
            }
        }

        /// <summary>
        /// Raises the display device changed event from worker threads.
        /// No change is made. 
        /// </summary>
        /// <param name="oldDevice">Old device.</param>
        /// <param name="newDevice">New device.</param>
        public static void RaiseDisplayDeviceChanged(IDetailedDeviceDescription newDevice, IDetailedDeviceDescription oldDevice)
        {
            // Only raises the event; neither argument is stored in the state.
            if (UIThreadDispatcher != null)
                UIThreadDispatcher.Invoke(OnDisplayDeviceChanged, null, new ValueChangedEventArgs<IDetailedDeviceDescription>(newDevice, oldDevice));
            else
                OnDisplayDeviceChanged(null, new ValueChangedEventArgs<IDetailedDeviceDescription>(newDevice, oldDevice));
        }


        public static Device Device
        {
            get
            {
                return _device;
            }
            set
            {
                // Reference comparison, so DeviceChanged fires only when a different instance or
                // null is assigned.
                if (_device != value)
                {
                    var oldDevice = _device;
                    _device = value;
                    if (UIThreadDispatcher != null)
                        UIThreadDispatcher.Invoke(OnDeviceChanged, null, new ValueChangedEventArgs<Device>(_device, oldDevice));
                    else
                        OnDeviceChanged(null, new ValueChangedEventArgs<Device>(_device, oldDevice));
                }
            }
        }


        public static User LoggedInUser
        {
            get
            {
                return _loggedInUser;
            }
            set
            {
                // Reference comparison; assigning null signs the user out and raises the event
                // with the old user.
                if (_loggedInUser != value)
                {
                    var oldUser = _loggedInUser;
                    _loggedInUser = value;
                    if (UIThreadDispatcher != null)
                        UIThreadDispatcher.Invoke(OnLoggedInUserChanged, null, new ValueChangedEventArgs<User>(_loggedInUser, oldUser));
                    else
                        OnLoggedInUserChanged(null, new ValueChangedEventArgs<User>(_loggedInUser, oldUser));
                }
            }
        }


        #region PLC-alarm

        /// <summary>
        /// All alarms that has been received. An alarm is still in this list when it has been confirmed but not 
        /// yet acknowledged.
        /// </summary>
        public static SortableObservableCollection<Alarm> Alarms
        {
            get
            {
                return _alarms;
            }
        }

        #endregion PLC-alarm


        /// <summary>
        /// Dispatcher of UI tread waiting for raised events
        /// </summary>
        public static Dispatcher UIThreadDispatcher
        {
            get { return _uiThreadDispatcher; }
            set { _uiThreadDispatcher = value; }
        }

        #endregion Properties

    }
}
