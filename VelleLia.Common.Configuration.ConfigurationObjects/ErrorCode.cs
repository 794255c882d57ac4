namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    /// <summary>
    /// Error codes for the device.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// The values are compared with numbers read from the device, so existing numbers must not
        /// change.
        /// </summary>
        None = 0,
        Timeout = 1,
        FileMissing = 2,
        UnknownError = 3,
        WrongChecksum = 4,
        DecompressionFault = 5,
    }
}
