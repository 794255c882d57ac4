using System.Linq;
using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.ConfigurationObjects;

namespace VelleLia.Common.Model.Helpers
{
    /// <summary>
    /// Stateless conversions between the raw frequency signal, Hz, RPM and rotation direction.
    /// </summary>
    public class CalculationHelper
    {
        /// <summary>
        /// Calculates shaft speed in RPM
        /// </summary>
        /// <param name="frequency">Frequency in Hz</param>
        /// <param name="lineCount">Line count of the encoder</param>
        /// <returns>Shaft speedin RPM</returns>
        public static double CalculateRPM(double frequency, uint lineCount)
        {
            // NaN is passed through rather than cast, because the uint cast below has no meaning
            // for NaN.
            if (double.IsNaN(frequency)) return double.NaN;
            // The cast drops any fraction and the mask clears the direction bit. For example, raw
            // 1000 with 1024 lines gives 1000 * 60 / 1024 = 58.59 RPM.
            uint freq = CalculateFrequency((uint)frequency);
            return lineCount == 0 ? double.NaN : (freq * 60.0) / lineCount;
        }

        /// <summary>
        /// Calculates frequency in Hz
        /// </summary>
        /// <param name="shaftSpeed">Shaft speed in RPM</param>
        /// <param name="lineCount">Line count of the encoder</param>
        /// <returns>Frequency in Hz</returns>
        public static double CalculateHz(double shaftSpeed, uint lineCount)
        {
            // Inverse of CalculateRPM, for example 58.59 RPM * 1024 lines / 60 = 1000 Hz. A line
            // count of 0 yields 0.
            return (shaftSpeed * lineCount) / 60.0;
        }

        /// <summary>
        /// Gets the rotation direction from the frequency.
        /// </summary>
        /// <param name="frequency">Frequency signal value.</param>
        /// <returns></returns>
        public static RotationDirection CalculateRotationDirection(uint frequency)
        {
            // A zero magnitude counts as no rotation even if the direction bit is set.
            if (CalculateFrequency(frequency) == 0) return RotationDirection.None;
            // The top bit of the raw signal encodes direction: clear means CW, set means CCW.
            return (frequency & 0x80000000) == 0 ? RotationDirection.CW : RotationDirection.CCW;
        }

        /// <summary>
        /// Calculates the frequency from the frequency signal
        /// </summary>
        /// <param name="frequency">Frequency signal</param>
        /// <returns>Frequency in Hz</returns>
        public static uint CalculateFrequency(uint frequency)
        {
            // Keeps the low 31 bits, for example 0x800003E8 becomes 1000.
            return frequency & 0x7FFFFFFF;
        }
    }
}
