// Stand-in for DevExpress.Xpf.Charts.AxisRange: stores the minimum and maximum set on an axis.
namespace DevExpress.Xpf.Charts
{
    /// <summary>
    /// Visible range of an axis; null values mean an automatic range.
    /// </summary>
    public class AxisRange
    {
        public object MinValue { get; private set; }

        public object MaxValue { get; private set; }

        /// <summary>
        /// The minimum in effect; the stand-in computes no automatic range, so it is MinValue.
        /// </summary>
        public object ActualMinValue
        {
            get { return MinValue; }
        }

        /// <summary>
        /// The maximum in effect; the stand-in computes no automatic range, so it is MaxValue.
        /// </summary>
        public object ActualMaxValue
        {
            get { return MaxValue; }
        }

        public bool SideMarginsEnabled { get; set; }

        public void SetMinMaxValues(object minValue, object maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        /// <summary>
        /// Returns the range to automatic.
        /// </summary>
        public void SetAuto()
        {
            MinValue = null;
            MaxValue = null;
        }
    }
}
