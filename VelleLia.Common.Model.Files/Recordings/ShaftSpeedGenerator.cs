using System.Linq;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Model.Files.Parsing;
using VelleLia.Common.Model.Files.Recordings.Data;
using VelleLia.Common.Model.Helpers;

namespace VelleLia.Common.Model.Files.Recordings {
    public static class ShaftSpeedGenerator {
        /// <summary>
        /// Builds a ShaftSpeed parameter by converting each Frequency value with CalculateRPM and
        /// the display device's LineCount. Throws if the recording has no Frequency entry. The
        /// result is not added to the recording.
        /// </summary>
        public static ParameterData GenerateShaftSpeed(Recording recording) {
            var tempFrequency = recording.Parameters.Where(p => p.Key == Parameter.Frequency).First().Value;
            var tempShaftdata = new ParameterData(Parameter.ShaftSpeed);
            tempShaftdata.Max = CalculationHelper.CalculateRPM(tempFrequency.Max, ApplicationState.DisplayDevice.LineCount);
            tempShaftdata.Mean = CalculationHelper.CalculateRPM(tempFrequency.Mean, ApplicationState.DisplayDevice.LineCount);
            tempShaftdata.Min = CalculationHelper.CalculateRPM(tempFrequency.Min, ApplicationState.DisplayDevice.LineCount);
            foreach (var item in tempFrequency.Samples) {
                // Keys are copied from the Frequency samples, so shaft speed ends up with exactly
                // the same sample times.
                tempShaftdata.Samples.Add(item.Key,
                                          new Sample(CalculationHelper.CalculateRPM(item.Value.Max, ApplicationState.DisplayDevice.LineCount),
                                                     CalculationHelper.CalculateRPM(item.Value.Mean, ApplicationState.DisplayDevice.LineCount),
                                                     CalculationHelper.CalculateRPM(item.Value.Min, ApplicationState.DisplayDevice.LineCount)));
            }
            return tempShaftdata;
        }
    }
}
