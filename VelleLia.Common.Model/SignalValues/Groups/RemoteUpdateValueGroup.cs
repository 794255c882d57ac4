using VelleLia.Common.Configuration.ConfigurationObjects;
using VelleLia.Common.Model.Helpers;

namespace VelleLia.Common.Model.SignalValues.Groups
{
    /// <summary>
    /// A value group containing information about remote update
    /// </summary>
    public class RemoteUpdateValueGroup : ExecutableValueGroup
    {
        /// <summary>
        /// Initializes a new instance of <see cref="RemoteUpdateValueGroup"/>
        /// </summary>
        /// <param name="config">Configuration of the value group.</param>
        public RemoteUpdateValueGroup(RemoteUpdateConfiguration config)
            : base(config)
        {
            // The filename signal is added on top of what the base group builds from the same
            // configuration.
            Filename = new SignalValue<string>(config.Filename);
           
        }

        #region Properties
        /// <summary>
        /// The filename for update file
        /// </summary>
        public SignalValue<string> Filename
        {
            get;
            set;
        }
        #endregion
    }
}
