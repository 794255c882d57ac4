/*
 * Decodes a fixed-layout binary system-error record into alarm data. Parse checks the two version
 * bytes in the header. On a match it fills a template Alarm field by field, clones it into a
 * system-error alarm when the error word is non-zero, and returns an ErrorRecording. On a mismatch
 * it records a version error once in the shared ApplicationState and ConnectionErrorState lists
 * and returns null. ReadSystemErrorsFromFile walks the same byte layout without the check and
 * returns only the alarm list, so any layout change has to be made in both methods.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using VelleLia.Common.Configuration.ConfigurationObjects;
using VelleLia.Common.Model.Files.Recordings;
using VelleLia.Common.Model.Files.Recordings.Data;
using Quavono.General.FileHandling;
using VelleLia.Common.Model.Helpers;
using VelleLia.Common.Model.SignalValues;
using VelleLia.Common.Communication.ValueConversion;
using VelleLia.AdsDiagnostics.States;
using VelleLia.AdsDiagnostics.Language.Properties;
using VelleLia.Common.ErrorHandling;
using System.IO;

namespace VelleLia.Common.Model.Files.Parsing.Alarms {
    /// <summary>
    /// Reads a system-error file, accepting only format major 0, minor 4.
    /// </summary>
    public class SystemErrorParser : IParser {
        /// <summary>
        /// The reader is disposed by the using block on every path, including the null return on a
        /// version mismatch.
        /// </summary>
        public VelleLia.Common.Model.Files.Recordings.Recording Parse(System.IO.FileInfo file) {
            uint device_version_minor = 4, device_version_major = 0;

            DateTime start = DateTime.Now;


            Debug.WriteLine("[" + DateTime.Now + "] Parsing " + file.Name);

            ErrorRecording recording = new ErrorRecording();
            // This alarm is only a template that gathers the header fields. Returned alarms are
            // clones of it, so it is never added to a list itself.
            Alarm alarm = new Alarm();

            // These six series are added empty, and this method adds no samples to them, so the
            // recording it returns has parameter keys but no sample data.
            recording.Parameters.Add(Parameter.Vibration, new ParameterData(Parameter.Vibration));
            recording.Parameters.Add(Parameter.ShaftSpeed, new ParameterData(Parameter.ShaftSpeed));
            recording.Parameters.Add(Parameter.Frequency, new ParameterData(Parameter.Frequency));
            recording.Parameters.Add(Parameter.Temperature, new ParameterData(Parameter.Temperature));
            recording.Parameters.Add(Parameter.LightUnitCurrent, new ParameterData(Parameter.LightUnitCurrent));
            recording.Parameters.Add(Parameter.SupplyVoltage, new ParameterData(Parameter.SupplyVoltage));

            using (BinaryReader binaryReader = FileProvider.OpenBinaryFileForReadingOrWait(file)) {
                // The serial number is held in a local until the recording is filled near the end,
                // since the alarm has no field for it.
                uint serialNumber = binaryReader.ReadUInt32();

                alarm.IdentificationNumberFile = binaryReader.ReadUInt32();

                // The header is 4 + 4 + 1 + 1 bytes, so the field after the version bytes starts
                // at offset 10.
                uint device_version_minor_file = binaryReader.ReadByte();
                uint device_version_major_file = binaryReader.ReadByte();

                if (device_version_minor_file == device_version_minor && device_version_major_file == device_version_major) {
                    // This UInt16 sits where history files store the sample count, and it is
                    // skipped here.
                    binaryReader.ReadUInt16();

                    // The file state sits at offset 12. It is read before the acknowledge branch
                    // below, which depends on it.
                    alarm.RecordingFileState = ParsingHelper.UintToFileStatus(binaryReader.ReadUInt16());
                    // The padding skips keep the fields that follow aligned with the file layout.
                    binaryReader.ReadBytes(2);
                    // The encoder status is the single byte at offset 16, and the three skipped
                    // bytes bring the next UInt32 to offset 20.
                    alarm.EncoderStatus = binaryReader.ReadByte();
                    binaryReader.ReadBytes(3);
                    alarm.RingBufferSampleInterval = binaryReader.ReadUInt32();
                    // Seconds after START_DATE, at offset 24. For example, 86400 gives START_DATE
                    // plus one day, then converted to local time. The uint is compared with 32767
                    // as a number.
                    uint sampleTime = binaryReader.ReadUInt32();

                    // Int16.MaxValue in a timestamp field means no time is set, and
                    // DateTime.MinValue is stored instead.
                    if (sampleTime == Int16.MaxValue) {
                        alarm.Time = DateTime.MinValue;
                    }
                    else {
                        alarm.Time = DefinedValues.START_DATE.AddSeconds(sampleTime).ToLocalTime();
                    }

                    // Both error words must be read to reach Frequency at offset 36. Only
                    // systemError decides below whether an alarm is produced.
                    uint systemError = binaryReader.ReadUInt32();
                    uint processError = binaryReader.ReadUInt32();

                    alarm.Frequency = binaryReader.ReadUInt32();

                    // Rotation direction is derived from the raw frequency word, so it must be
                    // computed after Frequency is read.
                    alarm.RotationDirection = CalculationHelper.CalculateRotationDirection(alarm.Frequency);

                    // These two words at offsets 40 to 43 are skipped, which puts temperature at
                    // offset 44.
                    binaryReader.ReadUInt16();
                    binaryReader.ReadUInt16();

                    // Temperature and vibration are signed 16-bit values, while current and
                    // voltage are unsigned, so negative raw readings survive only for the first
                    // two.
                    alarm.OperatingTemperature = binaryReader.ReadInt16();
                    alarm.VibrationAmplitude = binaryReader.ReadInt16();
                    alarm.LightUnitCurrent = binaryReader.ReadUInt16();
                    alarm.SupplyVoltage = binaryReader.ReadUInt16();
                    // The revolution count is eight bytes at offset 52. The two time spans follow
                    // at 60 and 64, which ends the fixed part at offset 68.
                    alarm.NumberOfRevolutions = binaryReader.ReadUInt64();
                    alarm.TimeInMotion = (ValueConverter.UIntToTimeSpan(binaryReader.ReadUInt32()));
                    alarm.TimePowered = (ValueConverter.UIntToTimeSpan(binaryReader.ReadUInt32()));

                    // The acknowledge timestamp and the 20-byte signature are present only for
                    // acknowledged files, so this branch decides how much of the file is
                    // consumed.
                    if (alarm.RecordingFileState == RecordingFileState.Acknowledged) {
                        // For acknowledged files the extra block is 4 + 20 bytes, from offset 68
                        // to 91.
                        uint ackSampleTime = binaryReader.ReadUInt32();

                        if (ackSampleTime == Int16.MaxValue) {
                            alarm.AcknowledgeTime = DateTime.MinValue;
                        }
                        else {
                            // Unlike the alarm time, the acknowledge time is not converted to
                            // local time.
                            alarm.AcknowledgeTime = DefinedValues.START_DATE.AddSeconds(ackSampleTime);
                        }

                        byte[] signature = new byte[20];
                        // If the stream ends early, Read returns fewer bytes and the rest of the
                        // array stays zero. Those trailing NULs are then removed by the trim
                        // below.
                        binaryReader.Read(signature, 0, 20);
                        // The signature is read as ASCII, and surrounding spaces and NUL padding
                        // are trimmed.
                        alarm.AcknowledgeSignature = (Encoding.ASCII.GetString(signature)).Trim(new char[] { ' ', '\0' });
                    }

                    // The list holds zero or one alarm, because only the system error word can add
                    // an entry.
                    List<Alarm> alarms = new List<Alarm>();

                    // A zero system error code yields no alarm.
                    if (systemError != 0) {
                        // Cloning keeps every field read above on the new alarm, while the code
                        // and description set next belong to the clone alone.
                        Alarm systemErrorAlarm = alarm.Clone() as Alarm;
                        systemErrorAlarm.SystemErrorCode = systemError;
                        systemErrorAlarm.Description = CopyDescription(systemErrorAlarm.SystemErrorDescription);
                        systemErrorAlarm.Description.Short = "System error";
                        alarms.Add(systemErrorAlarm);
                    }

                    // The recording is returned even when the list is empty, so a zero error code
                    // still yields a non-null result with header data.
                    recording.Alarm = alarms;
                    recording.DeviceSerialNumber = serialNumber;
                    recording.IdentificationNumber = alarm.IdentificationNumberFile;
                    recording.FileName = file.Name;
                    recording.FileStatus = alarm.RecordingFileState;
                    return recording;
                }
                else {
                    // Each kind of version error is reported at most once per device. No report is
                    // made when a firmware part number error is already listed, or when no device
                    // is connected.
                    if (!ApplicationState.Device.VersionErrors.Contains("system error") && !ApplicationState.Device.VersionErrors.Contains("firmwarePartNumber") && ApplicationState.IsConnected) {
                        ApplicationState.Device.VersionErrors.Add("system error");
                        VelleLia.Common.ErrorHandling.ErrorHandler.HandleError("SystemErrorParser.Recording.Parse() - " + file.Name, Resources.SystemErrorVersionMismatch, true, true, false);
                        // A VersionMismatch entry is added alongside the error report, so that the
                        // shared connection error state reflects the failed parse.
                        ConnectionErrorState.ConnectionErrors.Add(new VelleLia.AdsDiagnostics.States.ConnectionErrorDescription(VelleLia.AdsDiagnostics.States.ConnectionError.VersionMismatch));
                    }
                    // Callers must handle null, which here means only a version mismatch. Read
                    // errors propagate as exceptions.
                    return null;
                }
            }
        }

        /// <summary>
        /// Reads the same record layout without a version check. The two header bytes that Parse
        /// compares are skipped here as a single UInt16. Returns an empty list when the system
        /// error code is zero.
        /// </summary>
        public static List<Alarm> ReadSystemErrorsFromFile(System.IO.FileInfo file) {
            // Fields are filled in the same order and at the same offsets as in Parse, because
            // nothing here checks that the layout matches.
            Alarm alarm = new Alarm();

            using (BinaryReader binaryReader = FileProvider.OpenBinaryFileForReadingOrWait(file)) {
                // The serial number is read only to advance past the first four header bytes.
                uint serialNumber = binaryReader.ReadUInt32();
                alarm.IdentificationNumberFile = binaryReader.ReadUInt32();
                binaryReader.ReadUInt16();
                // This second word is the slot that Parse also skips. After it the file state is
                // at offset 12, as in Parse.
                binaryReader.ReadUInt16();

                alarm.RecordingFileState = ParsingHelper.UintToFileStatus(binaryReader.ReadUInt16());
                binaryReader.ReadBytes(2);
                alarm.EncoderStatus = binaryReader.ReadByte();
                binaryReader.ReadBytes(3);
                alarm.RingBufferSampleInterval = binaryReader.ReadUInt32();
                uint sampleTime = binaryReader.ReadUInt32();

                if (sampleTime == Int16.MaxValue) {
                    alarm.Time = DateTime.MinValue;
                }
                else {
                    alarm.Time = DefinedValues.START_DATE.AddSeconds(sampleTime).ToLocalTime();
                }

                uint systemError = binaryReader.ReadUInt32();
                uint processError = binaryReader.ReadUInt32();

                alarm.Frequency = binaryReader.ReadUInt32();

                alarm.RotationDirection = CalculationHelper.CalculateRotationDirection(alarm.Frequency);

                binaryReader.ReadUInt16();
                binaryReader.ReadUInt16();

                alarm.OperatingTemperature = binaryReader.ReadInt16();
                alarm.VibrationAmplitude = binaryReader.ReadInt16();
                alarm.LightUnitCurrent = binaryReader.ReadUInt16();
                alarm.SupplyVoltage = binaryReader.ReadUInt16();
                alarm.NumberOfRevolutions = binaryReader.ReadUInt64();
                alarm.TimeInMotion = (ValueConverter.UIntToTimeSpan(binaryReader.ReadUInt32()));
                alarm.TimePowered = (ValueConverter.UIntToTimeSpan(binaryReader.ReadUInt32()));

                // The acknowledge block is read only for acknowledged files. For any other state
                // the reader stops after offset 67 and any remaining bytes are left unread.
                if (alarm.RecordingFileState == RecordingFileState.Acknowledged) {
                    uint ackSampleTime = binaryReader.ReadUInt32();

                    if (ackSampleTime == Int16.MaxValue) {
                        alarm.AcknowledgeTime = DateTime.MinValue;
                    }
                    else {
                        alarm.AcknowledgeTime = DefinedValues.START_DATE.AddSeconds(ackSampleTime);
                    }

                    byte[] signature = new byte[20];
                    binaryReader.Read(signature, 0, 20);
                    alarm.AcknowledgeSignature = (Encoding.ASCII.GetString(signature)).Trim(new char[] { ' ', '\0' });
                }

                List<Alarm> alarms = new List<Alarm>();

                if (systemError != 0) {
                    // As in Parse, the clone carries the template fields and receives its own code
                    // and a copied description.
                    Alarm systemErrorAlarm = alarm.Clone() as Alarm;
                    systemErrorAlarm.SystemErrorCode = systemError;
                    systemErrorAlarm.Description = CopyDescription(systemErrorAlarm.SystemErrorDescription);
                    systemErrorAlarm.Description.Short = "System error";
                    alarms.Add(systemErrorAlarm);
                }

                // The list is returned to the caller, and the reader is closed when the using
                // block ends.
                return alarms;
            }
        }

        /// <summary>
        /// Copies the configured texts, so that the alarm's own Short text leaves the shared
        /// configuration unchanged.
        /// </summary>
        private static AlarmDescription CopyDescription(SystemErrorDescription description) {
            // Only these five fields are copied into the new object. Any other field keeps its
            // default, and a null description throws a NullReferenceException here.
            return new SystemErrorDescription { Error = description.Error, AlarmLevel = description.AlarmLevel, Short = description.Short, Detailed = description.Detailed, RecommendedAction = description.RecommendedAction };
        }
    }
}
