/*
 * Wraps one device description as a selectable list entry, exposing its serial number, customer
 * label, last endpoint and encoder state. When a communicator is passed, a timer polls the
 * device's encoder-status and serial-number signals and writes the outcome into the device's
 * EncoderState. It then raises the EncoderState change on the UI dispatcher. Session-created
 * events for the same serial number replace the shown label, and the device's endpoint-changed
 * event refreshes the endpoint text. Dispose unhooks both events and stops the timer under the
 * lock the poll also holds.
 */
using Quavono.MvvmLibrary.ViewModels;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Communication;
using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Configuration;
using VelleLia.Common.Model;
using VelleLia.Common.Model.SignalValues;
using VelleLia.Common.VisualComponents.Accessories;
using System;
using System.Diagnostics;
using System.Timers;

namespace VelleLia.Common.VisualComponents.ViewModels.DeviceSelection
{
    public class SessionViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Milliseconds between polls after the first one, that is 10 seconds.
        /// </summary>
        private const int DEFAULT_UPDATE_INTERVAL = 10000;

        private IDetailedDeviceDescription _device;
        private Timer _statusUpdateTimer;
        /// <summary>
        /// Held by the timer callback and by Dispose, so the timer is never disabled and disposed
        /// in the middle of a poll.
        /// </summary>
        private object _timerLock = new object();

        ICommunicator _communicator;
        ISignalValue<int> _statusSignal;
        ISignalValue<uint> _serialNumberSignal;

        public SessionViewModel(IDetailedDeviceDescription device, ICommunicator communicator=null)
        {
            _device = device;
            device.LastEndPointChanged += OnLastEndPointChanged;
            // A session created again for this serial number is not listed anew; it updates this
            // entry.
            AdsDiagnostics.Core.Sessions.SessionHandler.SessionCreated += OnSessionUpdated;

            _communicator = communicator;
            if (_communicator != null)
            {
                // The first poll is staggered by serial number: serial 1234 gives 4 × 100 = 400
                // ms, and serial 1230 gives Max(0, 1) × 100 = 100 ms, so entries do not all poll
                // at once.
                _statusUpdateTimer = new Timer(Math.Max(_device.SerialNumber % 10, 1) * 100);
                _statusUpdateTimer.Elapsed += OnStatusUpdateTimerElapsed;
                _statusSignal = new SignalValue<int>(Config.Instance.DeviceConfiguration.Data.EncoderStatus);
                _serialNumberSignal = new SignalValue<uint>(Config.Instance.DeviceConfiguration.Data.SerialNumber);
                // Enabled is set last, so both signals exist before the first tick can use them.
                _statusUpdateTimer.Enabled = true;
            }

            // Each entry shows Offline until a poll succeeds.
            _device.EncoderState = (int)EncoderState.Offline;
        }

        private void OnSessionUpdated(object sender, AdsDiagnostics.Core.Sessions.SessionEventArgs e)
        {
            if (e.Session.DeviceState.SerialNumber == SerialNumber)
                CustomerLabel = e.Session.DeviceState.CustomerLabel;
        }

        private void OnStatusUpdateTimerElapsed(object sender, EventArgs e)
        {
            lock (_timerLock)
            {
                try
                {
                    // Stop the timer while processing
                    _statusUpdateTimer.Enabled = false;

                    // Without a display device nothing is read and EncoderState keeps its value,
                    // but the interval is still reset and the change notification still raised.
                    if (ApplicationState.DisplayDevice != null)
                    {
                        // Both reads must succeed; because of short-circuiting, a failed status
                        // read skips the serial-number read.
                        if (!_communicator.GetValue(_device, _statusSignal) || !_communicator.GetValue(_device, _serialNumberSignal))
                        {
                            _device.EncoderState = (int)EncoderState.Offline;
                        }
                        else
                        {
                            // The status is adopted only when the serial number read back matches
                            // this entry's; otherwise the entry counts as Offline.
                            if (_device.SerialNumber == _serialNumberSignal.Value)
                            {
                                _device.EncoderState = _statusSignal.Value;
                            }
                            else
                            {
                                _device.EncoderState = (int)EncoderState.Offline;
                            }
                        }
                    }
                    // From here on, every poll waits the full default interval instead of the
                    // staggered start delay.
                    _statusUpdateTimer.Interval = DEFAULT_UPDATE_INTERVAL;

                    // Elapsed runs on a thread-pool thread because the timer has no synchronizing
                    // object, so the notification is sent through the UI dispatcher.
                    ApplicationState.UIThreadDispatcher.BeginInvoke(new Action<string>(this.RaisePropertyChanged), "EncoderState");
                }
                finally
                {
                    try
                    {
                        // If Dispose has already disposed the timer, setting Enabled throws
                        // ObjectDisposedException; the catch only writes a debug line.
                        _statusUpdateTimer.Enabled = true;
                    }
                    catch
                    {
                        Debug.WriteLine("----Error in StatusUpdateTimer");
                    }
                }
            }
        }

        private string _editedCustomerLabel = string.Empty;
        /// <summary>
        /// A non-empty edited label overrides the device's own label; setting an empty string makes
        /// the getter fall back to the device label again.
        /// </summary>
        public string CustomerLabel
        {
            get
            {
                if (_editedCustomerLabel == string.Empty)
                    return _device.CustomerLabel;
                else
                    return _editedCustomerLabel;
            }
            set
            {
                _editedCustomerLabel = value;
                RaisePropertyChanged("CustomerLabel");
            }
        }

        private void OnLastEndPointChanged(object sender, EventArgs e)
        {
            // Only raises the notification; if an endpoint override is set, the getter keeps
            // returning it.
            this.RaisePropertyChanged("LastEndPointStr");
        }

        private string _newEndPoint = string.Empty;
        public string LastEndPointStr
        {
            get
            {
                // Same override rule as CustomerLabel: an empty override falls back to the
                // device's endpoint text.
                return (_newEndPoint == string.Empty) ? _device.LastEndPointStr : _newEndPoint;
            }
            set
            {
                _newEndPoint = value;
                RaisePropertyChanged("LastEndPointStr");
            }
        }

        public uint SerialNumber
        {
            get
            {
                return _device.SerialNumber;
            }
        }

        public EncoderState EncoderState
        {
            get
            {
                // The integer is cast unchecked, so a status such as 7 becomes an unnamed enum
                // value rather than failing.
                return (EncoderState)(_device.EncoderState);
            }
        }

        public IDetailedDeviceDescription Device
        {
            get
            {
                return _device;
            }
        }

        public void Dispose()
        {
            AdsDiagnostics.Core.Sessions.SessionHandler.SessionCreated -= OnSessionUpdated;
            _device.LastEndPointChanged -= OnLastEndPointChanged;
            if (_statusUpdateTimer != null)
            {
                // Taking the poll's lock means Dispose waits for a running poll to finish before
                // stopping the timer.
                lock (_timerLock)
                {
                    _statusUpdateTimer.Enabled = false;
                    _statusUpdateTimer.Dispose();
                }
            }
        }
    }
}
