/*
 * Single-bit masks for manufacturer alarm levels, using eight distinct bits from 0x1 to 0x80. The
 * layout differs from the customer masks: ShaftSpeedAlarmLevelMax is 0x10 here but 0x40 there, so
 * the two sets are not interchangeable.
 */
using System;

namespace VelleLia.Common.Model.Communication
{
    public class ManufacturerAlarmLevelFilter
    {
        public static readonly UInt32 VibrationAlarmLevelMax = 0x00000001;
        public static readonly UInt32 OperatingTemperatureAlarmLevelMin = 0x00000002;
        public static readonly UInt32 OperatingTemperatureAlarmLevelMax = 0x00000004;
        public static readonly UInt32 FrequencyAlarmLevelMax = 0x00000008;
        public static readonly UInt32 ShaftSpeedAlarmLevelMax = 0x00000010;
        public static readonly UInt32 SupplyVoltageAlarmLevelMin = 0x00000020;
        public static readonly UInt32 SupplyVoltageAlarmLevelMax = 0x00000040;
        public static readonly UInt32 RotationsAlarmLevelMax = 0x00000080;
    }
}
