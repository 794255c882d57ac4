/*
 * Gives bindings a view of the device held in the static ApplicationState: its name, visibility
 * flags and encoder state. Only EncoderState is stored here; every other property reads
 * ApplicationState each time it is accessed. Connection and display-device events, and the current
 * device's Updated event, trigger PropertyChanged for the affected properties. Subscription to
 * Updated is moved from the old device to the new one whenever the displayed device changes.
 */
using System;
using System.Windows;
using Quavono.General.Events;
using Quavono.MvvmLibrary.ViewModels;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Model;
using VelleLia.Common.VisualComponents.Accessories;

namespace VelleLia.Common.VisualComponents.ViewModels
{
    public class DeviceViewModel : ViewModelBase
    {
        private EncoderState _encoderState;

        public DeviceViewModel()
        {
            // The constructor does not query the current state, so the value stays Offline until a
            // connection change or a device update runs UpdateEncoderState.
            EncoderState = EncoderState.Offline;

            ApplicationState.ConnectionStatusChanged += OnConnectionStatusChanged;
            ApplicationState.DisplayDeviceChanged += OnDisplayDeviceChanged;
        }

        private void OnConnectionStatusChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            RaisePropertyChanged("LiveDevice");
            RaisePropertyChanged("LiveDataVisibility");
            RaisePropertyChanged("DeviceName");
            UpdateEncoderState();
        }

        private void OnDisplayDeviceChanged(object sender, ValueChangedEventArgs<IDetailedDeviceDescription> e)
        {
            // Detaching from the old device keeps its updates from refreshing a view that now
            // shows another device.
            if (e.OldValue != null)
                e.OldValue.Updated -= OnDeviceUpdated;

            if (e.NewValue != null)
                e.NewValue.Updated += OnDeviceUpdated;

            // A device switch alone does not recompute EncoderState; that happens on the next
            // Updated or connection event.
            RaisePropertyChanged("Device");
            RaisePropertyChanged("LiveDevice");
            RaisePropertyChanged("DeviceDataVisibility");
            RaisePropertyChanged("DeviceName");
            RaisePropertyChanged("UnitVisibility");
            RaisePropertyChanged("SerialNumberVisibility");
        }

        private void OnDeviceUpdated(object sender, EventArgs e)
        {
            RaisePropertyChanged("Device");
            RaisePropertyChanged("LiveDevice");
            RaisePropertyChanged("DeviceName");

            UpdateEncoderState();
        }

        private void UpdateEncoderState()
        {
            // A missing connection or a missing displayed device both count as Offline.
            if (!ApplicationState.IsConnected || ApplicationState.DisplayDevice == null)
                EncoderState = EncoderState.Offline;
            else
                EncoderState = (EncoderState)ApplicationState.DisplayDevice.EncoderState;
        }

        public IDetailedDeviceDescription Device
        {
            get { return ApplicationState.DisplayDevice; }
        }

        public Device LiveDevice
        {
            // This is null when there is no displayed device or when the displayed device is not a
            // Device.
            get { return ApplicationState.DisplayDevice as Device; }
        }

        public Visibility LiveDataVisibility
        {
            // Hidden keeps the layout space reserved, unlike the Collapsed used for device data.
            get { return ApplicationState.IsConnected ? Visibility.Visible : Visibility.Hidden; }
        }

        public Visibility DeviceDataVisibility
        {
            get { return ApplicationState.DisplayDevice != null ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility UnitVisibility
        {
            get
            {
                // The null check reads DisplayDevice, while the address test reads
                // ApplicationState.Device.
                if (ApplicationState.DisplayDevice == null || ApplicationState.Device.IP == "0.0.0.0")
                    return Visibility.Hidden;
                else
                    return Visibility.Visible;
            }
        }

        public Visibility SerialNumberVisibility
        {
            get
            {
                // The displayed device, which may be a saved session's, decides.
                if (Device == null || Device.SerialNumberChild1 == 0)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public string DeviceName
        {
            get
            {
                // The customer label is preferred, the serial number is the fallback, and with no
                // device the name is empty.
                if (Device != null)
                {
                    if (!string.IsNullOrEmpty(Device.CustomerLabel))
                        return Device.CustomerLabel;
                    else
                        return Device.SerialNumber.ToString();
                }
                else
                    return "";
            }
        }

        public EncoderState EncoderState
        {
            get { return _encoderState; }
            set
            {
                // Returning early avoids a notification when the value is unchanged.
                if (_encoderState == value) return;

                _encoderState = value;
                RaisePropertyChanged("EncoderState");
            }
        }
    }
}
