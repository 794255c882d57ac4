/*
 * Lets callers read and write each revolutions alarm level as one 64-bit value, while the base
 * group stores it as separate high and low 32-bit signals for the customer and for the
 * manufacturer.
 */
namespace VelleLia.Common.Model.SignalValues.Groups
{
    using VelleLia.Common.Configuration.ConfigurationObjects;

    public class RevolutionsValueGroup : BasicValueGroup<ulong, uint>
    {
        #region Constructors
        public RevolutionsValueGroup(
         BasicValueGroupConfiguration config,
         SignalValue<uint> customerEnabledAlarms,
         SignalValue<uint> manufacturerEnabledAlarms,
         uint highFilterCust,
         uint lowFilterCust,
         uint highFilterMan,
         uint lowFilterMan)
            : base(config, customerEnabledAlarms, manufacturerEnabledAlarms, highFilterCust, highFilterCust, highFilterMan, highFilterMan)
        {
            // do nothing
        }

        #endregion // Constructors

        #region Public getter/setter properties
        public ulong CustomerAlarmLevelValue
        {
            get
            {
                // The high word is shifted into the upper 32 bits and the low word is added. For
                // example, High 1 and Low 5 give 4294967296 + 5 = 4294967301.
                return ((ulong)(this.CustomerAlarmLevelHigh.Value) << 32) + this.CustomerAlarmLevelLow.Value;
            }

            set
            {
                // The value is split with two separate edits, high word first. For example,
                // 4294967301 >> 32 gives 1 and the low mask gives 5, so each half fits its uint
                // signal.
                this.CustomerAlarmLevelHigh.EditValue((uint)(value >> 32));
                this.CustomerAlarmLevelLow.EditValue((uint)(value & 0x00000000ffffffff));
            }
        }

        public ulong ManufacturerAlarmLevelValue
        {
            get
            {
                // The combined value is built the same way as the customer level, from the
                // manufacturer high and low signals.
                return ((ulong)(this.ManufacturerAlarmLevelHigh.Value) << 32) + this.ManufacturerAlarmLevelLow.Value;
            }

            set
            {
                this.ManufacturerAlarmLevelHigh.EditValue((uint)(value >> 32));
                this.ManufacturerAlarmLevelLow.EditValue((uint)(value & 0x00000000ffffffff));
            }
        }
        #endregion // Public getter/setter properties
    }
}
