/*
 * Extends the default value group with Max, Min and Mean signals of the same type T, each built
 * from its matching entry in the group configuration. Alarm enable signals and the four filters
 * pass unchanged to the base constructor, which runs before these three signals are created. The
 * type is marked Serializable for runtime serialization.
 */
namespace VelleLia.Common.Model.SignalValues.Groups
{
    using System;

    using VelleLia.Common.Configuration.ConfigurationObjects;

    [Serializable]
    public class ExtendedValueGroup<T> : DefaultValueGroup<T>
    {
        #region Constructors
        public ExtendedValueGroup(
            ExtendedValueGroupConfiguration config,
            SignalValue<uint> customerEnabledAlarms,
            SignalValue<uint> manufacturerEnabledAlarms,
            uint highFilterCust,
            uint lowFilterCust,
            uint highFilterMan,
            uint lowFilterMan)
            : base(config, customerEnabledAlarms, manufacturerEnabledAlarms, highFilterCust, lowFilterCust, highFilterMan, lowFilterMan)
        {
            this.Max = new SignalValue<T>(config.Max);
            this.Min = new SignalValue<T>(config.Min);
            this.Mean = new SignalValue<T>(config.Mean);
        }
        #endregion // Constructors

        #region Public getter/setter properties
        /// <summary>
        /// The setters are public, so assigning a new signal replaces the instance that was built
        /// from the configuration.
        /// </summary>
        public SignalValue<T> Max { get; set; }

        public SignalValue<T> Min { get; set; }
        
        public SignalValue<T> Mean { get; set; }
        #endregion // Public getter/setter properties
    }
}
