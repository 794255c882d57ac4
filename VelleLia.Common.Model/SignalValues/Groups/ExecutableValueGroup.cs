/*
 * A value group holding one integer Execute signal built from its configuration; derived groups
 * add further signals alongside it.
 */
using VelleLia.Common.Configuration.ConfigurationObjects;

namespace VelleLia.Common.Model.SignalValues.Groups
{
    public class ExecutableValueGroup : ValueGroupBase
    {
        public ExecutableValueGroup(ExecutableValueGroupConfiguration config)
        {
            Execute = new SignalValue<int>(config.Execute);
        }

        #region Properties

        public SignalValue<int> Execute { get; set; }

        #endregion
    }
}
