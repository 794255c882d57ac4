using System;

namespace VelleLia.Common.Configuration.Signals
{
    /// <summary>
    /// Data type of a configured signal, as the MIB defines it.
    /// </summary>
    public interface ISignalDataType
    {
        /// <summary>
        /// Tells whether a value of the given type can be held by this data type.
        /// </summary>
        bool IsCompatible(Type type);
    }
}
