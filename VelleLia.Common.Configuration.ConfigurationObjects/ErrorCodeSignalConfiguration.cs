/*
 * Groups two signals, one for an error code and one for a function. The function signal is exposed
 * as Function.
 */
namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    public class ErrorCodeSignalConfiguration
    {
        SignalConfiguration errorCode;
        SignalConfiguration functionSignal;

        public SignalConfiguration ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        public SignalConfiguration Function
        {
            get { return functionSignal; }
            set { functionSignal = value; }
        }
    }
}
