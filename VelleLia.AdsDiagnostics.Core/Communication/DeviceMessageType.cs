/*
 * Internal message kinds; Unknown is first, so it is the default zero value.
 */
namespace VelleLia.AdsDiagnostics.Core.Communication
{
    internal enum DeviceMessageType
    {
        Unknown,
        Error,
        FileAvailable,
        UpdateStatus,
    }
}
