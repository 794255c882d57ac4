/*
 * Holds a serializable snapshot of one device: its electronic label (serial and part numbers,
 * versions, dates, customer label), its last network endpoint and its alarm-level groups in
 * offline form. UpdateElectronicLabel copies the label and endpoint from any
 * IDetailedDeviceDescription, filling empty type and version fields with "0" and an empty customer
 * label with the serial number, while UpdateFromDevice also adds the measured groups from a
 * Device. The endpoint lives in one IPEndPoint object that LastEndPoint, IP, Port, IPLatest and
 * PortLatest all read, and any of the three setters raises LastEndPointChanged. Only IPLatest and
 * PortLatest carry the endpoint through XML serialization, since the other endpoint members are
 * marked XmlIgnore.
 */
using System;
using System.Linq;
using VelleLia.Common.Model.Communication;
using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Model.SignalValues.Groups;
using System.Net;
using System.Xml.Serialization;
using VelleLia.Common.Model;
using VelleLia.Common.Communication;
using System.Globalization;

namespace VelleLia.AdsDiagnostics.Core.Sessions
{
  [Serializable]
  public class DeviceState : IDetailedDeviceDescription, IDevice
  {
    /// <summary>
    /// Starts as any-address, port 0, and is changed in place by IPLatest and PortLatest, so a
    /// reference obtained from LastEndPoint sees later changes made through those two.
    /// </summary>
    IPEndPoint _lastEndPoint = new IPEndPoint(IPAddress.Any, 0);
    /// <summary>
    /// Raised by the LastEndPoint, IPLatest and PortLatest setters, each of which checks for null,
    /// so no handler is required.
    /// </summary>
    public event EventHandler LastEndPointChanged;
    /// <summary>
    /// Starts with an empty handler, so the delegate is never null even when every outside
    /// subscriber has been removed.
    /// </summary>
    EventHandler _updated = new EventHandler((o, e) => { });
    public event EventHandler Updated
    {
      add
      {
        _updated += value;
      }
      remove
      {
        _updated -= value;
      }
    }

    public DeviceState()
    {
      IPLatest = "0.0.0.0";
      PortLatest = CommunicationConstants.DEFAULT_DEVICE_PORT;
    }
    /// <summary>
    /// Copies only the label and endpoint; the value groups stay null until UpdateFromDevice runs,
    /// which Session.Save calls.
    /// </summary>
    public DeviceState(IDetailedDeviceDescription device)
    {
      UpdateElectronicLabel(device);
    }

    /// <summary>
    /// The extended groups are taken as their DefaultValueGroup base; a null group throws in the
    /// OfflineValueGroup constructor, before any later field is updated.
    /// </summary>
    internal void UpdateFromDevice(Device device)
    {
      // The label is refreshed first, so it is already updated when a later group conversion
      // throws.
      UpdateElectronicLabel(device);
      this.Vibration = new OfflineValueGroup<int>(device.Data.Vibration);
      this.Frequency = new OfflineValueGroup<uint>(device.Data.Frequency);
      this.OperatingTemperature = new OfflineValueGroup<int>(device.Data.OperatingTemperature);
      this.MeasuredSupplyVoltage = new OfflineValueGroup<uint>(device.Data.MeasuredSupplyVoltage);
      // Revolutions and the two time groups go through their own reduced forms, which keep fewer
      // alarm levels than the four of OfflineValueGroup.
      this.Revolutions = new OfflineRevolutions(device.Data.Revolutions);
      this.TimePowered = new OfflineTimeSpan(device.Data.TimePowered);
      this.TimeInMotion = new OfflineTimeSpan(device.Data.TimeInMotion);
      this.ShaftSpeed = new OfflineValueGroup<uint>(device.Data.ShaftSpeed);
    }
    /// <summary>
    /// Precondition: device and its LastEndPoint are non-null, since both are dereferenced without
    /// checks.
    /// </summary>
    internal void UpdateElectronicLabel(IDetailedDeviceDescription device)
    {
      this.SerialNumber = device.SerialNumber;
      this.SerialNumberChild1 = device.SerialNumberChild1;
      this.ModelName = device.ModelName;
      this.PartNumber = device.PartNumber;
      this.PartNumberChild1 = device.PartNumberChild1;
      this.MacAddress = device.MacAddress;
      this.SupplyVoltage = device.SupplyVoltage;
      this.Output = device.Output;
      this.LineCount = device.LineCount;
      this.HardwareType = device.HardwareType;
      // Null or empty type and version strings become "0", so these four fields are never null or
      // empty after this method.
      if (String.IsNullOrEmpty(this.HardwareType))
        this.HardwareType = "0";
      this.FirmwareType = device.FirmwareType;
      if (string.IsNullOrEmpty(this.FirmwareType))
        this.FirmwareType = "0";
      this.FirmwareVersion = device.FirmwareVersion;
      if (string.IsNullOrEmpty(this.FirmwareVersion))
        this.FirmwareVersion = "0";
      this.HardwareVersion = device.HardwareVersion;
      if (string.IsNullOrEmpty(this.HardwareVersion))
        this.HardwareVersion = "0";
      this.ManufacturingDate = device.ManufacturingDate;
      this.CommissioningDate = device.CommissioningDate;
      this.CustomerLabel = device.CustomerLabel;
      // An empty label falls back to the serial number in invariant culture, e.g. serial 12345
      // gives "12345"; the serial is set earlier in this method, so this step must stay after it.
      if (string.IsNullOrEmpty(this.CustomerLabel))
        this.CustomerLabel = this.SerialNumber.ToString(CultureInfo.InvariantCulture);
      this.CurrentTime = device.CurrentTime;
      this.EncoderState = device.EncoderState;
      // These go through the IPLatest and PortLatest setters, which write into _lastEndPoint and
      // raise LastEndPointChanged once each, twice in all.
      this.IPLatest = device.LastEndPoint.Address.ToString();
      this.PortLatest = device.LastEndPoint.Port;
    }

    [XmlIgnore]
    public string LastEndPointStr
    {
      get
      {
        if (PortLatest == CommunicationConstants.DEFAULT_DEVICE_PORT)
          return IPLatest;
        else
          return String.Format("{0}:{1}", IPLatest, PortLatest);
      }
    }
    [XmlIgnore]
    public IPEndPoint LastEndPoint
    {
      get
      {
        return _lastEndPoint;
      }
      set
      {
        // Replaces the endpoint object itself, so a reference taken before this set keeps pointing
        // at the old endpoint.
        _lastEndPoint = value;

        if (LastEndPointChanged != null)
          LastEndPointChanged(this, EventArgs.Empty);
      }
    }
    /// <summary>
    /// IP and Port are read-only views of the same endpoint that IPLatest and PortLatest expose for
    /// writing.
    /// </summary>
    [XmlIgnore]
    public string IP
    {
      get
      {
        return LastEndPoint.Address.ToString();
      }
    }
    [XmlIgnore]
    public int Port
    {
      get
      {
        return LastEndPoint.Port;
      }
    }
    /// <summary>
    /// Session uses this number to find the session folder and state file when saving.
    /// </summary>
    public uint SerialNumber
    {
      get
      {
        return this._serialNumber;
      }
      set
      {
        this._serialNumber = value;
      }
    }
    public uint SerialNumberChild1
    {
      get
      {
        return this._serialNumberChild1;
      }
      set
      {
        this._serialNumberChild1 = value;
      }
    }
    public string ModelName
    {
      get
      {
        return this._modelName;
      }
      set
      {
        this._modelName = value;
      }
    }
    public string PartNumber
    {
      get
      {
        return this._partNumber;
      }
      set
      {
        this._partNumber = value;
      }
    }
    public string PartNumberChild1
    {
      get
      {
        return this._partNumberChild1;
      }
      set
      {
        this._partNumberChild1 = value;
      }
    }
    public string MacAddress
    {
      get
      {
        return this._macAddress;
      }
      set
      {
        this._macAddress = value;
      }
    }
    public string SupplyVoltage
    {
      get
      {
        return this._supplyVoltage;
      }
      set
      {
        this._supplyVoltage = value;
      }
    }
    public string Output
    {
      get
      {
        return this._output;
      }
      set
      {
        this._output = value;
      }
    }
    public uint LineCount
    {
      get
      {
        return this._lineCount;
      }
      set
      {
        this._lineCount = value;
      }
    }
    public string HardwareType
    {
      get
      {
        return this._hardwareType;
      }
      set
      {
        this._hardwareType = value;
      }
    }
    public string FirmwareType
    {
      get
      {
        return this._firmwareType;
      }
      set
      {
        this._firmwareType = value;
      }
    }
    public string FirmwareVersion
    {
      get
      {
        return this._firmwareVersion;
      }
      set
      {
        this._firmwareVersion = value;
      }
    }
    public string HardwareVersion
    {
      get
      {
        return this._hardwareVersion;
      }
      set
      {
        this._hardwareVersion = value;
      }
    }
    public DateTime ManufacturingDate
    {
      get
      {
        return this._manufacturingDate;
      }
      set
      {
        this._manufacturingDate = value;
      }
    }
    public DateTime CommissioningDate
    {
      get
      {
        return this._commissioningDate;
      }
      set
      {
        this._commissioningDate = value;
      }
    }
    /// <summary>
    /// UpdateElectronicLabel fills this with the serial number when the source label is empty; a
    /// direct set here has no such fallback.
    /// </summary>
    public string CustomerLabel
    {
      get
      {
        return this._customerLabel;
      }
      set
      {
        this._customerLabel = value;
      }
    }
    public DateTime CurrentTime
    {
      get
      {
        return this._currentTime;
      }
      set
      {
        this._currentTime = value;
      }
    }
    public int EncoderState
    {
      get
      {
        return this._encoderState;
      }
      set
      {
        this._encoderState = value;
      }
    }
    /// <summary>
    /// Serialized form of the endpoint address; reads and writes both go through LastEndPoint
    /// rather than a field of its own.
    /// </summary>
    public string IPLatest
    {
      get
      {
        return this.LastEndPoint.Address.ToString();
      }
      set
      {
        // IPAddress.Parse throws on null or malformed text, in which case the address stays
        // unchanged and no event is raised.
        this.LastEndPoint.Address = IPAddress.Parse(value);
        if (LastEndPointChanged != null)
          LastEndPointChanged(this, EventArgs.Empty);
      }
    }
    public int PortLatest
    {
      get
      {
        return this.LastEndPoint.Port;
      }
      set
      {
        // IPEndPoint.Port throws for values outside 0 to 65535, before the event would be raised.
        this.LastEndPoint.Port = value;
        if (LastEndPointChanged != null)
          LastEndPointChanged(this, EventArgs.Empty);
      }
    }
    /// <summary>
    /// The value groups are null on a DeviceState that has only had its label updated, so readers
    /// must check before using their alarm levels.
    /// </summary>
    public OfflineValueGroup<int> Vibration
    {
      get
      {
        return this._vibration;
      }
      set
      {
        this._vibration = value;
      }
    }
    public OfflineValueGroup<uint> Frequency
    {
      get
      {
        return this._frequency;
      }
      set
      {
        this._frequency = value;
      }
    }
    public OfflineValueGroup<int> OperatingTemperature
    {
      get
      {
        return this._operatingTemperature;
      }
      set
      {
        this._operatingTemperature = value;
      }
    }
    public OfflineValueGroup<uint> MeasuredSupplyVoltage
    {
      get
      {
        return this._measuredSupplyVoltage;
      }
      set
      {
        this._measuredSupplyVoltage = value;
      }
    }
    public OfflineRevolutions Revolutions
    {
      get
      {
        return this._revolutions;
      }
      set
      {
        this._revolutions = value;
      }
    }
    /// <summary>
    /// TimePowered and TimeInMotion hold only the customer high alarm;
    /// OfflineTimeSpan.OfflineValueGroup expands them into a four-level group.
    /// </summary>
    public OfflineTimeSpan TimePowered
    {
      get
      {
        return this._timePowered;
      }
      set
      {
        this._timePowered = value;
      }
    }
    public OfflineTimeSpan TimeInMotion
    {
      get
      {
        return this._timeInMotion;
      }
      set
      {
        this._timeInMotion = value;
      }
    }
    public OfflineValueGroup<uint> ShaftSpeed
    {
      get
      {
        return this._shaftSpeed;
      }
      set
      {
        this._shaftSpeed = value;
      }
    }
    /// <summary>
    /// Backing fields for the properties above; the endpoint has no field among them because
    /// IPLatest and PortLatest keep it in _lastEndPoint.
    /// </summary>
    private uint _serialNumber;
    private uint _serialNumberChild1;
    private string _modelName;
    private string _partNumber;
    private string _partNumberChild1;
    private string _macAddress;
    private string _supplyVoltage;
    private string _output;
    private uint _lineCount;
    private string _hardwareType;
    private string _firmwareType;
    private string _firmwareVersion;
    private string _hardwareVersion;
    private DateTime _manufacturingDate;
    private DateTime _commissioningDate;
    private string _customerLabel;
    private DateTime _currentTime;
    private int _encoderState;
    private OfflineValueGroup<int> _vibration;
    private OfflineValueGroup<uint> _frequency;
    private OfflineValueGroup<int> _operatingTemperature;
    private OfflineValueGroup<uint> _measuredSupplyVoltage;
    private OfflineRevolutions _revolutions;
    private OfflineTimeSpan _timePowered;
    private OfflineTimeSpan _timeInMotion;
    private OfflineValueGroup<uint> _shaftSpeed;
  }
}
