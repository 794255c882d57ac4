/*
 * Wraps the one signal configuration that gives access to an alarm's error code; it starts null.
 */
using System.Xml.Serialization;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    public class AlarmInformationConfiguration
    {
        SignalConfiguration errorCode;

        public SignalConfiguration ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }
    }
}
