/*
 * Collects the manufacturer-level signals of the device as one group, including part numbers, the
 * MAC address, the clock, reset and the MIB file version. Every member is a SignalConfiguration
 * with a plain get/set and no constructor, so each one stays null until loading or a setter
 * supplies it. When Config loads, its reflection walk reaches each non-null member here. It fills
 * that member's signal name and data type from the first MIB definition whose name matches the
 * signal's MibName.
 */
namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    public class ManufacturerParametersConfiguration
    {
        SignalConfiguration commissioningSet;
        SignalConfiguration firmwarePartNumber;
        SignalConfiguration hardwarePartNumber;
        SignalConfiguration macAddress;
        SignalConfiguration actualTime;
        /// <summary>
        /// ActualTime and ActualTimeSet are separate signals, each matched against its own MIB
        /// name. Each one is filled only if the MIB file holds an entry with that name.
        /// </summary>
        SignalConfiguration actualTimeSet;
        SignalConfiguration reset;
        SignalConfiguration pcbaTypeNumber;

        SignalConfiguration systemReportExecute;
        SignalConfiguration mibFileVersion;


        public SignalConfiguration CommissioningSet
        {
            get { return commissioningSet; }
            set { commissioningSet = value; }
        }

        public SignalConfiguration FirmwarePartNumber
        {
            get { return firmwarePartNumber; }
            set { firmwarePartNumber = value; }
        }

        public SignalConfiguration HardwarePartNumber
        {
            get { return hardwarePartNumber; }
            set { hardwarePartNumber = value; }
        }

        public SignalConfiguration MacAddress
        {
            get { return macAddress; }
            set { macAddress = value; }
        }

        public SignalConfiguration ActualTime
        {
            get { return actualTime; }
            set { actualTime = value; }
        }

        public SignalConfiguration ActualTimeSet
        {
            get { return actualTimeSet; }
            set { actualTimeSet = value; }
        }

        public SignalConfiguration Reset
        {
            get { return reset; }
            set { reset = value; }
        }

        public SignalConfiguration PCBATypeNumber
        {
            get { return pcbaTypeNumber; }
            set { pcbaTypeNumber = value; }
        }

        public SignalConfiguration SystemReportExecute
        {
            get { return systemReportExecute; }
            set { systemReportExecute = value; }
        }

        public SignalConfiguration MibFileVersion
        {
            get { return mibFileVersion; }
            set { mibFileVersion = value; }
        }
    }
}
