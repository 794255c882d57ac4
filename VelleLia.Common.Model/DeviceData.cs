/*
 * Holds the device's signal values, each created when the object is built from the matching member
 * of Config.Instance.DeviceConfiguration.Data, together with value groups that all share the
 * customer and manufacturer enabled-alarm signals. Shaft speed and rotation direction are derived
 * values: a change to the actual frequency recalculates both, and a change to the line count
 * recalculates shaft speed. Setting IsUpdating to true starts a batch that collects signals
 * reporting a silent update. Setting it back to false broadcasts each collected signal and then
 * raises DeviceDataUpdated once with the list, if the list isn't empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.ConfigurationObjects;
using VelleLia.Common.Model.Communication;
using VelleLia.Common.Model.Helpers;
using VelleLia.Common.Model.SignalValues;
using VelleLia.Common.Model.SignalValues.Groups;

namespace VelleLia.Common.Model
{
    /// <summary>
    /// The DeviceData component handles the states of all 
    /// parameters that are sent or requested from/to the 
    /// encoder
    /// </summary>
    public class DeviceData
    {
        /// <summary>
        /// Reads Config.Instance.DeviceConfiguration.Data once for every configured signal, so that
        /// configuration must be reachable before a DeviceData is created. The order of the steps
        /// matters: groups receive signals created earlier in this constructor, and handlers are
        /// attached only after their source signal exists.
        /// </summary>
        public DeviceData()
        {
            CommissioningDate = 
                    new SignalValue<DateTime>(Config.Instance.DeviceConfiguration.Data.CommissioningDate);

            ManufacturingDate = 
                    new SignalValue<DateTime>(Config.Instance.DeviceConfiguration.Data.ManufacturingDate);

            ModelName = 
                new SignalValue<string>(Config.Instance.DeviceConfiguration.Data.EncoderType);

            PartNumber =
                new SignalValue<string>(Config.Instance.DeviceConfiguration.Data.PartNumber);

            PartNumberChild1 =
                new SignalValue<string>(Config.Instance.DeviceConfiguration.Data.PartNumberChild1);

            SerialNumber = 
                new SignalValue<uint>(Config.Instance.DeviceConfiguration.Data.SerialNumber);

            SerialNumberChild1 =
                new SignalValue<uint>(Config.Instance.DeviceConfiguration.Data.SerialNumberChild1);

            SupplyVoltage =
                new SignalValue<string>(Config.Instance.DeviceConfiguration.Data.SupplyVoltage);

            Output =
                new SignalValue<string>(Config.Instance.DeviceConfiguration.Data.Output);

            LineCount =
                new SignalValue<uint>(Config.Instance.DeviceConfiguration.Data.LineCount);

            // The handler is attached to this particular instance. If a new SignalValue is later
            // assigned to LineCount through its public setter, the new one is not watched and
            // shaft speed stops following it. The same holds for Frequency and for the
            // silent-update subscriptions below.
            LineCount.ValueChanged += OnLineCountChanged;

            CustomerLabel = 
                new SignalValue<string>(Config.Instance.DeviceConfiguration.Data.EncoderName);

            FirmwareVersion =
                new SignalValue<string>(Config.Instance.DeviceConfiguration.Data.FirmwareVersion);

            HardwareVersion =
                new SignalValue<string>(Config.Instance.DeviceConfiguration.Data.HardwareVersion);

            EncoderStatus =
                new SignalValue<int>(Config.Instance.DeviceConfiguration.Data.EncoderStatus);

            // Unlike the other signals, this one is built without a configuration object. In this
            // class its value is set only by UpdateRotationDirection when the actual frequency
            // changes.
            RotationDirection =
                new SignalValue<RotationDirection>();

            // Both enabled-alarm signals must exist before the groups below, because every group
            // receives these same two instances and so shares one customer mask and one
            // manufacturer mask.
            CustomerEnabledAlarms =
                new SignalValue<uint>(Config.Instance.DeviceConfiguration.Data.CustomerEnabledAlarms);

            ManufacturerEnabledAlarms =
                new SignalValue<uint>(Config.Instance.DeviceConfiguration.Data.ManufacturerEnabledAlarms);

            // The filter arguments follow the order customer max, customer min, manufacturer max,
            // manufacturer min. Vibration passes only maximum levels, and both of its minimum
            // arguments are 0.
            Vibration =
                new ExtendedValueGroup<int>(Config.Instance.DeviceConfiguration.Data.Vibration,
                                        CustomerEnabledAlarms,
                                        ManufacturerEnabledAlarms,
                                        CustomerAlarmLevelFilter.VibrationAlarmLevelMax,
                                        0,
                                        ManufacturerAlarmLevelFilter.VibrationAlarmLevelMax,
                                        0);

            OperatingTemperature =
                new ExtendedValueGroup<int>(Config.Instance.DeviceConfiguration.Data.OperatingTemperature,
                                        CustomerEnabledAlarms, 
                                        ManufacturerEnabledAlarms,
                                        CustomerAlarmLevelFilter.OperatingTemperatureAlarmLevelMax,
                                        CustomerAlarmLevelFilter.OperatingTemperatureAlarmLevelMin,
                                        ManufacturerAlarmLevelFilter.OperatingTemperatureAlarmLevelMax,
                                        ManufacturerAlarmLevelFilter.OperatingTemperatureAlarmLevelMin);

            Frequency =
                new ExtendedValueGroup<uint>(Config.Instance.DeviceConfiguration.Data.Frequency,
                                        CustomerEnabledAlarms,
                                        ManufacturerEnabledAlarms,
                                        CustomerAlarmLevelFilter.FrequencyAlarmLevelMax,
                                        CustomerAlarmLevelFilter.FrequencyAlarmLevelMin,
                                        ManufacturerAlarmLevelFilter.FrequencyAlarmLevelMax,
                                        0);

            // Only the Actual member of the frequency group drives the derived values; no other
            // member of that group is watched here.
            Frequency.Actual.ValueChanged += OnFrequencyChanged;

            ShaftSpeed =
                new DefaultValueGroup<uint>(Config.Instance.DeviceConfiguration.Data.ShaftSpeed,
                                        CustomerEnabledAlarms,
                                        ManufacturerEnabledAlarms,
                                        CustomerAlarmLevelFilter.ShaftSpeedAlarmLevelMax,
                                        CustomerAlarmLevelFilter.ShaftSpeedAlarmLevelMin,
                                        ManufacturerAlarmLevelFilter.ShaftSpeedAlarmLevelMax,
                                        0);

            // LightUnitCurrent passes 0 for all four alarm-level filter arguments.
            LightUnitCurrent =
                new DefaultValueGroup<uint>(Config.Instance.DeviceConfiguration.Data.LightUnitCurrent,
                                        CustomerEnabledAlarms,
                                        ManufacturerEnabledAlarms,
                                        0,
                                        0,
                                        0,
                                        0);

            MeasuredSupplyVoltage =
                new ExtendedValueGroup<uint>(Config.Instance.DeviceConfiguration.Data.MeasuredSupplyVoltage,
                                        CustomerEnabledAlarms,
                                        ManufacturerEnabledAlarms,
                                        CustomerAlarmLevelFilter.SupplyVoltageAlarmLevelMax,
                                        CustomerAlarmLevelFilter.SupplyVoltageAlarmLevelMin,
                                        ManufacturerAlarmLevelFilter.SupplyVoltageAlarmLevelMax,
                                        ManufacturerAlarmLevelFilter.SupplyVoltageAlarmLevelMin);

            Revolutions =
                new RevolutionsValueGroup(Config.Instance.DeviceConfiguration.Data.Revolutions,
                                        CustomerEnabledAlarms,
                                        ManufacturerEnabledAlarms,
                                        CustomerAlarmLevelFilter.RotationsAlarmLevelMax,
                                        0,
                                        ManufacturerAlarmLevelFilter.RotationsAlarmLevelMax,
                                        0);
            TimePowered =
                new DefaultValueGroup<TimeSpan>(Config.Instance.DeviceConfiguration.Data.TimePowered,
                                        CustomerEnabledAlarms,
                                        ManufacturerEnabledAlarms,
                                        CustomerAlarmLevelFilter.TimePoweredAlarmLevelMax,
                                        0,
                                        0,
                                        0);

            TimeInMotion =
                new DefaultValueGroup<TimeSpan>(Config.Instance.DeviceConfiguration.Data.TimeInMotion,
                                        CustomerEnabledAlarms,
                                        ManufacturerEnabledAlarms,
                                        CustomerAlarmLevelFilter.TimeInMotionAlarmLevelMax,
                                        0,
                                        0,
                                        0);

            // Each signal returned by SignalHelper.GetConfiguredSignals is cast to Signal and
            // reports its silent updates to the batch collector, so those updates are gathered
            // while IsUpdating is true.
            SignalHelper.GetConfiguredSignals(this).ForEach(
                s => (s as SignalValues.Signal).SignalSilentlyUpdated += OnSignalSilentlyUpdated);

            // The derived shaft speed and rotation direction signals are subscribed explicitly, so
            // their recalculated values are also collected during a batch.
            ShaftSpeed.Actual.SignalSilentlyUpdated += OnSignalSilentlyUpdated;
            RotationDirection.SignalSilentlyUpdated += OnSignalSilentlyUpdated;
        }

        #region EventHandling

        /// <summary>
        /// Both derived values are read from Frequency.Actual.Value at the moment of the change, so
        /// each one reflects the new frequency.
        /// </summary>
        private void OnFrequencyChanged(object sender, EventArgs e)
        {
            UpdateShaftSpeed();
            UpdateRotationDirection();
        }

        /// <summary>
        /// Rotation direction depends only on the frequency, so a line count change recalculates
        /// the speed and nothing else.
        /// </summary>
        private void OnLineCountChanged(object sender, EventArgs e)
        {
            UpdateShaftSpeed();
        }

        private void UpdateRotationDirection()
        {
            // The raw frequency keeps its top bit, which tells the direction.
            RotationDirection.Value = CalculationHelper.CalculateRotationDirection(Frequency.Actual.Value);
        }

        private void UpdateShaftSpeed()
        {
            // Math.Abs removes any sign from the calculated RPM, so ShaftSpeed holds magnitude
            // only and direction lives in RotationDirection. For example, an RPM of -1200 is
            // stored as 1200.
            ShaftSpeed.Actual.Value = (uint)Math.Abs((CalculationHelper.CalculateRPM(Frequency.Actual.Value, LineCount.Value)));
        }

        /// <summary>
        /// Updates that arrive outside a batch are ignored. Because the collection is a list, a
        /// signal updated twice in one batch is added twice and later broadcast twice.
        /// </summary>
        private void OnSignalSilentlyUpdated(object sender, EventArgs e)
        {
            if (IsUpdating)
                m_updatedSignals.Add(sender as Signal);
        }

        /// <summary>
        /// Starting with a no-op delegate lets Invoke be called without a null check. Subscribers
        /// cannot remove it because they never hold a reference to it.
        /// </summary>
        private EventHandler<DeviceUpdatedEventArgs> m_deviceDataUpdated = (s, e) => { };
        public event EventHandler<DeviceUpdatedEventArgs> DeviceDataUpdated
        {
            add { m_deviceDataUpdated += value; }
            remove { m_deviceDataUpdated -= value; }
        }

        #endregion
            
        #region Properties

        /// <summary>
        /// Marks an update batch. Setting it to true creates or empties the collection. Setting it
        /// to false replays the collection, so the collection is created by the first set to true
        /// and ending a batch assumes one has begun.
        /// </summary>
        public bool IsUpdating
        {
            get
            {
                return m_isUpdating;
            }
            set
            {
                m_isUpdating = value;

                if (m_isUpdating)
                {
                    if (m_updatedSignals == null)
                        m_updatedSignals = new List<Signal>();

                    // Setting IsUpdating to true again during a batch discards whatever signals
                    // were collected so far.
                    m_updatedSignals.Clear();
                }
                else if (!m_isUpdating)
                {
                    // Each signal broadcasts its own update first; the single aggregated
                    // DeviceDataUpdated event follows after all of them.
                    foreach (Signal signal in m_updatedSignals)
                        signal.BroadcastUpdate();

                    // If no signal was silently updated during the batch, nothing is broadcast and
                    // no event is raised. For example, three collected updates produce three
                    // BroadcastUpdate calls followed by one event.
                    if (m_updatedSignals.Count > 0)
                        m_deviceDataUpdated.Invoke(this, new DeviceUpdatedEventArgs(m_updatedSignals));
                }
            }
        }

        public SignalValue<DateTime> CommissioningDate { get; set; }
        public SignalValue<DateTime> ManufacturingDate { get; set; }
        public SignalValue<string> ModelName { get; set; }
        public SignalValue<string> PartNumber { get; set; }
        public SignalValue<string> PartNumberChild1 { get; set; }
        public SignalValue<uint> SerialNumber { get; set; }
        public SignalValue<uint> SerialNumberChild1 { get; set; }
        public SignalValue<string> SupplyVoltage { get; set; }
        public SignalValue<string> Output { get; set; }
        public SignalValue<uint> LineCount { get; set; }
        public SignalValue<RotationDirection> RotationDirection { get; set; }

        public SignalValue<string> CustomerLabel { get; set; }
        public SignalValue<string> FirmwareVersion { get; set; }
        public SignalValue<string> HardwareVersion { get; set; }

        public ExtendedValueGroup<int> Vibration { get; set; }
        public ExtendedValueGroup<int> OperatingTemperature { get; set; }
        public ExtendedValueGroup<uint> Frequency { get; set; }
        public ExtendedValueGroup<uint> MeasuredSupplyVoltage { get; set; }

        public RevolutionsValueGroup Revolutions { get; set; }
        public DefaultValueGroup<TimeSpan> TimePowered { get; set; }
        public DefaultValueGroup<TimeSpan> TimeInMotion { get; set; }

        public SignalValue<int> EncoderStatus { get; set; }
        #region Recording

        public RecordingValueGroup Recording { get; set; }
        #endregion

        public DefaultValueGroup<uint> LightUnitCurrent { get; set; }
        public DefaultValueGroup<uint> ShaftSpeed { get; set; }

        public SignalValue<uint> CustomerEnabledAlarms { get; set; }
        public SignalValue<uint> ManufacturerEnabledAlarms { get; set; }
        
        #endregion

        #region Members

        private bool m_isUpdating;
        /// <summary>
        /// Stays null until IsUpdating is first set to true.
        /// </summary>
        private List<Signal> m_updatedSignals;

        #endregion
    }
}
