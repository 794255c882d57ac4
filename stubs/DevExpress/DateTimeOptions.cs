// Stand-in for DevExpress.Xpf.Charts.DateTimeOptions and its enums: label format settings of a
// date-time axis.
namespace DevExpress.Xpf.Charts
{
    /// <summary>
    /// How date-time axis labels are formatted.
    /// </summary>
    public class DateTimeOptions
    {
        public DateTimeFormat Format { get; set; }

        /// <summary>
        /// .NET date-time format string used when Format is Custom.
        /// </summary>
        public string FormatString { get; set; }
    }

    public enum DateTimeFormat
    {
        Custom
    }

    public enum DateTimeMeasurementUnit
    {
        Millisecond,
        Second,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Quarter,
        Year
    }
}
