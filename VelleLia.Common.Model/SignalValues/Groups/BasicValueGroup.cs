/*
 * Bundles the signals for one measured quantity: an initial value and a historic actual value of
 * type T, plus high and low alarm levels of type TAlarmLevel for both customer and manufacturer.
 * Because it derives from ValueGroupBase, SignalHelper's reflection walks descend into its signal
 * properties.
 */
using System;
using VelleLia.Common.Configuration.ConfigurationObjects;
using VelleLia.Common.Model.SignalValues;
using VelleLia.Common.Model.Communication;

namespace VelleLia.Common.Model.SignalValues.Groups
{
    [Serializable]
    public class BasicValueGroup<T, TAlarmLevel> : ValueGroupBase {
        private SignalValue<T> initial;
        private HistoricSignalValue<T> actual;
        private AlarmLevelSignalValue<TAlarmLevel> customerAlarmLevelHigh;
        private AlarmLevelSignalValue<TAlarmLevel> customerAlarmLevelLow;
        private AlarmLevelSignalValue<TAlarmLevel> manufacturerAlarmLevelHigh;
        private AlarmLevelSignalValue<TAlarmLevel> manufacturerAlarmLevelLow;

        /// <summary>
        /// Builds all six signals from config, which must not be null. Both customer levels share
        /// customerEnabledAlarms and both manufacturer levels share manufacturerEnabledAlarms,
        /// while each level gets its own filter value. The Initial signal throws
        /// InvalidCastException if its configured data type is incompatible with T.
        /// </summary>
        public BasicValueGroup(BasicValueGroupConfiguration config, SignalValue<uint> customerEnabledAlarms, SignalValue<uint> manufacturerEnabledAlarms,
            uint highFilterCust, uint lowFilterCust, uint highFilterMan, uint lowFilterMan) {

            Initial = new SignalValue<T>(config.Initial);
            Actual = new HistoricSignalValue<T>(config.Actual);
            // The Max configuration entries feed the High signals and the Min entries feed the Low
            // signals, each paired with the matching filter argument.
            CustomerAlarmLevelHigh = new AlarmLevelSignalValue<TAlarmLevel>(config.CustomerAlarmLevelMax, customerEnabledAlarms, highFilterCust);
            CustomerAlarmLevelLow = new AlarmLevelSignalValue<TAlarmLevel>(config.CustomerAlarmLevelMin, customerEnabledAlarms, lowFilterCust);
            ManufacturerAlarmLevelHigh = new AlarmLevelSignalValue<TAlarmLevel>(config.ManufacturerAlarmLevelMax, manufacturerEnabledAlarms, highFilterMan);
            ManufacturerAlarmLevelLow = new AlarmLevelSignalValue<TAlarmLevel>(config.ManufacturerAlarmLevelMin, manufacturerEnabledAlarms, lowFilterMan);
        }

        /// <summary>
        /// A setter replaces the signal instance, and reflection walks and GetProperty see
        /// whichever instance is current. Handlers subscribed to the events of a replaced signal
        /// stay attached to the old object.
        /// </summary>
        public SignalValue<T> Initial {
            get { return initial; }
            set { initial = value; }
        }

        public HistoricSignalValue<T> Actual {
            get { return actual; }
            set { actual = value; }
        }

        public AlarmLevelSignalValue<TAlarmLevel> CustomerAlarmLevelHigh {
            get { return customerAlarmLevelHigh; }
            set { customerAlarmLevelHigh = value; }
        }

        public AlarmLevelSignalValue<TAlarmLevel> CustomerAlarmLevelLow {
            get { return customerAlarmLevelLow; }
            set { customerAlarmLevelLow = value; }
        }

        public AlarmLevelSignalValue<TAlarmLevel> ManufacturerAlarmLevelHigh {
            get { return manufacturerAlarmLevelHigh; }
            set { manufacturerAlarmLevelHigh = value; }
        }

        public AlarmLevelSignalValue<TAlarmLevel> ManufacturerAlarmLevelLow {
            get { return manufacturerAlarmLevelLow; }
            set { manufacturerAlarmLevelLow = value; }
        }
    }
}
