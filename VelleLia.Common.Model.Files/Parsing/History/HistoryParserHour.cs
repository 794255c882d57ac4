/*
 * Reads the hour layout. The header holds only the 16-bit sample count, and each record stores two
 * vibration and three supply voltage channels but a single value for temperature, frequency and
 * light unit current. Each single value goes into the middle channel, with NaN on both sides.
 */
using System;
using VelleLia.Common.Model.Files.Recordings.Data;
using System.IO;

namespace VelleLia.Common.Model.Files.Parsing.History {
    public class HistoryParserHour : HistoryParser {
        /// <summary>
        /// This layout has no hour-powered heading and no per-sample hour field, so both hooks read
        /// nothing and return 0.
        /// </summary>
        protected override uint ReadHourPoweredHeading(BinaryReader b) { return 0; }

        protected override uint ReadHourPoweredSample(BinaryReader b) { return 0; }

        protected override uint ReadNoOfSamples(BinaryReader b) {
            return b.ReadUInt16();
        }

        protected override void ReadTemperatureSample(ParameterData parameter, DateTime sampleTime, BinaryReader b) {
            double value = FormatTemperatureValue(b.ReadInt16());

            // A raw short.MaxValue marks a missing temperature.
            if(value == short.MaxValue) value = double.NaN;

            ParsingHelper.SetSample(parameter, sampleTime, double.NaN, value, double.NaN);
        }

        protected override void ReadVibrationSample(ParameterData parameter, DateTime sampleTime, BinaryReader b) {
            double vibrate_a = FormatVibrationValue(b.ReadInt16());
            double vibrate_b = FormatVibrationValue(b.ReadInt16());

            // Either vibration channel at -1 after conversion makes both NaN, and the second
            // channel is repeated as the third.
            if(vibrate_a == -1 || vibrate_b == -1) {
                vibrate_a = double.NaN;
                vibrate_b = double.NaN;
            }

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

        protected override void ReadFrequencySample(ParameterData parameter, DateTime sampleTime, BinaryReader b) {
            double value = FormatFrequencyValue(b.ReadUInt32());

            if(value == -1) value = double.NaN;

            ParsingHelper.SetSample(parameter, sampleTime, double.NaN, value, double.NaN);
        }

        protected override void ReadLUCSample(ParameterData parameter, DateTime sampleTime, BinaryReader b) {
            double value = FormatLightUnitCurrentValue(b.ReadUInt16());

            if(value == -1) value = double.NaN;

            ParsingHelper.SetSample(parameter, sampleTime, double.NaN, value, double.NaN);
        }

        /// <summary>
        /// Skips 3×2 + 3×2 + 4 + 2×2 = 20 bytes, matching a populated record: vibration 4,
        /// temperature 2, voltage 6, frequency 4, light unit current 2, plus the trailing 16-bit
        /// value.
        /// </summary>
        protected override void ReadEmptySample(BinaryReader b) {
            b.ReadInt16();
            b.ReadInt16();
            b.ReadInt16();
            b.ReadUInt16();
            b.ReadUInt16();
            b.ReadUInt16();
            b.ReadUInt32();
            b.ReadUInt16();
            b.ReadUInt16();
        }
    }
}
