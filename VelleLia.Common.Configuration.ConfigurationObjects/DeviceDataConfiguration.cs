using System.Collections.Generic;
using System.Xml.Serialization;
using VelleLia.Common.Configuration.Helpers;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    /// <summary>
    /// This class provides a wrapper for the definition
    /// of the signal to use for a specified device value.
    /// </summary>
    public class DeviceDataConfiguration
    {
        /// <summary>
        /// Configuration object allowing access to the
        /// commissioning date.
        /// </summary>
        private SignalConfiguration commissioningDate;
        /// <summary>
        /// Configuration object allowing access to the
        /// manufacturing date.
        /// </summary>
        private SignalConfiguration manufacturingDate;
        /// <summary>
        /// Configuration object allowing access to the
        /// encoder type.
        /// </summary>
        private SignalConfiguration encoderType;
        /// <summary>
        /// Configuration object allowing access to the
        /// encoders part number.
        /// </summary>
        private SignalConfiguration partNumber;
        /// <summary>
        /// Configuration object allowing access to the 
        /// first child encoders part number.
        /// </summary>
        private SignalConfiguration partNumberChild1;
        /// <summary>
        /// Configuration object allowing access to the
        /// encoders serial number.
        /// </summary>
        private SignalConfiguration serialNumber;
        /// <summary>
        /// Configuration object allowing access to the 
        /// first child encoders serial number.
        /// </summary>
        private SignalConfiguration serialNumberChild1;
        /// <summary>
        /// Configuration object allowing access to the
        /// encoders MAC address.
        /// </summary>
        private SignalConfiguration macAddress;
        /// <summary>
        /// Configuration object allowing access to the
        /// current supply voltage.
        /// </summary>
        private SignalConfiguration supplyVoltage;
        /// <summary>
        /// Configuration object allowing access to the
        /// current output voltage.
        /// </summary>
        private SignalConfiguration output;
        /// <summary>
        /// Configuration object allowing access to the
        /// line count.
        /// </summary>
        private SignalConfiguration lineCount;
        /// <summary>
        /// Configuration object allowing access to the
        /// name of the encoder.
        /// </summary>
        private SignalConfiguration encoderName;
        /// <summary>
        /// Configuration object allowing access to the
        /// encoder firmware version.
        /// </summary>
        private SignalConfiguration firmwareVersion;
        /// <summary>
        /// Configuration object allowing access to the
        /// encoder hardware version.
        /// </summary>
        private SignalConfiguration hardwareVersion;
        /// <summary>
        /// Configuration object allowing access to the
        /// encoder status.
        /// </summary>
        private SignalConfiguration encoderStatus;
        /// <summary>
        /// Configuration object allowing access to the
        /// vibration.
        /// </summary>
        private ExtendedValueGroupConfiguration vibration;
        /// <summary>
        /// Configuration object allowing access to the
        /// operating temperature.
        /// </summary>
        private ExtendedValueGroupConfiguration operatingTemperature;
        /// <summary>
        /// Configuration object allowing access to the
        /// frequency.
        /// </summary>
        private ExtendedValueGroupConfiguration frequency;
        /// <summary>
        /// Configuration object allowing access to the
        /// supply voltage.
        /// </summary>
        private ExtendedValueGroupConfiguration measuredSupplyVoltage;
        /// <summary>
        /// Configuration object allowing access to the
        /// number of revolutions.
        /// </summary>
        private BasicValueGroupConfiguration revolutions;
        /// <summary>
        /// Configuration object allowing access to the
        /// time powered.
        /// </summary>
        private BasicValueGroupConfiguration timePowered;
        /// <summary>
        /// Configuration object allowing access to the
        /// time in motion.
        /// </summary>
        private BasicValueGroupConfiguration timeInMotion;
        /// <summary>
        /// Configuration object allowing access to the
        /// shaft speed.
        /// </summary>
        private BasicValueGroupConfiguration shaftSpeed;
        /// <summary>
        /// Configuration object allowing access to the
        /// current of the light unit.
        /// </summary>
        private BasicValueGroupConfiguration lightUnitCurrent;
        /// <summary>
        /// Configuration object allowing access to the
        /// current customer alarms.
        /// </summary>
        private SignalConfiguration customerEnabledAlarms;
        /// <summary>
        /// Configuration object allowing access to the
        /// current manufacturer alarms.
        /// </summary>
        private SignalConfiguration manufacturerEnabledAlarms;

        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the commissioning date.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration CommissioningDate
        {
            get { return commissioningDate; }
            set { commissioningDate = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the manufacturing date.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration ManufacturingDate
        {
            get { return manufacturingDate; }
            set { manufacturingDate = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the encoder type.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration EncoderType
        {
            get { return encoderType; }
            set { encoderType = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the encoders part number.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration PartNumber
        {
            get { return partNumber; }
            set { partNumber = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the first child encoders part number.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration PartNumberChild1
        {
            get { return partNumberChild1; }
            set { partNumberChild1 = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the encoders serial number.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the first child encoders serial number.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration SerialNumberChild1
        {
            get { return serialNumberChild1; }
            set { serialNumberChild1 = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the encoders MAC address.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration MacAddress
        {
            get { return macAddress; }
            set { macAddress = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the current supply voltage.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration SupplyVoltage
        {
            get { return supplyVoltage; }
            set { supplyVoltage = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the current output voltage.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration Output
        {
            get { return output; }
            set { output = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the current line count.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration LineCount
        {
            get { return lineCount; }
            set { lineCount = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the encoders name.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration EncoderName
        {
            get { return encoderName; }
            set { encoderName = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the encoder firmware version.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration FirmwareVersion
        {
            get { return firmwareVersion; }
            set { firmwareVersion = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the encoder hardware version.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration HardwareVersion
        {
            get { return hardwareVersion; }
            set { hardwareVersion = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the current encoder status.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration EncoderStatus
        {
            get { return encoderStatus; }
            set { encoderStatus = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the vibration.
        /// </summary>
        /// <value>The configuration data.</value>
        public ExtendedValueGroupConfiguration Vibration
        {
            get { return vibration; }
            set { vibration = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the operating temperature.
        /// </summary>
        /// <value>The configuration data.</value>
        public ExtendedValueGroupConfiguration OperatingTemperature
        {
            get { return operatingTemperature; }
            set { operatingTemperature = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the frequency.
        /// </summary>
        /// <value>The configuration data.</value>
        public ExtendedValueGroupConfiguration Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the supply voltage.
        /// </summary>
        /// <value>The configuration data.</value>
        public ExtendedValueGroupConfiguration MeasuredSupplyVoltage
        {
            get { return measuredSupplyVoltage; }
            set { measuredSupplyVoltage = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the number of revolutions.
        /// </summary>
        /// <value>The configuration data.</value>
        public BasicValueGroupConfiguration Revolutions
        {
            get { return revolutions; }
            set { revolutions = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the time powered.
        /// </summary>
        /// <value>The configuration data.</value>
        public BasicValueGroupConfiguration TimePowered
        {
            get { return timePowered; }
            set { timePowered = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the time in motion.
        /// </summary>
        /// <value>The configuration data.</value>
        public BasicValueGroupConfiguration TimeInMotion
        {
            get { return timeInMotion; }
            set { timeInMotion = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the shaft speed.
        /// </summary>
        /// <value>The configuration data.</value>
        public BasicValueGroupConfiguration ShaftSpeed
        {
            get { return shaftSpeed; }
            set { shaftSpeed = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the current of the light unit.
        /// </summary>
        /// <value>The configuration data.</value>
        public BasicValueGroupConfiguration LightUnitCurrent
        {
            get { return lightUnitCurrent; }
            set { lightUnitCurrent = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the current customer enabled alarms.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration CustomerEnabledAlarms
        {
            get { return customerEnabledAlarms; }
            set { customerEnabledAlarms = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the current manufacturer enabled alarms.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration ManufacturerEnabledAlarms
        {
            get { return manufacturerEnabledAlarms; }
            set { manufacturerEnabledAlarms = value; }
        }

        /// <summary>
        /// Returns a new list holding every signal reachable from this device configuration. Groups
        /// that are null add nothing. The order follows reflection over the properties, and a
        /// signal object shared by two properties appears twice.
        /// </summary>
        public List<SignalConfiguration> GetSignals()
        {
            List<SignalConfiguration> signals = new List<SignalConfiguration>();

            PropertyHelper.GetSignalConfigurations(this, signals);

            return signals;
        }
    }
}
