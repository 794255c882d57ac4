/*
 * Models one device as a set of value groups, each built from the shared
 * Config.Instance.DeviceConfiguration, and exposes their current signal values through
 * IDetailedDeviceDescription. While IsUpdating is true, silent updates of the
 * ManufacturerParameters.ActualTime signal are queued. Setting IsUpdating back to false
 * rebroadcasts them and raises Updated once. The endpoint the device was last reached at lives in
 * one IPEndPoint, which IPLatest, PortLatest and LastEndPoint share, and each of their setters
 * raises LastEndPointChanged.
 */
namespace VelleLia.Common.Model
{
    using System;
    using System.Collections.Generic;
    using System.Net;

    using VelleLia.Common.Communication;
    using VelleLia.Common.Communication.Interfaces;
    using VelleLia.Common.Configuration;
    using VelleLia.Common.Model.SignalValues;
    using VelleLia.Common.Model.SignalValues.Groups;

    #region Device interface IDetailedDeviceDescription
    /// <summary>
    /// Read-only view of a device's identity, versions, dates and last endpoint, plus change
    /// events; EncoderState is the only member declared with a setter.
    /// </summary>
    public interface IDetailedDeviceDescription : IDevice
    {
        // remote
        uint SerialNumber { get; }
        uint SerialNumberChild1 { get; }
        string CustomerLabel { get; }
        string ModelName { get; }
        string PartNumber { get; }
        string PartNumberChild1 { get; }
        string MacAddress { get; }
        string SupplyVoltage { get; }
        string Output { get; }
        uint LineCount { get; }
        string HardwareType { get; }
        string FirmwareType { get; }
        string FirmwareVersion { get; }
        string HardwareVersion { get; }
        DateTime ManufacturingDate { get; }
        DateTime CommissioningDate { get; }

        // local
        DateTime CurrentTime { get; }

        // Encoder Status
        int EncoderState { get; set; }

        // Last endpoint
        string LastEndPointStr { get; }
        IPEndPoint LastEndPoint { get; }
        event EventHandler LastEndPointChanged;

        event EventHandler Updated;
    }
    #endregion // Device interface IDetailedDeviceDescription

    /// <summary>
    /// Error is not assigned by the constructor and stays null until a caller sets it.
    /// </summary>
    public class Device : IDetailedDeviceDescription
    {
        /// <summary>
        /// Holds signals updated silently during an update cycle; the IsUpdating setter drains it
        /// when the cycle ends.
        /// </summary>
        private List<Signal> _silentlyUpdatedSignals = new List<Signal>();

        /// <summary>
        /// Config.Instance must already hold a device configuration, because every group and the
        /// password signal read their settings from it here.
        /// </summary>
        public Device()
        {
            this.Data = new DeviceData();
            this.Recording = new RecordingValueGroup(Config.Instance.DeviceConfiguration.Recording);
            this.ManufacturerParameters = new ManufacturerParametersValueGroup(Config.Instance.DeviceConfiguration.ManufacturerParameters);
            this.CommunicationInterface = new CommunicationInterfaceValueGroup(Config.Instance.DeviceConfiguration.CommunicationInterface);
            this.RemoteUpdate = new RemoteUpdateValueGroup(Config.Instance.DeviceConfiguration.RemoteUpdate);
            this.FileHandling = new FileRequestValueGroup(Config.Instance.DeviceConfiguration.FileHandling);
            this.AlarmAcknowledgement = new AlarmAcknowledgementValueGroup(Config.Instance.DeviceConfiguration.AlarmHandling.AlarmAcknowledgement);

            // ActualTime is the only signal whose silent updates are subscribed, so it is the only
            // source that fills the queue.
            ManufacturerParameters.ActualTime.SignalSilentlyUpdated += this.OnSignalSilentlyUpdated;
            this.WriteAccessPassword = new SignalValue<string>(Config.Instance.DeviceConfiguration.WriteAccessPassword);
        }

        private void OnSignalSilentlyUpdated(object sender, EventArgs e)
        {
            // Silent updates that arrive outside an update cycle are not queued and are never
            // rebroadcast here.
            if (IsUpdating)
            {
                // The same signal is appended again on each silent update, so it is rebroadcast
                // once per queued update.
                this._silentlyUpdatedSignals.Add(sender as Signal);
            }
        }

        #region IDevice members
        public bool IsUpdating 
        {
            get
            {
                return this.Data.IsUpdating;
            }

            set
            {
                // This runs only on a true-to-false transition. Queued signals are rebroadcast and
                // Updated is raised before Data.IsUpdating is cleared, so handlers still see
                // IsUpdating as true.
                if (this.Data.IsUpdating && !value)
                {
                    _silentlyUpdatedSignals.ForEach(s => s.BroadcastUpdate());

                    // Updated fires only when at least one signal was queued, so an update cycle
                    // with no silent updates raises nothing.
                    if (_silentlyUpdatedSignals.Count > 0)
                    {
                        this.Updated(this, EventArgs.Empty);
                    }

                    // Clearing the queue starts the next update cycle empty.
                    _silentlyUpdatedSignals.Clear();
                }

                this.Data.IsUpdating = value;
            }
        }
        #endregion IDevice members

        #region Value groups

        #region Value group properties with getters/settes
        public DeviceData Data { get; set; }

        public RecordingValueGroup Recording { get; set; }

        public ManufacturerParametersValueGroup ManufacturerParameters { get; set; }

        public RemoteUpdateValueGroup RemoteUpdate { get; set; }

        public FileRequestValueGroup FileHandling { get; set; }

        public CommunicationInterfaceValueGroup CommunicationInterface { get; set; }

        public ErrorValueGroup Error { get; set; }

        public AlarmAcknowledgementValueGroup AlarmAcknowledgement { get; set; }

        #endregion // Value group properties with getters/settes
        #endregion // Value groups

        private List<string> _versionErrors = new List<string>();
        /// <summary>
        /// The getter returns the live list, so callers can add errors to it directly; the setter
        /// replaces it.
        /// </summary>
        public List<string> VersionErrors
        {
            get
            {
                return _versionErrors;
            }
            set
            {
                _versionErrors = value;
            }
        }

        #region IDetailedDeviceDescription members
        /// <summary>
        /// IP and Port come from the configuration, while IPLatest and PortLatest describe the
        /// endpoint the device was last seen at.
        /// </summary>
        public string IP
        {
            get
            {
                return Config.Instance.DeviceIP;
            }
        }

        public string IPLatest
        {
            get
            {
                return this._lastIPEndPoint.Address.ToString();
            }

            set
            {
                // IPAddress.Parse throws on text that is not an address. The shared IPEndPoint is
                // changed in place, so an object assigned through LastEndPoint changes as well.
                this._lastIPEndPoint.Address = IPAddress.Parse(value);

                if (this.LastEndPointChanged != null)
                {
                    this.LastEndPointChanged(this, EventArgs.Empty);
                }
            }
        }

        public int PortLatest
        {
            get
            {
                return this._lastIPEndPoint.Port;
            }

            set
            {
                // Only the port of the shared endpoint is changed; the address is kept.
                this._lastIPEndPoint.Port = value;

                if (this.LastEndPointChanged != null)
                {
                    this.LastEndPointChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler LastEndPointChanged;

        public string LastEndPointStr
        {
            get
            {
                // The port is left out when it equals the default device port, so a non-default
                // port gives IPLatest followed by a colon and the port number.
                if (this.PortLatest == CommunicationConstants.DEFAULT_DEVICE_PORT)
                {
                    return this.IPLatest;
                }
                else
                {
                    return string.Format("{0}:{1}", this.IPLatest, this.PortLatest);
                }
            }
        }

        public IPEndPoint LastEndPoint
        {
            get
            {
                return this._lastIPEndPoint;
            }

            set
            {
                // The endpoint object is kept by reference, so later IPLatest and PortLatest
                // writes modify the caller's instance.
                this._lastIPEndPoint = value;

                if (this.LastEndPointChanged != null)
                {
                    this.LastEndPointChanged(this, EventArgs.Empty);
                }
            }
        }

        public int Port
        {
            get
            {
                return Config.Instance.DevicePort;
            }
        }

        public string ModelName
        {
            get
            {
                // the data signal holds the string
                return this.Data.ModelName.Value;
            }
        }

        public string PartNumber
        {
            get
            {
                return this.Data.PartNumber.Value;
            }
        }

        public string PartNumberChild1
        {
            get
            {
                return this.Data.PartNumberChild1.Value;
            }
        }

        public string SupplyVoltage
        {
            get
            {
                return this.Data.SupplyVoltage.Value;
            }
        }

        public string Output
        {
            get
            {
                return this.Data.Output.Value;
            }
        }

        public uint LineCount
        {
            get
            {
                return this.Data.LineCount.Value;
            }
        }

        public string HardwareType
        {
            // the manufacturer parameter signal holds the hardware type
            get
            {
                return this.ManufacturerParameters.PCBHardwareNumber.Value;
            }
        }

        public string FirmwareType
        {
            // the manufacturer parameter signal holds the firmware type
            get
            {
                return this.ManufacturerParameters.FirmwarePartNumber.Value;
            }
        }

        public string FirmwareVersion
        {
            get
            {
                return this.Data.FirmwareVersion.Value;
            }
        }

        public string HardwareVersion
        {
            get
            {
                return this.Data.HardwareVersion.Value;
            }
        }

        /// <summary>
        /// FirmwareType and FirmwarePartNumber read the same manufacturer parameter signal and
        /// return the same value.
        /// </summary>
        public string FirmwarePartNumber
        {
            get
            {
                return this.ManufacturerParameters.FirmwarePartNumber.Value;
            }
        }

        public DateTime ManufacturingDate
        {
            get
            {
                return this.Data.ManufacturingDate.Value;
            }
        }

        public DateTime CommissioningDate
        {
            get
            {
                return this.Data.CommissioningDate.Value;
            }
        }

        public uint SerialNumber 
        {
            get
            {
                return this.Data.SerialNumber.Value;
            }
        }

        public uint SerialNumberChild1 
        {
            get
            {
                return this.Data.SerialNumberChild1.Value;
            }
        }

        public string MacAddress
        {
            get
            {
                return this.CommunicationInterface.MacAddress.Value;
            }
        }

        public string CustomerLabel
        {
            get
            {
                return this.Data.CustomerLabel.Value;
            }
        }

        public DateTime CurrentTime
        {
            get
            {
                // the manufacturer parameter signal holds the time
                return this.ManufacturerParameters.ActualTime.Value;
            }
        }

        public int EncoderState
        {
            get
            {
                return this.Data.EncoderStatus.Value;
            }

            set
            {
                // EncoderState can only be read from Data.EncoderStatus; any set throws
                // NotImplementedException.
                throw new NotImplementedException("Device does not allow setting of EncoderState");
            }
        }

        /// <summary>
        /// Updated starts with an empty delegate and is raised without a null check, unlike
        /// LastEndPointChanged, which has no default handler and is checked before each raise.
        /// </summary>
        public event EventHandler Updated = delegate { };
        #endregion // IDetailedDeviceDescription members

        #region Private members
        /// <summary>
        /// The endpoint starts as IPAddress.Any on port 0 until an endpoint is recorded.
        /// </summary>
        private IPEndPoint _lastIPEndPoint = new IPEndPoint(IPAddress.Any, 0);
        #endregion // Private members

        public SignalValue<string> WriteAccessPassword { get; set; }
    }
}
