/*
 * Models recording settings as five fixed slots, each built from the slot configuration with the
 * same number. A slot bundles start and stop times, a sampling interval, a name and an integer
 * Active signal, all created from that slot's configuration. The slot count is set by the five
 * properties, so adding a slot needs a new property, a new constructor line and a matching
 * configuration member.
 */
using System;
using VelleLia.Common.Configuration.ConfigurationObjects;

namespace VelleLia.Common.Model.SignalValues.Groups
{
    public class RecordingValueGroup : ValueGroupBase
    {
        public RecordingValueGroup(RecordingConfiguration config)
        {
            Slot1 = new RecordingSlotValueGroup(config.Slot1);
            Slot2 = new RecordingSlotValueGroup(config.Slot2);
            Slot3 = new RecordingSlotValueGroup(config.Slot3);
            Slot4 = new RecordingSlotValueGroup(config.Slot4);
            Slot5 = new RecordingSlotValueGroup(config.Slot5);
        }

        #region Properties

        /// <summary>
        /// The slots are assigned only in the constructor, so each group keeps the same five slot
        /// instances for its whole lifetime.
        /// </summary>
        public RecordingSlotValueGroup Slot1 { get; private set; }
        public RecordingSlotValueGroup Slot2 { get; private set; }
        public RecordingSlotValueGroup Slot3 { get; private set; }
        public RecordingSlotValueGroup Slot4 { get; private set; }
        public RecordingSlotValueGroup Slot5 { get; private set; }

        #endregion
    }

    /// <summary>
    /// Unlike RecordingValueGroup, a slot does not derive from ValueGroupBase; it simply holds its
    /// five signals.
    /// </summary>
    public class RecordingSlotValueGroup
    {
        public RecordingSlotValueGroup(RecordingSlotConfiguration config)
        {
            StartTime = new SignalValue<DateTime>(config.StartTime);
            StopTime = new SignalValue<DateTime>(config.StopTime);
            SamplingInterval = new SignalValue<uint>(config.SamplingInterval);
            Name = new SignalValue<string>(config.Name);
            Active = new SignalValue<int>(config.Active);
        }

        #region Properties

        public SignalValue<DateTime> StartTime { get; set; }
        public SignalValue<DateTime> StopTime { get; set; }
        public SignalValue<uint> SamplingInterval { get; set; }
        public SignalValue<string> Name { get; set; }
        public SignalValue<int> Active { get; set; }

        #endregion
    }
}
