/*
 * Describes one recording slot as five signal configurations: start time, stop time, sampling
 * interval, name and active flag.
 */
using System.Xml.Serialization;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    /// <summary>
    /// No constructor creates the signals, so each property is null until set;
    /// PropertyHelper.GetSignalConfigurations skips null properties, so an unset signal is simply
    /// left out of its result.
    /// </summary>
    public class RecordingSlotConfiguration
    {
        SignalConfiguration startTime;
        SignalConfiguration stopTime;
        SignalConfiguration samplingInterval;
        SignalConfiguration name;
        SignalConfiguration active;

        public SignalConfiguration StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public SignalConfiguration StopTime
        {
            get { return stopTime; }
            set { stopTime = value; }
        }

        public SignalConfiguration SamplingInterval
        {
            get { return samplingInterval; }
            set { samplingInterval = value; }
        }

        public SignalConfiguration Name
        {
            get { return name; }
            set { name = value; }
        }

        public SignalConfiguration Active
        {
            get { return active; }
            set { active = value; }
        }
    }
}
