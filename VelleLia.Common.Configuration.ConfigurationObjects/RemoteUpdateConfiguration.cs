namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    /// <summary>
    /// Signal information about the Remote Update functionality
    /// on the device.
    /// </summary>
    public class RemoteUpdateConfiguration : ExecutableValueGroupConfiguration
    {
        SignalConfiguration filename;
        /// <summary>
        /// Reports how the update is going; failures are expected to use the ErrorCode values.
        /// </summary>
        SignalConfiguration status;

        /// <summary>
        /// Signal with the filename to update with.
        /// </summary>
        public SignalConfiguration Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        /// <summary>
        /// Signal with the status of the update.
        /// </summary>
        public SignalConfiguration Status
        {
            get { return status; }
            set { status = value; }
        }
    }
}
