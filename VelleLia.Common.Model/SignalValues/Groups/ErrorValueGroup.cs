using VelleLia.Common.Configuration.ConfigurationObjects;

namespace VelleLia.Common.Model.SignalValues.Groups
{
    /// <summary>
    /// A value group containing the error signal
    /// </summary>
    public class ErrorValueGroup : ValueGroupBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="ErrorValueGroup"/>
        /// </summary>
        /// <param name="config">Configuration of the value group.</param>
        public ErrorValueGroup(ErrorCodeSignalConfiguration config)
        {
            // The only signal in this group. Its value is a raw code and is not translated into a
            // description here.
            ErrorCode = new SignalValue<uint>(config.ErrorCode);
        }

        #region Properties
        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        public SignalValue<uint> ErrorCode { get; set; }
        #endregion
    }
}
