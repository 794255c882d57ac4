using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Configuration.ConfigurationObjects;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model.Communication;

namespace VelleLia.Common.Model.SignalValues.Groups
{
    /// <summary>
    /// A value group managing basic data such as status bits, timing signals, checksums ..
    /// </summary>

    /// <typeparam name="T">Datatyp of the values</typeparam>
    public class DefaultValueGroup<T> : BasicValueGroup<T, T>
    {
        /// <summary>
        /// Creates a new default value group.
        /// </summary>
        /// <param name="config">Configuration of the value group.</param>
        /// <param name="customerEnabledAlarms">Signal value of the customer enabled alarms</param>
        /// <param name="manufacturerEnabledAlarms">Signal value of the manufacturer enabled alarms</param>
        /// <param name="highFilterCustomer">High filter value for customer alarm levels</param>
        /// <param name="lowFilterCustomer">Low filter value for custoemr alarm lelvels</param>
        /// <param name="highFilterManufacturer">High filter value for manufacturer alarm lelvels</param>
        /// <param name="lowFilterManufacturer">Low filter value for manufacturer alarm lelvels</param>
        public DefaultValueGroup(BasicValueGroupConfiguration config, SignalValue<uint> customerEnabledAlarms, SignalValue<uint> manufacturerEnabledAlarms,
            uint highFilterCustomer, uint lowFilterCustomer, uint highFilterManufacturer, uint lowFilterManufacturer)
            : base(config, customerEnabledAlarms, manufacturerEnabledAlarms, highFilterCustomer, lowFilterCustomer, highFilterManufacturer, lowFilterManufacturer)
        { }
    }
}
