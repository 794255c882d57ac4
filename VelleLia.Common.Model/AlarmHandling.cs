/*
 * Defines two enums with explicit numeric values: the acknowledgement state of a recording file
 * and the level of an alarm.
 */
namespace VelleLia.Common.Model
{
    using VelleLia.Common.Configuration.ConfigurationObjects;

    public enum RecordingFileState
    {
        Acknowledged = 0,
        NotAcknowledged = 1,
        NotReadyForAcknowledge = 2,
        NotAnalyzed = 3
    }

    public enum AlarmStatus
    {
        Critical = 0,
        Warning = 1, 
        Information = 2,
        Serious = 3
    }
}
