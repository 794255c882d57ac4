using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using VelleLia.Common.Model.SignalValues;
using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.ConfigurationObjects;
using VelleLia.Common.Configuration.Helpers;
using VelleLia.Common.Communication.Interfaces;

namespace VelleLia.Common.Model.Communication
{
    /// <summary>
    /// Contains all <see cref="ISignal"/> elements .
    /// The signals are accessible by name with the <see cref="Signals"/> dictionary.
    /// This class is a singleton.
    /// </summary>
    public class SignalProvider
    {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static SignalProvider _instance;

        /// <summary>
        /// Creates a new Signal provider object. The device configuration will be used to setup the contained objects.
        /// </summary>
        public SignalProvider()
        {
            // Builds every signal from the device configuration in Config.Instance, so that
            // configuration must be loaded before first use.
            List<SignalConfiguration> signalConfigurationList = new List<SignalConfiguration>();
            MibSignals = new Dictionary<string, ISignal>();
            Signals = new Dictionary<string, ISignal>();
            StaticSignals = new List<ISignal>();
            DynamicSignals = new List<ISignal>();

            // Fills signalConfigurationList with every signal configuration found in the device
            // configuration.
            PropertyHelper.GetSignalConfigurations(Config.Instance.DeviceConfiguration, signalConfigurationList);

            foreach (SignalConfiguration config in signalConfigurationList)
            {
                //Ignore signal if no signal name specified
                if (!String.IsNullOrEmpty(config.SignalName))
                {
                    var signal = CreateSignalFromDefinition(config);
                    // Dictionary.Add throws on a duplicate key, so MibName and SignalName must
                    // each be unique across the configuration. A duplicate aborts construction.
                    MibSignals.Add(config.MibName, signal);
                    Signals.Add(signal.SignalName, signal);

                    // Each signal goes into exactly one of the two lists: dynamic signals are read
                    // cyclically and static ones are not.
                    if (config.IsDynamic)
                        DynamicSignals.Add(signal);
                    else
                        StaticSignals.Add(signal);
                }
            }
        }

        /// <summary>
        /// Creates a signal element from the signal configuration in the configuration file.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        private static ISignal CreateSignalFromDefinition(SignalConfiguration config)
        {

            // Type names are matched case-insensitively and are checked before the numeric data
            // type, so these three win regardless of DataType.
            if (string.Compare(config.SignalType, typeof(IPAddress).Name, true) == 0)
                return new SignalValue<IPAddress>(config);
            if (string.Compare(config.SignalType, typeof(TimeSpan).Name, true) == 0)
                return new SignalValue<TimeSpan>(config);
            if (string.Compare(config.SignalType, typeof(DateTime).Name, true) == 0)
              return new SignalValue<DateTime>(config);
			
            // UInt32 is tested before Int32, so a data type compatible with both becomes unsigned.
            if (config.DataType.IsCompatible(typeof(UInt32)))
            {
                return new SignalValue<UInt32>(config);
            }

            else if (config.DataType.IsCompatible(typeof(Int32)))
            {
                return new SignalValue<int>(config);
            }
                        
            // Anything unmatched falls back to a string signal.
            return new SignalValue<string>(config);  


        }

        /// <summary>
        /// The <see cref="ISignal"/> objects accessible through their mib names.
        /// </summary>
        public Dictionary<string, ISignal> MibSignals { get; private set; }

        #region Singleton pattern
        /// <summary>
        /// Gets the <see cref="SignalProvider"/> singleton object.
        /// </summary>
        public static SignalProvider Instance
        {
            get
            {
                // Created lazily on first access with no locking, and it then holds that
                // configuration for the rest of the process.
                if (_instance == null)
                    _instance = new SignalProvider();

                return _instance;
            }
        }
        #endregion Singleton pattern
        /// <summary>
        /// The <see cref="ISignal"/> objects accessible through their name.
        /// </summary>
        public Dictionary<string, ISignal> Signals { get; private set; }

        /// <summary>
        /// Gets a list of signals which will not be read cyclic.
        /// </summary>
        public List<ISignal> StaticSignals { get; private set; }

        /// <summary>
        /// Gets a list of signals which will be read cyclic.
        /// </summary>
        public List<ISignal> DynamicSignals { get; private set; }
    }
}
