/*
 * Each field is a mask with exactly one bit set in a 32-bit word, so masks can be combined with |
 * and tested with &. The twelve distinct bits run from 0x1 to 0x800. The fields are static
 * readonly rather than const, so they cannot be used as switch case labels.
 */
using System;
using VelleLia.Common.Configuration.ConfigurationObjects;
using VelleLia.Common.Model.SignalValues;
using VelleLia.Common.Communication.Interfaces;

namespace VelleLia.Common.Model.Communication
{
    public class CustomerAlarmLevelFilter
    {
        public static readonly UInt32 VibrationAlarmLevelMax = 0x00000001;
        public static readonly UInt32 OperatingTemperatureAlarmLevelMin = 0x00000002;
        public static readonly UInt32 OperatingTemperatureAlarmLevelMax = 0x00000004;
        public static readonly UInt32 FrequencyAlarmLevelMin = 0x00000008;
        public static readonly UInt32 FrequencyAlarmLevelMax = 0x00000010;
        /// <summary>
        /// FrequencyAlarmLevelMax, InvertingFrequencyAlarmLevelMax and
        /// InvertedFrequencyAlarmLevelMax all hold 0x10, so a test against any one of them also
        /// matches the other two.
        /// </summary>
        public static readonly UInt32 InvertingFrequencyAlarmLevelMax = 0x00000010;
        public static readonly UInt32 InvertedFrequencyAlarmLevelMax = 0x00000010;
        public static readonly UInt32 ShaftSpeedAlarmLevelMin = 0x00000020;
        public static readonly UInt32 ShaftSpeedAlarmLevelMax = 0x00000040;
        public static readonly UInt32 SupplyVoltageAlarmLevelMin = 0x00000080;
        public static readonly UInt32 SupplyVoltageAlarmLevelMax = 0x00000100;
        public static readonly UInt32 RotationsAlarmLevelMax = 0x00000200;
        public static readonly UInt32 TimePoweredAlarmLevelMax = 0x00000400;
        public static readonly UInt32 TimeInMotionAlarmLevelMax = 0x00000800;
    }
}
