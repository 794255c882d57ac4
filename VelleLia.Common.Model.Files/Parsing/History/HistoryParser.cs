/*
 * Parses a binary history file into a HistoryRecording with six parameter series, or returns null
 * when the file's format version is not 1.0. Parse owns the header, the per-sample timestamp, the
 * order in which fields are read and all post-processing. Subclasses supply the layout-dependent
 * reads through the abstract hooks, and each hook must consume exactly the bytes its field
 * occupies so the stream stays aligned. After reading, shaft speed is derived, old samples are
 * trimmed by file type, and each series is finalised before start and stop times are taken.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Quavono.General.FileHandling;
using VelleLia.AdsDiagnostics.Language.Properties;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Configuration;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model.Conversion;
using VelleLia.Common.Model.Files.Recordings;
using VelleLia.Common.Model.Files.Recordings.Data;
using VelleLia.Common.Model.Helpers;
using VelleLia.Common.Model.SignalValues;
using System.IO;

namespace VelleLia.Common.Model.Files.Parsing.History {
    public abstract class HistoryParser : IParser {
        /// <summary>
        /// Returns the filled recording, or null on a version mismatch; an EndOfStreamException in
        /// the sample loop does not fail the parse.
        /// </summary>
        public Recording Parse(FileInfo file) {
            DateTime start = DateTime.Now;
            Debug.WriteLine("[" + DateTime.Now + "] Parsing " + file.Name);

            // Only version 1.0 is accepted; the file stores the minor byte before the major byte,
            // so the reads below follow that order.
            uint device_version_minor = 0;
            uint device_version_major = 1;

            HistoryRecording recording = new HistoryRecording();
            FileType fileType = DeviceFileParser.GetFileType(file.Name);

            // All six series exist before reading so the loop can index them by Parameter; shaft
            // speed stays empty here and is replaced after the loop.
            recording.Parameters.Add(Parameter.Vibration, new ParameterData(Parameter.Vibration));
            recording.Parameters.Add(Parameter.ShaftSpeed, new ParameterData(Parameter.ShaftSpeed));
            recording.Parameters.Add(Parameter.Frequency, new ParameterData(Parameter.Frequency));
            recording.Parameters.Add(Parameter.Temperature, new ParameterData(Parameter.Temperature));
            recording.Parameters.Add(Parameter.LightUnitCurrent, new ParameterData(Parameter.LightUnitCurrent));
            recording.Parameters.Add(Parameter.SupplyVoltage, new ParameterData(Parameter.SupplyVoltage));

            using (BinaryReader binaryReader = FileProvider.OpenBinaryFileForReadingOrWait(file)) {
                recording.DeviceSerialNumber = binaryReader.ReadUInt32();
                recording.IdentificationNumber = binaryReader.ReadUInt32();

                uint device_version_minor_file = binaryReader.ReadByte();
                uint device_version_major_file = binaryReader.ReadByte();

                if (device_version_minor_file == device_version_minor && device_version_major_file == device_version_major) {
                    // The count must be read before the hour-powered heading because that is their
                    // order in the file; a subclass may read nothing for the heading.
                    recording.NoOfSamples = this.ReadNoOfSamples(binaryReader);
                    recording.HourPowered = this.ReadHourPoweredHeading(binaryReader);
                    try {
                        for (int i = 0; i < recording.NoOfSamples; i++) {
                            uint sampleTimeStamp = binaryReader.ReadUInt32();
                            // A zero timestamp marks an unused slot, but its body is still skipped
                            // through ReadEmptySample so the next timestamp is read at the right
                            // offset.
                            if (sampleTimeStamp == 0) {
                                this.ReadEmptySample(binaryReader);
                                continue;
                            }

                            // The timestamp counts seconds from DefinedValues.START_DATE, so 86400
                            // gives START_DATE plus one day, which is then converted to local
                            // time.
                            DateTime sampleTime = DefinedValues.START_DATE.AddSeconds(sampleTimeStamp).ToLocalTime();

                            // This field order is the record layout and must match what each
                            // subclass's ReadEmptySample skips; the per-sample hour value only
                            // advances the stream and is discarded, as is the trailing 16-bit
                            // field below.
                            this.ReadHourPoweredSample(binaryReader);
                            this.ReadVibrationSample(recording.Parameters[Parameter.Vibration], sampleTime, binaryReader);
                            this.ReadTemperatureSample(recording.Parameters[Parameter.Temperature], sampleTime, binaryReader);
                            this.ReadSupplyVoltageSample(recording.Parameters[Parameter.SupplyVoltage], sampleTime, binaryReader);
                            this.ReadFrequencySample(recording.Parameters[Parameter.Frequency], sampleTime, binaryReader);
                            this.ReadLUCSample(recording.Parameters[Parameter.LightUnitCurrent], sampleTime, binaryReader);
                            binaryReader.ReadUInt16();
                        }
                    }
                    catch (EndOfStreamException e) {
                        // Reached when the file ends early: the samples read so far are kept and
                        // processing goes on. This is also how a year file with fewer than 10000
                        // records ends.
                        ErrorHandler.HandleError(e, "DeviceFileParser.ParseRecording", "Incomplete file " + DeviceFileParser.GetFileType(file.Name).ToString() + " " + file.Name + ", read " + recording.Parameters.Count + " samples");
                    }

                    // Built by ShaftSpeedGenerator from the filled recording and stored in place
                    // of the empty placeholder.
                    ParameterData shaftSpeed = ShaftSpeedGenerator.GenerateShaftSpeed(recording);
                    recording.Parameters[Parameter.ShaftSpeed] = shaftSpeed;

                    // The 24-hour trim needs both the configuration switch and the file type; its
                    // cutoff is measured from each series' newest sample, not from the current
                    // time.
                    if (Config.Instance.DiscardOldSamplesIn24hours) {
                        if (fileType == FileType.HistoryLast24Hours) {
                            foreach (var item in recording.Parameters.Values) {
                                // Empty series are skipped because Max throws on an empty
                                // sequence.
                                if (!item.Samples.Any()) continue;
                                var lastTimeStamp = item.Samples.Max(x => x.Key);
                                // Keeps only samples strictly after the cutoff: if the newest
                                // sample is at 12:00 on day 2, one at exactly 12:00 on day 1 is
                                // dropped.
                                item.Samples =
                                    item.Samples.Where(x => x.Key > (lastTimeStamp - TimeSpan.FromHours(24)))
                                        .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                            }
                        }
                    }

                    // Month files are always trimmed, whatever the configuration, to 744 hours (31
                    // days) before each series' newest sample.
                    if (fileType == FileType.HistoryLastMonth) {
                        foreach (var item in recording.Parameters.Values) {
                            if (!item.Samples.Any()) continue;
                            var lastTimeStamp = item.Samples.Max(x => x.Key);
                            item.Samples =
                                    item.Samples.Where(x => x.Key > (lastTimeStamp - TimeSpan.FromHours(744)))
                                        .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                        }
                    }


                    // FinishedBuilding runs after all trimming, so it only sees the samples that
                    // are kept.
                    recording.Parameters.Values
                        .ToList()
                        .ForEach(item => ParsingHelper.FinishedBuilding(item));

                    // Start and stop are the first and last vibration keys in enumeration order;
                    // with no vibration samples, both get the default value.
                    recording.StartTime = recording.Parameters[Parameter.Vibration].Samples.Keys.FirstOrDefault();
                    recording.StopTime = recording.Parameters[Parameter.Vibration].Samples.Keys.LastOrDefault();
                    recording.FileName = file.Name;

                    Debug.WriteLine("[" + DateTime.Now + "] Done parsing " + file.Name + " in " + (DateTime.Now - start).ToString());

                    return recording;
                }
                else {
                    // The mismatch is reported once per connected device, because the "history"
                    // marker suppresses repeats. Nothing is reported when a firmware part number
                    // error is already recorded or no device is connected.
                    if (!ApplicationState.Device.VersionErrors.Contains("history") && !ApplicationState.Device.VersionErrors.Contains("firmwarePartNumber") && ApplicationState.IsConnected) {
                        ApplicationState.Device.VersionErrors.Add("history");
                        VelleLia.Common.ErrorHandling.ErrorHandler.HandleError("HistoryParser.Recording.Parse() - " + file.Name, Resources.HistoryVersionMismatch, true, true, false);
                        ConnectionErrorState.ConnectionErrors.Add(new VelleLia.AdsDiagnostics.States.ConnectionErrorDescription(VelleLia.AdsDiagnostics.States.ConnectionError.VersionMismatch));
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Called once, right after the sample count; its result becomes HourPowered.
        /// </summary>
        protected abstract uint ReadHourPoweredHeading(System.IO.BinaryReader b);

        protected abstract uint ReadHourPoweredSample(System.IO.BinaryReader b);

        protected abstract uint ReadNoOfSamples(System.IO.BinaryReader b);

        /// <summary>
        /// Must skip exactly one populated record without its timestamp, including the trailing
        /// 16-bit field, or every later sample is misread.
        /// </summary>
        protected abstract void ReadEmptySample(System.IO.BinaryReader b);

        protected abstract void ReadTemperatureSample(ParameterData parameter, DateTime sampleTime, System.IO.BinaryReader b);

        protected abstract void ReadVibrationSample(ParameterData parameter, DateTime sampleTime, System.IO.BinaryReader b);

        protected abstract void ReadSupplyVoltageSample(ParameterData parameter, DateTime sampleTime, System.IO.BinaryReader b);

        protected virtual double FormatTemperatureValue(short value) {
            return value;
        }

        /// <summary>
        /// Subclasses compare these converted results with -1 as their missing-value marker.
        /// </summary>
        protected virtual double FormatVibrationValue(short value) {
            return VibrationConverter.VibrationToMpS(value);
        }

        protected virtual double FormatSupplyVoltageValue(ushort value) {
            return VoltageConverter.FormatValue(value);
        }

        protected abstract void ReadFrequencySample(ParameterData parameter, DateTime sampleTime, System.IO.BinaryReader b);

        protected virtual double FormatFrequencyValue(uint value) {
            return FrequencyConverter.FormatFrequencyValue(value);
        }

        protected abstract void ReadLUCSample(ParameterData parameter, DateTime sampleTime, System.IO.BinaryReader b);

        protected virtual double FormatLightUnitCurrentValue(ushort value) {
            return LightUnitCurrentConverter.FormatValue(value);
        }
    }
}
