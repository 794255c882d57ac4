/*
 * Holds five recording slot configurations, each with its own start, stop, interval, name and
 * active signals, plus the inherited Execute signal.
 */
using System.Xml.Serialization;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    public class RecordingConfiguration : ExecutableValueGroupConfiguration
    {
        /// <summary>
        /// The slots are separate fields rather than a list, so a reflection walk such as
        /// PropertyHelper.GetSignalConfigurations reaches them as five properties and skips any
        /// that are still null; adding a slot means adding both a field and a property.
        /// </summary>
        RecordingSlotConfiguration slot1;
        RecordingSlotConfiguration slot2;
        RecordingSlotConfiguration slot3;
        RecordingSlotConfiguration slot4;
        RecordingSlotConfiguration slot5;

        public RecordingSlotConfiguration Slot1
        {
            get { return slot1; }
            set { slot1 = value; }
        }

        public RecordingSlotConfiguration Slot2
        {
            get { return slot2; }
            set { slot2 = value; }
        }

        public RecordingSlotConfiguration Slot3
        {
            get { return slot3; }
            set { slot3 = value; }
        }

        public RecordingSlotConfiguration Slot4
        {
            get { return slot4; }
            set { slot4 = value; }
        }

        public RecordingSlotConfiguration Slot5
        {
            get { return slot5; }
            set { slot5 = value; }
        }
    }
}
