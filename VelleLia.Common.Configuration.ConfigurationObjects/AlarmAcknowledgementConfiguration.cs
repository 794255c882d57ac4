/*
 * Groups the signal configurations used to acknowledge an alarm (a time, a signature and a file
 * name), plus the Execute signal inherited from ExecutableValueGroupConfiguration.
 */
using System.Xml.Serialization;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    public class AlarmAcknowledgementConfiguration : ExecutableValueGroupConfiguration
    {
        /// <summary>
        /// No constructor creates these three, so each is null until set.
        /// </summary>
        SignalConfiguration time;
        SignalConfiguration signature;
        SignalConfiguration fileName;

        public SignalConfiguration Time
        {
            get { return time; }
            set { time = value; }
        }

        public SignalConfiguration Signature
        {
            get { return signature; }
            set { signature = value; }
        }

        public SignalConfiguration FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
    }
}
