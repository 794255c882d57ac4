/*
 * Groups three signals for file requests, built from the file handling configuration:
 * FileAvailable and RequestFile hold strings, and Execute holds an integer. The Device constructor
 * creates one from Config.Instance.DeviceConfiguration.FileHandling and exposes it as
 * FileHandling. The signals are created once in the constructor, but their public setters let
 * callers replace them.
 */
namespace VelleLia.Common.Model.SignalValues.Groups
{
    using VelleLia.Common.Configuration.ConfigurationObjects;
    
    #region Definition of the value group classes
    public class FileRequestValueGroup : ValueGroupBase
    {
        #region Constructors
        public FileRequestValueGroup(FileHandlingConfiguration config)
        {
            this.FileAvailable = new SignalValue<string>(config.FileAvailable);
            this.RequestFile = new SignalValue<string>(config.RequestFile);
            this.Execute = new SignalValue<int>(config.Execute);
        }
        #endregion // Constructors

        #region Signals
        public SignalValue<string> FileAvailable { get; set; }

        public SignalValue<string> RequestFile { get; set; }

        public SignalValue<int> Execute { get; set; }
        #endregion // Signals
    }
    #endregion // Definition of the value group classes
}
