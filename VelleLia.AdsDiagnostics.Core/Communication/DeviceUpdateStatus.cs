/*
 * Internal update stages numbered from one, so the default zero matches no stage.
 */
namespace VelleLia.AdsDiagnostics.Core.Communication
{
    internal enum DeviceUpdateStatus
    {
        Downloading = 0x01,
        Verifying = 0x02,
    }
}
