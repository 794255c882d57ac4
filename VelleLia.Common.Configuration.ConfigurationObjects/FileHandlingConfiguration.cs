/*
 * Groups the signals for a file transfer (whether a file is available and a file request), plus
 * the inherited Execute signal; all start null.
 */
namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    public class FileHandlingConfiguration : ExecutableValueGroupConfiguration
    {
        SignalConfiguration fileAvailable;
        SignalConfiguration requestFile;

        public SignalConfiguration FileAvailable
        {
            get { return fileAvailable; }
            set { fileAvailable = value; }
        }

        public SignalConfiguration RequestFile
        {
            get { return requestFile; }
            set { requestFile = value; }
        }
    }
}
