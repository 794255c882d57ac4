namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    /// <summary>
    /// Function codes for the device.
    /// </summary>
    public enum FunctionCode
    {
        // Reserve 0 as a 'none code' so that the enum can still be used.
        None,

        RemoteUpdate,
        FileRequest,
        CustomerRecording,
        AlarmAcknowledgement
    }
}
