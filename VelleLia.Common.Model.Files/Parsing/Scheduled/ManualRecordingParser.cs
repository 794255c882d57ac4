/*
 * Reads a manual recording binary file into a ScheduledRecording. The header holds the serial
 * number, the ID and two version bytes. Only version 0.1 goes on to the sample count, a 20-byte
 * name, the sample interval and fixed-size sample records: a timestamp, then vibration,
 * temperature, supply voltage and frequency blocks. After all samples are read, shaft speed is
 * derived from the recording and every parameter is finished through ParsingHelper. A version
 * mismatch returns null and reports the error once per device while connected. The Format methods
 * are virtual so subclasses can change unit conversion.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

using Quavono.General.FileHandling;

using VelleLia.AdsDiagnostics.States;

using VelleLia.Common.Communication;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model.Conversion;
using VelleLia.Common.Model.Files.Recordings;
using VelleLia.Common.Model.Files.Recordings.Data;
using VelleLia.Common.Model.SignalValues;

namespace VelleLia.Common.Model.Files.Parsing.Scheduled
{
    public class ManualRecordingParser : IParser
    {
        /************************************************************************/
        /* Public methods                                                       */
        /************************************************************************/
        #region Parse()
        /// <summary>
        /// Returns a ScheduledRecording containing the values of the file
        /// </summary>
        public Recording Parse(FileInfo file)
        {
            // The five parameters are created up front because the sample readers index the
            // dictionary directly. The ShaftSpeed entry is a placeholder that is replaced once all
            // samples are read.
            ScheduledRecording recording = new ScheduledRecording();
            recording.Parameters.Add(Parameter.Vibration, new ParameterData(Parameter.Vibration));
            recording.Parameters.Add(Parameter.ShaftSpeed, new ParameterData(Parameter.ShaftSpeed));
            recording.Parameters.Add(Parameter.Frequency, new ParameterData(Parameter.Frequency));
            recording.Parameters.Add(Parameter.Temperature, new ParameterData(Parameter.Temperature));
            recording.Parameters.Add(Parameter.SupplyVoltage, new ParameterData(Parameter.SupplyVoltage));

            uint RECORDING_FILE_VERSION_MAJOR = 0x00;
            uint RECORDING_FILE_VERSION_MINOR = 0x01;

            using (var b = FileProvider.OpenBinaryFileForReadingOrWait(file))
            {
                recording.DeviceSerialNumber = b.ReadUInt32();
                recording.IdentificationNumber = b.ReadUInt32();
                // The minor version byte comes before the major one in the file.
                uint recordingFileVersionMinor = b.ReadByte(); // FileVersionMinor
                uint recordingFileVersionMajor = b.ReadByte(); // FileVersionMajor

                if (recordingFileVersionMinor == RECORDING_FILE_VERSION_MINOR && recordingFileVersionMajor == RECORDING_FILE_VERSION_MAJOR)
                {
                    // The count includes empty slots, whose timestamp is zero.
                    recording.NoOfSamples = b.ReadUInt16();

                    // The name is a fixed 20-byte field. Only the bytes before the first zero are
                    // decoded, and all 20 are used if no zero is present.
                    byte[] name = new byte[20];
                    b.Read(name, 0, 20);
                    int nameLength = name.TakeWhile(a => a != 0).Count();
                    recording.RecordingName = Encoding.ASCII.GetString(name, 0, nameLength);

                    recording.SampleInterval = b.ReadUInt32();

                    uint previousDateTimeInSeconds = 0;
                    uint idx = 0;

                    uint dateTimeInSeconds;
                    for (uint i = 0; i < recording.NoOfSamples; ++i)
                    {
                        // A timestamp is seconds counted from START_DATE. An empty slot must still
                        // have its value bytes consumed, or every later record would be read out
                        // of alignment.
                        dateTimeInSeconds = b.ReadUInt32();
                        if (dateTimeInSeconds == 0) // A zero time means the measurement hasn't been made.
                        {
                            ReadEmptySample(b);
                            continue;
                        }

                        DateTime sampleTime = DefinedValues.START_DATE.AddSeconds(dateTimeInSeconds).ToLocalTime();

                        // Several samples can share one second. Each repeat is offset by idx *
                        // SampleInterval / 10 milliseconds so the dictionary keys stay unique,
                        // because Samples.Add throws on a duplicate key. With an interval of 100,
                        // three samples in the same second land at +0, +10 and +20 ms. Empty slots
                        // skip this step, so the comparison is always with the last non-empty
                        // timestamp.
                        if (dateTimeInSeconds == previousDateTimeInSeconds)
                        {
                            idx++;
                            sampleTime = sampleTime.AddMilliseconds((double)idx * recording.SampleInterval / 10);
                        }
                        else
                        {
                            idx = 0;
                        }

                        previousDateTimeInSeconds = dateTimeInSeconds;

                        // The call order must match the file layout. The four blocks take 4, 6, 6
                        // and 12 bytes, the same 28 bytes that ReadEmptySample skips.
                        ReadVibrationSample(recording.Parameters[Parameter.Vibration], sampleTime, b);
                        ReadTemperatureSample(recording.Parameters[Parameter.Temperature], sampleTime, b);
                        ReadSupplyVoltageSample(recording.Parameters[Parameter.SupplyVoltage], sampleTime, b);
                        ReadFrequencySample(recording.Parameters[Parameter.Frequency], sampleTime, b);
                    }

                    recording.FileName = file.Name;

                    // Shaft speed has no data in the file. It is generated from the recording
                    // after the other parameters are filled, and it replaces the empty
                    // placeholder.
                    ParameterData shaftSpeed = ShaftSpeedGenerator.GenerateShaftSpeed(recording);
                    recording.Parameters[Parameter.ShaftSpeed] = shaftSpeed;

                    foreach (ParameterData param in recording.Parameters.Values)
                    {
                        // Runs after the loop, so it sees every sample, including the generated
                        // shaft speed.
                        ParsingHelper.FinishedBuilding(param);
                    }

                    // The start and stop times come from the first and last vibration keys. If
                    // every slot was empty, both become default(DateTime).
                    recording.StartTime = recording.Parameters[Parameter.Vibration].Samples.Keys.FirstOrDefault();
                    recording.StopTime = recording.Parameters[Parameter.Vibration].Samples.Keys.LastOrDefault();

                }
                else
                {
                    // The "Recording" flag keeps the report to once per device. Nothing is
                    // reported if a firmwarePartNumber version error is already recorded or no
                    // device is connected.
                    if (!ApplicationState.Device.VersionErrors.Contains("Recording")
                        && !ApplicationState.Device.VersionErrors.Contains("firmwarePartNumber")
                        && ApplicationState.IsConnected)
                    {
                        ApplicationState.Device.VersionErrors.Add("Recording");

                        string errorMessage = "ManualRecordingParser.Recording.Parse() - " + file.Name;

                        ErrorHandler.HandleError(
                            errorMessage,
                            VelleLia.AdsDiagnostics.Language.Properties.Resources.RecordingVersionMismatch,
                            true,
                            true,
                            false);

                        ConnectionErrorState.ConnectionErrors.Add(
                            new ConnectionErrorDescription(ConnectionError.VersionMismatch)
                            );
                    }

                    // Callers must handle null for an unsupported file version.
                    return null;
                }
            }

            return recording;
        }

        /// <summary>
        /// Skips one empty record of 28 bytes, laid out field by field like the four Read*Sample
        /// methods.
        /// </summary>
        private static void ReadEmptySample(BinaryReader b)
        {
            b.ReadInt16(); // Vibration max
            b.ReadInt16(); // Vibration min
            b.ReadInt16(); // Temperature max
            b.ReadInt16(); // Temperature min
            b.ReadInt16(); // Temperature mean
            b.ReadUInt16(); // Supply voltage max
            b.ReadUInt16(); // Supply voltage min
            b.ReadUInt16(); // Supply voltage mean
            b.ReadUInt32(); // Frequency max
            b.ReadUInt32(); // Frequency min
            b.ReadUInt32(); // Frequency mean
        }

        protected void ReadTemperatureSample(ParameterData parameter, DateTime sampleTime, BinaryReader b)
        {
            // The file stores max, min, mean, and the Sample constructor below receives them as
            // max, mean, min.
            double max = FormatTemperatureValue(b.ReadInt16());
            double min = FormatTemperatureValue(b.ReadInt16());
            double mean = FormatTemperatureValue(b.ReadInt16());

            // If any one value equals ERROR_CODE, all three become NaN, so a partly invalid sample
            // is never kept.
            if (max == CommunicationConstants.ERROR_CODE || min == CommunicationConstants.ERROR_CODE || mean == CommunicationConstants.ERROR_CODE)
            {
                max = double.NaN;
                min = double.NaN;
                mean = double.NaN;
            }

            Sample sample = new Sample(max, mean, min);
            parameter.Samples.Add(sampleTime, sample);
        }

        protected void ReadVibrationSample(ParameterData parameter, DateTime sampleTime, BinaryReader b)
        {
            // The file holds only max and min for vibration, so min also fills the Mean slot of
            // the Sample.
            double max = FormatVibrationValue(b.ReadInt16());
            double min = FormatVibrationValue(b.ReadInt16());

            // -1 is checked after conversion, so it is the converted value that marks the sample
            // invalid.
            if (max == -1 || min == -1)
            {
                max = double.NaN;
                min = double.NaN;
            }

            Sample sample = new Sample(max, min, min);
            parameter.Samples.Add(sampleTime, sample);
        }

        protected void ReadSupplyVoltageSample(ParameterData parameter, DateTime sampleTime, BinaryReader b)
        {
            // Supply voltage values are unsigned 16-bit, read in max, min, mean order.
            double max = FormatSupplyVoltageValue(b.ReadUInt16());
            double min = FormatSupplyVoltageValue(b.ReadUInt16());
            double mean = FormatSupplyVoltageValue(b.ReadUInt16());

            if (max == -1 || min == -1 || mean == -1)
            {
                max = double.NaN;
                min = double.NaN;
                mean = double.NaN;
            }

            Sample sample = new Sample(max, mean, min);
            parameter.Samples.Add(sampleTime, sample);
        }

        protected void ReadFrequencySample(ParameterData parameter, DateTime sampleTime, BinaryReader b)
        {
            // Frequency values are unsigned 32-bit, each converted before the -1 check.
            double max = FormatFrequencyValue(b.ReadUInt32());
            double min = FormatFrequencyValue(b.ReadUInt32());
            double mean = FormatFrequencyValue(b.ReadUInt32());

            if (max == -1 || min == -1 || mean == -1)
            {
                max = double.NaN;
                min = double.NaN;
                mean = double.NaN;
            }

            Sample sample = new Sample(max, mean, min);
            parameter.Samples.Add(sampleTime, sample);
        }

        #endregion

        /************************************************************************/
        /* Protected methods                                                    */
        /************************************************************************/
        #region Format values

        protected virtual double FormatTemperatureValue(short value)
        {
            // Temperature passes through unchanged, so by default the ERROR_CODE check sees the
            // raw value.
            return value;
        }

        /// <summary>
        /// Subclasses may override these to change conversion, which also changes what the
        /// invalid-value checks compare against.
        /// </summary>
        protected virtual double FormatVibrationValue(short value)
        {
            return VibrationConverter.VibrationToMpS(value);
        }

        protected virtual double FormatSupplyVoltageValue(ushort value)
        {
            return VoltageConverter.FormatValue(value);
        }

        protected virtual double FormatFrequencyValue(uint value)
        {
            return FrequencyConverter.FormatFrequencyValue(value);
        }
        #endregion

    }
}
