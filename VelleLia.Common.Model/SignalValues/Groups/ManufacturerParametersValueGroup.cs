/*
 * Groups manufacturer-level device values, such as part numbers, the device clock, reset and
 * report commands, and a definition file version, as typed signal values built from a
 * ManufacturerParametersConfiguration. The parameterless constructor leaves every property null,
 * so the properties must be assigned before use. The configured constructor fills all nine
 * properties.
 */
using System;
using System.Xml.Serialization;
using VelleLia.Common.Configuration.ConfigurationObjects;

namespace VelleLia.Common.Model.SignalValues.Groups
{
    /// <summary>
    /// A value group containing the manufacturer parameters
    /// </summary>
    public class ManufacturerParametersValueGroup : ValueGroupBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of <see cref="ManufacturerParametersValueGroup"/>
        /// </summary>
        public ManufacturerParametersValueGroup() { }

        public ManufacturerParametersValueGroup(ManufacturerParametersConfiguration config)
        {
            CommissioningSet = new SignalValue<int>(config.CommissioningSet);
            FirmwarePartNumber = new SignalValue<string>(config.FirmwarePartNumber);
            HardwarePartNumber = new SignalValue<string>(config.HardwarePartNumber);
            // ActualTime is typed DateTime while ActualTimeSet is a string, so reading the clock
            // and setting it use different value types.
            ActualTime = new SignalValue<DateTime>(config.ActualTime);
            ActualTimeSet = new SignalValue<string>(config.ActualTimeSet);
            // PCBHardwareNumber is filled from the PCBATypeNumber configuration entry, so the
            // property name and the configuration name differ.
            PCBHardwareNumber = new SignalValue<string>(config.PCBATypeNumber);
            // SystemReportExecute and Reset are int signals, the same type as
            // DefinedValues.EXECUTE and WAIT.
            SystemReportExecute = new SignalValue<int>(config.SystemReportExecute);
            Reset = new SignalValue<int>(config.Reset);
            MibFileVersion = new SignalValue<string>(config.MibFileVersion); ;
        }
        #endregion


        #region Properties
        public SignalValue<int> CommissioningSet { get; set; }

        public SignalValue<string> FirmwarePartNumber { get; set; }

        public SignalValue<string> HardwarePartNumber { get; set; }

        public SignalValue<DateTime> ActualTime { get; set; }

        public SignalValue<string> ActualTimeSet { get; set; }


        public SignalValue<string> PCBHardwareNumber { get; set; }

        public SignalValue<int> SystemReportExecute { get; set; }

        public SignalValue<int> Reset { get; set; }

        public SignalValue<string> MibFileVersion { get; set; }

        #endregion
    }
}
