// Stand-in for DevExpress.Xpf.Charts.Axis2D: holds the settings a view model writes to a chart
// axis. Nothing is rendered, so the range in effect is the range that was set.
namespace DevExpress.Xpf.Charts
{
    /// <summary>
    /// Date-time axis settings of a two-dimensional chart.
    /// </summary>
    public class Axis2D
    {
        public Axis2D()
        {
            Range = new AxisRange();
        }

        /// <summary>
        /// The range requested for the axis.
        /// </summary>
        public AxisRange Range { get; set; }

        /// <summary>
        /// The range the axis shows. Without rendering there is no automatic range, so this is
        /// the requested range (values null while it is automatic).
        /// </summary>
        public AxisRange ActualRange
        {
            get { return Range ?? new AxisRange(); }
        }

        /// <summary>
        /// Screen width of the axis in pixels, as given by the hosting view.
        /// </summary>
        public double ActualWidth { get; set; }

        public DateTimeOptions DateTimeOptions { get; set; }

        public DateTimeMeasurementUnit DateTimeGridAlignment { get; set; }

        public DateTimeMeasurementUnit DateTimeMeasureUnit { get; set; }

        /// <summary>
        /// Distance between grid lines, in DateTimeGridAlignment units.
        /// </summary>
        public double GridSpacing { get; set; }

        /// <summary>
        /// Number of minor tick marks between two grid lines.
        /// </summary>
        public int MinorCount { get; set; }
    }
}
