/*
 * Reads the day layout. After the 16-bit sample count comes a 32-bit hour-powered heading, and
 * each record holds two vibration channels and three channels each of temperature, supply voltage,
 * frequency and light unit current. When any channel of a field holds its missing-value marker,
 * all channels of that sample get NaN.
 */
using System;
using VelleLia.Common.Model.Files.Recordings.Data;
using System.IO;

namespace VelleLia.Common.Model.Files.Parsing.History {
    public class HistoryParserDay : HistoryParser {
        protected override uint ReadHourPoweredHeading(BinaryReader b) {
            return b.ReadUInt32();
        }

        /// <summary>
        /// Day records carry no per-sample hour field, so nothing is read.
        /// </summary>
        protected override uint ReadHourPoweredSample(BinaryReader b) { return 0; }

        protected override uint ReadNoOfSamples(BinaryReader b) {
            return b.ReadUInt16();
        }

        /// <summary>
        /// Missing temperature is marked by short.MaxValue; because the base formatting returns the
        /// raw value, a raw 32767 in any channel sets all three to NaN.
        /// </summary>
        protected override void ReadTemperatureSample(ParameterData parameter, DateTime sampleTime, BinaryReader b) {
            double temperature_a = FormatTemperatureValue(b.ReadInt16());
            double temperature_b = FormatTemperatureValue(b.ReadInt16());
            double temperature_c = FormatTemperatureValue(b.ReadInt16());

            if(temperature_a == short.MaxValue || temperature_b == short.MaxValue || temperature_c == short.MaxValue) {
                temperature_a = double.NaN;
                temperature_b = double.NaN;
                temperature_c = double.NaN;
            }

            ParsingHelper.SetSample(parameter, sampleTime, temperature_a, temperature_b, temperature_c);
        }

        protected override void ReadVibrationSample(ParameterData parameter, DateTime sampleTime, BinaryReader b) {
            double vibrate_a = FormatVibrationValue(b.ReadInt16());
            double vibrate_b = FormatVibrationValue(b.ReadInt16());

            // The -1 test runs on converted values, so it matches only a raw reading that
            // VibrationConverter turns into -1.
            if(vibrate_a == -1 || vibrate_b == -1) {
                vibrate_a = double.NaN;
                vibrate_b = double.NaN;
            }

            // Only two vibration channels exist, so the second is passed again as the third value.
            ParsingHelper.SetSample(parameter, sampleTime, vibrate_a, vibrate_b, vibrate_b);
        }

        protected override void ReadSupplyVoltageSample(ParameterData parameter, DateTime sampleTime, BinaryReader b) {
            double voltage_a = FormatSupplyVoltageValue(b.ReadUInt16());
            double voltage_b = FormatSupplyVoltageValue(b.ReadUInt16());
            double voltage_c = FormatSupplyVoltageValue(b.ReadUInt16());

            if(voltage_a == -1 || voltage_b == -1 || voltage_c == -1) {
                voltage_a = double.NaN;
                voltage_b = double.NaN;
                voltage_c = double.NaN;
            }

            ParsingHelper.SetSample(parameter, sampleTime, voltage_a, voltage_b, voltage_c);
        }

        /// <summary>
        /// Frequencies are 32 bits per channel, so they take 12 of the record's 36 bytes.
        /// </summary>
        protected override void ReadFrequencySample(ParameterData parameter, DateTime sampleTime, BinaryReader b) {
            double frequency_a = FormatFrequencyValue(b.ReadUInt32());
            double frequency_b = FormatFrequencyValue(b.ReadUInt32());
            double frequency_c = FormatFrequencyValue(b.ReadUInt32());

            if(frequency_a == -1 || frequency_b == -1 || frequency_c == -1) {
                frequency_a = double.NaN;
                frequency_b = double.NaN;
                frequency_c = double.NaN;
            }

            ParsingHelper.SetSample(parameter, sampleTime, frequency_a, frequency_b, frequency_c);
        }

        protected override void ReadLUCSample(ParameterData parameter, DateTime sampleTime, BinaryReader b) {
            double lightUnitCurrent_a = FormatLightUnitCurrentValue(b.ReadUInt16());
            double lightUnitCurrent_b = FormatLightUnitCurrentValue(b.ReadUInt16());
            double lightUnitCurrent_c = FormatLightUnitCurrentValue(b.ReadUInt16());

            if(lightUnitCurrent_a == -1 || lightUnitCurrent_b == -1 || lightUnitCurrent_c == -1) {
                lightUnitCurrent_a = double.NaN;
                lightUnitCurrent_b = double.NaN;
                lightUnitCurrent_c = double.NaN;
            }

            ParsingHelper.SetSample(parameter, sampleTime, lightUnitCurrent_a, lightUnitCurrent_b, lightUnitCurrent_c);
        }

        /// <summary>
        /// Skips 5×2 + 3×2 + 3×4 + 4×2 = 36 bytes, the same as a populated record: vibration 4,
        /// temperature 6, voltage 6, frequency 12, light unit current 6, plus the trailing 16-bit
        /// value that Parse skips.
        /// </summary>
        protected override void ReadEmptySample(BinaryReader b) {
            b.ReadInt16();
            b.ReadInt16();
            b.ReadInt16();
            b.ReadInt16();
            b.ReadInt16();
            b.ReadUInt16();
            b.ReadUInt16();
            b.ReadUInt16();
            b.ReadUInt32();
            b.ReadUInt32();
            b.ReadUInt32();
            b.ReadUInt16();
            b.ReadUInt16();
            b.ReadUInt16();
            b.ReadUInt16();
        }
    }
}
