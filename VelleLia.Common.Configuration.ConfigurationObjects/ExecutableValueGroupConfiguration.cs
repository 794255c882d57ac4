/*
 * Base class that gives derived value groups an Execute signal, which starts null.
 */
namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    public class ExecutableValueGroupConfiguration
    {
        SignalConfiguration execute;

        public SignalConfiguration Execute
        {
            get { return execute; }
            set { execute = value; }
        }
    }
}
