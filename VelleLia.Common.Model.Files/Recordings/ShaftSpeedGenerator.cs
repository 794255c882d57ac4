/*
 * Derives a shaft-speed parameter from a recording's Frequency data. It converts the overall Max,
 * Mean and Min and every timestamped sample with CalculationHelper.CalculateRPM, using the line
 * count of ApplicationState's current display device. The result is returned and not added to the
 * recording.
 */
using System.Linq;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Model.Files.Parsing;
using VelleLia.Common.Model.Files.Recordings.Data;
using VelleLia.Common.Model.Helpers;

namespace VelleLia.Common.Model.Files.Recordings {
    public static class ShaftSpeedGenerator {
        public static ParameterData GenerateShaftSpeed(Recording recording) {
            // Throws InvalidOperationException if the recording has no Frequency entry.
            var frequency = recording.Parameters.Where(p => p.Key == Parameter.Frequency).First().Value;
            var shaftSpeed = new ParameterData(Parameter.ShaftSpeed);
            shaftSpeed.Max = CalculationHelper.CalculateRPM(frequency.Max, ApplicationState.DisplayDevice.LineCount);
            shaftSpeed.Mean = CalculationHelper.CalculateRPM(frequency.Mean, ApplicationState.DisplayDevice.LineCount);
            shaftSpeed.Min = CalculationHelper.CalculateRPM(frequency.Min, ApplicationState.DisplayDevice.LineCount);
            // Each converted sample keeps its frequency timestamp, so a lookup by any frequency
            // timestamp also finds a shaft-speed sample. Values are passed in the order Max, Mean,
            // Min.
            foreach (var item in frequency.Samples) {
                shaftSpeed.Samples.Add(item.Key,
                                       new Sample(CalculationHelper.CalculateRPM(item.Value.Max, ApplicationState.DisplayDevice.LineCount),
                                                  CalculationHelper.CalculateRPM(item.Value.Mean, ApplicationState.DisplayDevice.LineCount),
                                                  CalculationHelper.CalculateRPM(item.Value.Min, ApplicationState.DisplayDevice.LineCount)));
            }
            return shaftSpeed;
        }
    }
}
