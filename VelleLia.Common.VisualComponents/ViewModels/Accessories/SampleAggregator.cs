/*
 * Reduces time-keyed samples for charting. AggregateSamples walks the samples from startTime to
 * endTime and groups runs of consecutive samples into about length buckets. Each bucket entry
 * stores the max, min and average of each of the three source fields, with NaN entries placed
 * where samples are missing. AggregateOne appends each entry and drops an identical entry just
 * before it. CanonicalConverter produces the same entry shape without any grouping.
 * MinMaxAggregateSamples instead keeps only the turning points of the Min and Max values, found by
 * FilterSamples, and writes them as rows of a "Min" and a "Max" series into a DataTable.
 */
namespace VelleLia.Common.VisualComponents.ViewModels.Accessories
{
    using Model.Files.Parsing;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Aggregates a number of samples.
    /// </summary>
    internal class SampleAggregator
    {
        /// <summary>
        /// Selects which source field FilterSamples reads: MaxValue reads Max, and every other
        /// member, MeanValue included, reads Min.
        /// </summary>
        private enum MinMeanMaxEnum
        {
            MinValue,
            MeanValue,
            MaxValue
        }

        /// <summary>
        /// Trivially converts from one range to another.  
        /// </summary>
        /// <param name="samples"><para>Samples to aggregate.</para></param>
        /// <returns>The date is Repeated as "Aggregated" for each field.</returns>
        public static Dictionary<DateTime, AggregatedSample> CanonicalConverter(
            Dictionary<DateTime, Sample> samples)
        {
            // Each source sample becomes one entry under the same time. Each of its three
            // components repeats a single source value in all of its fields, so that component's
            // max, average and min are equal.
            return
                samples.ToDictionary(
                    (p) => p.Key,
                    (p) =>
                        new AggregatedSample(
                            new Sample(p.Value.Max, p.Value.Max, p.Value.Max),
                            new Sample(p.Value.Mean, p.Value.Mean, p.Value.Mean),
                            new Sample(p.Value.Min, p.Value.Min, p.Value.Min)));
        }

        /// <summary>
        /// Expects allSamples to enumerate in ascending time order, because the break past endTime
        /// and the gap checks compare each key only with the one before it. In each component of an
        /// entry, the Sample fields hold the max, the running sum (later the average) and the min
        /// of one source field across the bucket.
        /// </summary>
        public static Dictionary<DateTime, AggregatedSample> AggregateSamples(Dictionary<DateTime, Sample> allSamples,
            int length,
            DateTime startTime,
            DateTime endTime,
            TimeSpan expectedTimeSpan)
        {
            Dictionary<DateTime, AggregatedSample> result = new Dictionary<DateTime, AggregatedSample>();

            // Input without a sample from startTime on yields an empty result before First() is
            // reached.
            if (!allSamples.Keys.Any(t => t >= startTime))
                return result;


            // rawTick counts samples, not elapsed time. It starts at the first in-range sample's
            // time divided by expectedTimeSpan and then grows by one for each sample processed.
            long rawTick = 0;
            long currentBucket = 0;
            // Number of samples in the open bucket; the Mean sums are divided by it when the
            // bucket is flushed.
            long count = 0;

            Sample initialSample = allSamples.First(p => p.Key >= startTime).Value;

            // Seeded from the first in-range sample with zero sums. The loop processes that same
            // sample again: its min/max updates leave these values unchanged, and its fields are
            // added to the sums.
            AggregatedSample currentAggregatedSample = new AggregatedSample(
                new Sample(initialSample.Max, 0, initialSample.Max),
                new Sample(initialSample.Mean, 0, initialSample.Mean),
                new Sample(initialSample.Min, 0, initialSample.Min));

            // MinValue marks that no in-range sample has been seen yet, which keeps the gap check
            // off for the first one.
            DateTime timeOfPreviousSample = DateTime.MinValue;

            // Simple temporal aggregation.  I.e. we don't look at metadata when determining new samples.
            long expectedMaxLength = Math.Max(length, (endTime - startTime).Ticks / expectedTimeSpan.Ticks);

            // Never above 1, since expectedMaxLength is at least length. Example: length 100 over
            // a range of 1000 expected intervals gives ratio 0.1, so about ten consecutive samples
            // share a bucket. A range of only 50 intervals gives ratio 1, so each sample gets its
            // own bucket.
            double aggregationRatio = (double)length / (double)expectedMaxLength;

            // Equals 1.5 times the expected interval; any larger step between consecutive samples
            // counts as a gap.
            TimeSpan additionalTimeConstraintForNullAggregation = TimeSpan.FromTicks(expectedTimeSpan.Ticks * 3 / 2);

            rawTick = allSamples.First(p => p.Key >= startTime).Key.Ticks / expectedTimeSpan.Ticks;
            // Bucket index of the first sample in range; a new bucket starts whenever the scaled
            // tick index moves past this value.
            currentBucket = (long)(rawTick * aggregationRatio);

            // One shared marker entry, added for each gap.
            Sample nanSample = new Sample(double.NaN, double.NaN, double.NaN);
            AggregatedSample nanAggregatedSample =
                new AggregatedSample(nanSample, nanSample, nanSample);

            foreach (var sample in allSamples)
            {
                // Samples before startTime are skipped and do not advance rawTick, so bucket
                // numbering starts at the first sample in range.
                if (sample.Key >= startTime)
                {
                    if (sample.Key > endTime)
                    {
                        break;
                    }

                    // The ratio is at most 1 and rawTick grows by one per sample, so the bucket
                    // index moves by at most one per step. That is why incrementing currentBucket
                    // by one keeps it in step.
                    if (currentBucket != (long)(rawTick * aggregationRatio))
                    {
                        currentAggregatedSample.Min.Mean /= count;
                        currentAggregatedSample.Mean.Mean /= count;
                        currentAggregatedSample.Max.Mean /= count;

                        // The flushed entry is keyed by the last sample of the bucket, not by the
                        // sample that opened the new one.
                        AggregateOne(result, timeOfPreviousSample, currentAggregatedSample);
                        currentBucket += 1;

                        currentAggregatedSample = new AggregatedSample(
                            new Sample(sample.Value.Max, 0, sample.Value.Max),
                            new Sample(sample.Value.Mean, 0, sample.Value.Mean),
                            new Sample(sample.Value.Min, 0, sample.Value.Min));

                        count = 0;
                    }

                    // Example with a one-second interval: with the previous sample at 10 s and the
                    // next at 14 s, 14 s exceeds 11.5 s, so a NaN entry goes at 11 s. Since 11.5 s
                    // is also before 13 s, a second NaN entry goes at 13 s, bracketing the gap. A
                    // next sample at 12 s would get only the entry at 11 s.
                    if (timeOfPreviousSample != DateTime.MinValue &&
                        timeOfPreviousSample + additionalTimeConstraintForNullAggregation < sample.Key)
                    {
                        AggregateOne(result, timeOfPreviousSample + expectedTimeSpan, nanAggregatedSample);
                        if (timeOfPreviousSample + additionalTimeConstraintForNullAggregation <
                            sample.Key - expectedTimeSpan)
                            AggregateOne(result, sample.Key - expectedTimeSpan, nanAggregatedSample);
                    }

                    timeOfPreviousSample = sample.Key;

                    // The Max component tracks the extremes of the source Max field; the Mean and
                    // Min components below do the same for their fields.
                    currentAggregatedSample.Max.Max = Math.Max(currentAggregatedSample.Max.Max, sample.Value.Max);
                    currentAggregatedSample.Max.Min = Math.Min(currentAggregatedSample.Max.Min, sample.Value.Max);
                    currentAggregatedSample.Mean.Max = Math.Max(currentAggregatedSample.Mean.Max, sample.Value.Mean);
                    currentAggregatedSample.Mean.Min = Math.Min(currentAggregatedSample.Mean.Min, sample.Value.Mean);
                    currentAggregatedSample.Min.Max = Math.Max(currentAggregatedSample.Min.Max, sample.Value.Min);
                    currentAggregatedSample.Min.Min = Math.Min(currentAggregatedSample.Min.Min, sample.Value.Min);

                    // This to be divided by count before insertion.
                    currentAggregatedSample.Min.Mean += sample.Value.Min;
                    currentAggregatedSample.Mean.Mean += sample.Value.Mean;
                    currentAggregatedSample.Max.Mean += sample.Value.Max;

                    count += 1;
                    rawTick += 1;
                }
            }

            // Flushes the last, still open bucket. count is zero when no in-range sample came at
            // or before endTime, which leaves the result empty.
            if (0 < count)
            {
                currentAggregatedSample.Min.Mean /= count;
                currentAggregatedSample.Mean.Mean /= count;
                currentAggregatedSample.Max.Mean /= count;

                AggregateOne(result, timeOfPreviousSample, currentAggregatedSample);
                currentBucket += 1;
            }

            return result;
        }


        /// <summary>
        /// Relies on Last() returning the most recently added entry. Of two identical consecutive
        /// entries the earlier is removed, so a run of equal entries ends up under the latest time.
        /// Add throws ArgumentException if candidateTime is already a key.
        /// </summary>
        private static void AggregateOne(
            Dictionary<DateTime, AggregatedSample> samples,
            DateTime candidateTime,
            AggregatedSample candidate)
        {
            // Since we know that when rendering step-by-step if the same value appears twice in a row
            // we're free to just skip one of them.
            if (0 != samples.Count)
            {
                KeyValuePair<DateTime, AggregatedSample> lastItem = samples.Last();

                if (lastItem.Value.Equals(candidate))
                    samples.Remove(lastItem.Key);
            }

            samples.Add(
                candidateTime,
                candidate);
        }

        /// <summary>
        /// Writes the rows of the Min series and then those of the Max series into dt.
        /// </summary>
        public static void MinMaxAggregateSamples(DataTable dt,
            Dictionary<DateTime, Sample> allSamples,
            int length,
            DateTime startTime,
            DateTime endTime)
        {
            MinMaxAggregateSamples(dt, allSamples, length, startTime, endTime, MinMeanMaxEnum.MinValue);
            MinMaxAggregateSamples(dt, allSamples, length, startTime, endTime, MinMeanMaxEnum.MaxValue);
        }


        private static void MinMaxAggregateSamples(DataTable dt,
            Dictionary<DateTime, Sample> allSamples,
            int length,
            DateTime startTime,
            DateTime endTime,
            MinMeanMaxEnum type)
        {
            Dictionary<DateTime, double> aggregatedSamples = null;
            // Tries filter degree 0, then 1, stopping at the first result with fewer points than
            // length; if both reach length, the degree 1 result is used. The loop runs at least
            // once, so aggregatedSamples is set afterwards.
            for (int filterDegree = 0; 2 > filterDegree; filterDegree++)
            {
                aggregatedSamples = FilterSamples(allSamples, type, filterDegree);
                if (aggregatedSamples.Count < length)
                {
                    break;
                }
            }

            string seriesName = (MinMeanMaxEnum.MaxValue == type) ? "Max" : "Min";
            // Return values.
            foreach (var item in aggregatedSamples)
                ChartBuilder.AddRow(dt, item.Key, seriesName, item.Value);
        }

        /// <summary>
        /// Keeps the first and last samples plus each sample where the chosen field's slope changes
        /// sign or switches between flat and changing. Example with values 1, 3, 2: at 3 the slope
        /// leaves zero, recording 1; at 2 it turns negative, recording 3; the last value 2 is then
        /// appended. With filterDegree 1, a turning point directly after another is not recorded.
        /// An empty allSamples makes First() throw InvalidOperationException.
        /// </summary>
        private static Dictionary<DateTime, double> FilterSamples(Dictionary<DateTime, Sample> allSamples,
            MinMeanMaxEnum typeOfValue,
            int filterDegree)
        {
            Dictionary<DateTime, double> result = new Dictionary<DateTime, double>();
            KeyValuePair<DateTime, Sample> firstSample = allSamples.First();

            double lastValue = 0;
            if (MinMeanMaxEnum.MaxValue == typeOfValue)
                lastValue = firstSample.Value.Max;
            else
                lastValue = firstSample.Value.Min;
            bool lastWasTurningPoint = true;
            DateTime lastDateTime = firstSample.Key;
            result.Add(lastDateTime, lastValue);

            double lastDiff = 0.0;
            // The first sample is visited again here with diff 0 and lastDiff 0, which is not a
            // turning point.
            foreach (var it in allSamples)
            {
                double value = 0.0;
                if (MinMeanMaxEnum.MaxValue == typeOfValue)
                    value = it.Value.Max;
                else
                    value = it.Value.Min;

                double diff = value - lastValue;
                bool isTurningPoint = lastDiff < 0.0 && diff > 0.0 || lastDiff > 0.0 && diff < 0.0 ||
                                      0 == diff && 0 != lastDiff || 0 != diff && 0 == lastDiff;
                if (isTurningPoint && (!lastWasTurningPoint || 0 == filterDegree))
                {
                    // The point recorded is the previous sample, the vertex where the slope
                    // changed. The indexer overwrites, so recording the seeded first sample again
                    // does not throw.
                    result[lastDateTime] = lastValue;
                }

                lastWasTurningPoint = isTurningPoint;

                lastDiff = diff;
                lastValue = value;
                lastDateTime = it.Key;
            }

            // Appends the final sample unless a turning point already recorded it.
            if (!result.ContainsKey(lastDateTime))
                result.Add(lastDateTime, lastValue);

            return result;
        }
    }
}
