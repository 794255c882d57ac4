/*
 * Shared constant values: a default device port number and an error code.
 */
namespace VelleLia.Common.Communication
{
    public class CommunicationConstants
    {
        public const int DEFAULT_DEVICE_PORT = 161;
        
        public const int ERROR_CODE = 0x7FFF;
    }

}
