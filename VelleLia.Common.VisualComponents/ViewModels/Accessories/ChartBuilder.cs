/*
 * Converts a parameter's timestamped samples into a long-format DataTable of Time/Series/Value
 * rows that a DevExpress chart draws as stacked columns, one column per aggregated time bucket.
 * BuildChartData takes the visible window from the chart axis and reuses the previously built
 * table when it still covers that window. Otherwise it aggregates the samples with
 * SampleAggregator and, for each bucket, writes segment rows for the parts below and above zero.
 * The current* fields carry that cached state between calls, so one instance should serve one
 * chart; AddRow writes every row and gridAlignmentSize turns the axis grid unit into a time
 * margin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using System.Data;

using DevExpress.Xpf.Charts;

using VelleLia.Common.Model.Files;
using VelleLia.Common.Model.Files.Recordings.Data;
using VelleLia.Common.Model.Files.Parsing;


namespace VelleLia.Common.VisualComponents.ViewModels.Accessories
{
	class ChartBuilder
	{
        /// <summary>
        /// Threshold: if more than half this many samples lie in the visible window, the samples
        /// are aggregated into this many buckets and the result is marked filtered; otherwise every
        /// sample interval gets its own bucket.
        /// </summary>
        public int maxNumberOfPoints = 800;                     // max nuber of Times for the graphics client.

        /// <summary>
        /// Time range covered by currentDataTable. The inverted initial values, together with a
        /// null currentDataParameter, make the first call rebuild.
        /// </summary>
        public DateTime currentDataEndTime = DateTime.MinValue;
        public DateTime currentDataStartTime = DateTime.MaxValue;
        public DataTable currentDataTable = null;
        public ParameterData currentDataParameter = null;
        public TimeSpan currentDataPeriod = TimeSpan.Zero;
        /// <summary>
        /// A filtered table has been thinned for one particular window, so while this is true every
        /// call rebuilds instead of reusing it.
        /// </summary>
        private bool currentDataIsFiltered = false;


        /// <summary>
        /// Sign of each of the four stacked levels of a column; Undefined when the column's lowest
        /// level is NaN.
        /// </summary>
        private enum Sign { Negative, NonNegative, Undefined }

        public DataTable BuildChartData(RecordingFile selectedRecordingFile, ParameterData parameter, Axis2D chartAxis)
        {
            // No data: clear the cache so a later call cannot reuse a table from another
            // parameter, and let the axis size itself.
            if (null == parameter || 0 == parameter.Samples.Count)
            {
                this.currentDataIsFiltered = false;
                this.currentDataEndTime = DateTime.MinValue;
                this.currentDataStartTime = DateTime.MaxValue;
                this.currentDataPeriod = TimeSpan.Zero;
                this.currentDataParameter = null;
                this.currentDataTable = null;
                if (null != chartAxis)
                    chartAxis.Range.SetAuto();
                return null;
            }
            else
            {
                DateTime before = DateTime.Now;

                Debug.WriteLine("[" + DateTime.Now + "] BuildChartData for " + selectedRecordingFile.FriendlyName + " " + parameter.FriendlyName);

                var start = parameter.StartTime;
                var stop = parameter.StopTime;
                if (null != chartAxis)
                {
                    // Use the axis's visible range where it has one, then widen it by one grid
                    // unit on each side; with an unknown grid unit the margin is zero.
                    if (null != chartAxis.ActualRange.MinValue)
                        start = (DateTime)chartAxis.ActualRange.ActualMinValue;
                    if (null != chartAxis.ActualRange.MaxValue)
                        stop = (DateTime)chartAxis.ActualRange.ActualMaxValue;
                    // move out one grid alignment in each direction, to ensure some extra margin for stack rendering
                    start -= TimeSpan.FromTicks(gridAlignmentSize(chartAxis).Ticks);
                    stop += TimeSpan.FromTicks(gridAlignmentSize(chartAxis).Ticks);
                }
                // Sample period by file type. For other types it is the gap between the first two
                // keys, e.g. keys 10:00:00 and 10:00:05 give 5 s, and 1 s when there is only one
                // sample.
                switch (selectedRecordingFile.FileType)
                {
                    case FileType.RecordingDay:
                        currentDataPeriod = TimeSpan.FromDays(1);
                        break;
                    case FileType.MinMax:
                    case FileType.RecordingHour:
                        currentDataPeriod = TimeSpan.FromHours(1);
                        break;
                    case FileType.Recording:
                        currentDataPeriod = TimeSpan.FromSeconds(1);
                        break;
                    default:
                        currentDataPeriod = TimeSpan.FromSeconds(1);
                        if (2 <= parameter.Samples.Count)
                            currentDataPeriod = parameter.Samples.Keys.ElementAt(1) - parameter.Samples.Keys.ElementAt(0);
                        break;
                }

                // extend selection one sample period in each direction (capped to epoch limits) to avoid problems with small number of samples being aggregated to stack columns
                var extendedStart = start - currentDataPeriod;
                if (extendedStart < parameter.StartTime)
                    extendedStart = parameter.StartTime;
                var extendedStop = stop + currentDataPeriod;
                if (extendedStop > parameter.StopTime)
                    extendedStop = parameter.StopTime;
                // Cache hit: the widened window lies inside the cached range, or the cached range
                // already reaches the parameter's own boundary on that side. The parameter must
                // also be the same instance and the cached table unfiltered.
                if ((extendedStart >= this.currentDataStartTime || this.currentDataStartTime == parameter.StartTime) && (extendedStop <= this.currentDataEndTime || this.currentDataEndTime == parameter.StopTime) && object.ReferenceEquals(this.currentDataParameter, parameter) && !this.currentDataIsFiltered)
                {
                    Debug.WriteLine("[" + DateTime.Now + "] BuildChartData had enough data. Done in " + (DateTime.Now - before));
                    return currentDataTable;
                }
                else
                {
                    this.currentDataParameter = parameter;
                    this.currentDataStartTime = parameter.StartTime;
                    this.currentDataEndTime = parameter.StopTime;
                    // find (approximation of) start and end dates for selection 
                    int subSamplesCount = 0;
                    // Sets the start to the last key before the window and the end to the first
                    // key after it, and counts the keys inside. The early break relies on keys
                    // being enumerated in ascending time order.
                    foreach (KeyValuePair<DateTime, Sample> subSample in parameter.Samples)
                    {
                        if (subSample.Key < start)
                            currentDataStartTime = subSample.Key;
                        else if (subSample.Key > stop)
                        {
                            currentDataEndTime = subSample.Key;
                            break;
                        }
                        else
                            subSamplesCount++;
                    }
                    // The cache points at the new table before it is filled, so a later cache hit
                    // returns the completed rows.
                    DataTable data = new DataTable();
                    this.currentDataTable = data;
                    data.Columns.Add("Time", typeof(DateTime));
                    data.Columns.Add("Series", typeof(String));
                    data.Columns.Add("Value", typeof(Double));

                    // Index k of the four levels maps to negSeries[k] and posSeries[k]; the
                    // segment between zero and the nearest level goes to the Spacing series.
                    // posSeries[4] is used only for Vibration.
                    string[] posSeries = new string[] { "SpacingP", "FilledMinP", "SemiTransparentP", "FilledMaxP", "Space" };
                    string[] negSeries = new string[] { "FilledMinN", "SemiTransparentN", "FilledMaxN", "SpacingN" };

                    // add first row with NaN and a negative time to get type inference right 
                    foreach (String serie in posSeries)
                        if (parameter.Name == "Vibration" && serie == "SemiTransparentP")
                            AddRow(data, new DateTime(currentDataStartTime.Year - 1, 1, 1), posSeries[4], double.NaN);
                        else
                            AddRow(data, new DateTime(currentDataStartTime.Year - 1, 1, 1), serie, double.NaN);
                    // These placeholder rows sit a year before the data, so they fall outside the
                    // visible window.
                    var dict = (Dictionary<DateTime, AggregatedSample>)null;
                    // Example: 401 visible samples give 802 > 800, so the data is filtered into
                    // 800 buckets; 400 samples are not filtered.
                    this.currentDataIsFiltered = 2 * subSamplesCount > this.maxNumberOfPoints;
                    if (!this.currentDataIsFiltered)
                    {
                        // number of samples we need to get realistic columns on both sides of the start-end interval
                        int padSamples = subSamplesCount * 2;
                        // Pads each side by half the visible sample count in periods, e.g. 100
                        // samples at 1 s add 50 s before and after, clamped to the parameter's
                        // range.
                        var timeExpansion = TimeSpan.FromTicks(this.currentDataPeriod.Ticks * ((padSamples - subSamplesCount) / 2));
                        this.currentDataEndTime += timeExpansion;
                        this.currentDataStartTime -= timeExpansion;
                        if (this.currentDataEndTime > parameter.StopTime)
                            this.currentDataEndTime = parameter.StopTime;
                        if (this.currentDataStartTime < parameter.StartTime)
                            this.currentDataStartTime = parameter.StartTime;
                        // Smallest gap between consecutive keys, never larger than the period; the
                        // first key is skipped because it equals lastTime.
                        var span = this.currentDataPeriod;
                        var lastTime = parameter.Samples.Keys.FirstOrDefault();
                        foreach (var time in parameter.Samples.Keys)
                        {
                            if (time == lastTime)
                                continue;
                            if (time - lastTime < span)
                                span = time - lastTime;
                            lastTime = time;
                        }

                        // One bucket per smallest gap across the padded range, e.g. 200 s with a 1
                        // s gap gives 201 buckets.
                        var numberOfPointsToBatch = (int)(-(this.currentDataStartTime - this.currentDataEndTime).Ticks / span.Ticks) + 1;
                        dict = SampleAggregator.AggregateSamples(parameter.Samples, numberOfPointsToBatch, this.currentDataStartTime, this.currentDataEndTime, this.currentDataPeriod);
                    }
                    else
                    {
                        dict = SampleAggregator.AggregateSamples(parameter.Samples, maxNumberOfPoints, this.currentDataStartTime, this.currentDataEndTime, this.currentDataPeriod);
                    }

                    double gridSize = 0;
                    double max = double.MinValue;
                    double min = double.MaxValue;
                    // Math.Max and Math.Min return NaN when either input is NaN, so a NaN result
                    // keeps the previous extreme.
                    foreach (var aSample in dict)
                    {
                        var tmpMax = Math.Max(max, aSample.Value.Max.Max);
                        var tmpMin = Math.Min(min, aSample.Value.Min.Min);
                        max = double.IsNaN(tmpMax) ? max : tmpMax;
                        min = double.IsNaN(tmpMin) ? min : tmpMin;
                    }
                    // Height of the cap drawn for an empty negative segment: at most 0.001, or
                    // 1/200 of the value range, e.g. values 0..0.1 give 0.0005.
                    gridSize = Math.Min(1e-3, (max - min) / 200.0);

                    var minStep = TimeSpan.FromMilliseconds(1);

                    // Each column is drawn as a step from just after the previous column's time to
                    // its own key. The first column therefore starts one period before the first
                    // sample.
                    DateTime lastColumnTime = parameter.Samples.First().Key - currentDataPeriod;
                    // Pulls the start back by one period less 1 ms so the first bucket of the
                    // window is rendered.
                    currentDataStartTime = currentDataStartTime - currentDataPeriod + minStep;
                    Sign[] renderedSign = new Sign[] { Sign.Undefined, Sign.Undefined, Sign.Undefined, Sign.Undefined };

                    foreach (var aSample in dict)
                    {
                        if (aSample.Key < currentDataStartTime)
                            continue;
                        if (aSample.Key > currentDataEndTime)
                            break;
                        var value = aSample.Value;

                        // An empty bucket is drawn at its mean: both min levels take Mean.Min and
                        // both max levels take Mean.Max.
                        if (double.IsNaN(value.Min.Min) && double.IsNaN(value.Max.Max))
                        {
                            // no data was found in this interval, so fill in the mean in the two middle slots
                            value.Min.Min = value.Min.Max = value.Mean.Min;
                            value.Max.Min = value.Max.Max = value.Mean.Max;
                        }
                        // Keeps the four levels non-decreasing (Min.Min, Min.Max, Max.Min,
                        // Max.Max), as the stacking below assumes.
                        value.Min.Max = Math.Min(value.Min.Max, value.Max.Min);

                        var renderValue = new double[] {value.Min.Min, value.Min.Max, value.Max.Min,
							value.Max.Max};
                        var sign = new Sign[renderValue.Length];

                        // NaN compares false with 0, so a NaN upper level counts as NonNegative
                        // unless the lowest level is NaN.
                        for (int k = 0; k < renderValue.Length; ++k)
                        {
                            sign[k] = renderValue[k] < 0 ? Sign.Negative : Sign.NonNegative;
                            if (double.IsNaN(renderValue[0]))
                                sign[k] = Sign.Undefined;
                        }

                        // Stacking starts at zero, or at NaN for an empty column so every segment
                        // becomes NaN.
                        double prev = double.IsNaN(renderValue[0]) ? double.NaN : 0;
                        double prevTmp = prev;

                        double stepValue;
                        double anchor;
                        // The negative stack is built downward from zero, from the highest level
                        // to the lowest.
                        for (int k = renderValue.Length - 1; k >= 0; k--)
                        {
                            // A level that turns negative after being non-negative in the previous
                            // column gets a zero row first, so the step starts from zero.
                            if ((Sign.Negative == sign[k]) && (Sign.NonNegative == renderedSign[k]))
                            {
                                AddRow(data, lastColumnTime + minStep, negSeries[k], 0);
                            }
                            else if ((Sign.Negative == sign[k]) && (Sign.NonNegative == sign[3]))
                            {
                                // something happened in time interval "Space"
                                AddRow(data, lastColumnTime + minStep, negSeries[1], double.NaN);	// only in "SemiTransparent_n"
                            }

                            // Each segment is the part of a level below the running bottom, e.g.
                            // levels -4,-3,-2,-1 give -1 each, summing to -4. An equal level gets
                            // a small cap of -gridSize instead of nothing.
                            var delta = renderValue[k] - prevTmp;
                            if (0 == delta)
                            {
                                // No difference, just draw a small cap on the top
                                delta = -gridSize;
                            }
                            delta = Math.Min(0, delta);
                            prevTmp = Math.Min(renderValue[k], prevTmp + delta);

                            // Only negative levels get a height. A level just leaving the negative
                            // side gets a 0 step and a NaN anchor to close its segment; others get
                            // NaN, which is not drawn.
                            if (Sign.Negative == sign[k])
                            {
                                stepValue = delta;
                                anchor = delta;
                            }
                            else if (
                                (Sign.Negative == renderedSign[k]) && (Sign.NonNegative == sign[k]))
                            {
                                stepValue = 0;
                                anchor = double.NaN;
                            }
                            else
                            {
                                stepValue = double.NaN;
                                anchor = double.NaN;
                            }
                            // Two rows per segment: the step value 2 ms after the previous column,
                            // and the anchor at this bucket's key.
                            AddRow(data, lastColumnTime + minStep + minStep, negSeries[k], stepValue);
                            AddRow(data, aSample.Key, negSeries[k], anchor);
                        }


                        // The positive stack restarts from the same base as the negative one.
                        prevTmp = prev;

                        for (int k = 0; k < renderValue.Length; ++k)
                        {
                            if ((Sign.NonNegative == sign[k]) && (Sign.Negative == renderedSign[k]))
                            {
                                AddRow(data, lastColumnTime + minStep, posSeries[k], 0);
                            }
                            else if ((Sign.NonNegative == sign[k]) && ((Sign.Negative == sign[0])) ||
                                ((Sign.NonNegative == sign[k]) && (Sign.Negative == renderedSign[0])))
                            {
                                // something happened in time interval "Space"
                                AddRow(data, lastColumnTime + minStep, posSeries[2], double.NaN);	// only in "SemiTransparent_p"
                            }


                            // Only the part above the running top is stacked, e.g. levels
                            // -2,-1,1,3 give 0,0,1,2, topping out at 3.
                            var delta = renderValue[k] - prevTmp;
                            delta = Math.Max(0, delta);
                            prevTmp = Math.Max(renderValue[k], prevTmp);

                            if (Sign.NonNegative == sign[k])
                            {
                                stepValue = delta;
                                anchor = delta;
                            }
                            else if ((Sign.NonNegative == renderedSign[k]) && (Sign.Negative == sign[k]))
                            {
                                stepValue = 0;
                                anchor = double.NaN;
                            }
                            else
                            {
                                stepValue = double.NaN;
                                anchor = double.NaN;
                            }

                            //hardcoded for trend case, as this is the only case where parameter.Name is Vibration..
                            if (parameter.Name == "Vibration" && k == 2)
                            {
                                // For Vibration the third level goes to the Space series instead
                                // of SemiTransparentP.
                                AddRow(data, lastColumnTime + minStep + minStep, posSeries[4], stepValue);
                                AddRow(data, aSample.Key, posSeries[4], anchor);
                            }
                            else
                            {
                                AddRow(data, lastColumnTime + minStep + minStep, posSeries[k], stepValue);
                                AddRow(data, aSample.Key, posSeries[k], anchor);
                            }
                        }
                        // Kept so the next column can detect levels that changed sign and emit the
                        // zero and NaN transition rows.
                        renderedSign = sign;

                        lastColumnTime = aSample.Key;
                    }
                    Debug.WriteLine("[" + DateTime.Now + "] ChartBuilder built " + data.Rows.Count + " rows in " + (DateTime.Now - before));
                    return data;
                }
            }
        }

		/// <summary>
		/// Appends one long-format row; the table must already have the Time, Series and Value
		/// columns created in BuildChartData.
		/// </summary>
		public static void AddRow(DataTable table, DateTime time, string series, double value)
		{
			DataRow row = table.NewRow();
			row.SetField<DateTime>("Time", time);
			row.SetField<string>("Series", series);
			row.SetField<double>("Value", value);
			table.Rows.Add(row);
		}
		
		/// <summary>
		/// Maps the axis grid unit to a fixed time span used as a widening margin. Month, quarter
		/// and year use 31, 93 and 372 days so the margin covers any month, quarter or year; an
		/// unknown unit gives zero.
		/// </summary>
		TimeSpan gridAlignmentSize(Axis2D chartAxis)
		{
			switch (chartAxis.DateTimeGridAlignment)
			{
				case DateTimeMeasurementUnit.Millisecond:
					return TimeSpan.FromMilliseconds(1);
				case DateTimeMeasurementUnit.Second:
					return TimeSpan.FromSeconds(1);
				case DateTimeMeasurementUnit.Minute:
					return TimeSpan.FromMinutes(1);
				case DateTimeMeasurementUnit.Hour:
					return TimeSpan.FromHours(1);
				case DateTimeMeasurementUnit.Day:
					return TimeSpan.FromDays(1);
				case DateTimeMeasurementUnit.Week:
					return TimeSpan.FromDays(7);
				case DateTimeMeasurementUnit.Month:
					return TimeSpan.FromDays(31);
				case DateTimeMeasurementUnit.Quarter:
					return TimeSpan.FromDays(93);
				case DateTimeMeasurementUnit.Year:
					return TimeSpan.FromDays(372);
				default:
					return TimeSpan.Zero;
			}
		}
		
    }

}
