/*
 * Reads a device's binary alarm or warning file into an ErrorRecording that holds per-parameter
 * sample series and one Alarm for each set error bit. Parse walks the file in order: header
 * fields, the reserved block, the fixed-size samples through ReadSamples and the per-channel
 * Read…Sample helpers, then the acknowledge tail when the file status is Acknowledged.
 * ReadAlarmsFromFile builds the same alarm list without reading samples, by seeking past the
 * reserved block and the sample area. ReadLocalTimeOfAlarmFromFile jumps straight to the alarm
 * time. The protected virtual Format methods convert raw values to units, so a subclass can change
 * a channel's conversion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using VelleLia.AdsDiagnostics.Language.Properties;
using VelleLia.Common.Communication;
using VelleLia.Common.Communication.ValueConversion;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model.Conversion;
using VelleLia.Common.Model.Helpers;
using VelleLia.Common.Model.Files.Recordings;
using VelleLia.Common.Model.Files.Recordings.Data;
using VelleLia.Common.Model.SignalValues;
using Quavono.General.FileHandling;
using VelleLia.AdsDiagnostics.States;

namespace VelleLia.Common.Model.Files.Parsing.Alarms
{
    /// <summary>
    /// Parses one alarm or warning file. The header is 80 bytes up to the reserved block, then an
    /// 80-byte reserved block, then NoOfSamples samples of 24 bytes each. Acknowledged files then end
    /// with a 4-byte acknowledge time and a 20-byte signature.
    /// </summary>
    public class AlarmParser : IParser
    {
        /// <summary>
        /// Bytes per sample record: 4-byte timestamp, two 2-byte vibration values, 2-byte
        /// temperature, three 2-byte voltages, 4-byte frequency, 2-byte light unit current and
        /// 2-byte status. ReadSamples and ReadEmptySample each consume exactly this much, and
        /// ReadAlarmsFromFile multiplies it by the sample count to seek past all samples.
        /// </summary>
        private static readonly int SAMPLE_BYTE_SIZE = 24;

        /// <summary>
        /// Byte position of the alarm time in the header: 4 serial + 4 identification + 2 version +
        /// 2 sample count + 2 status + 2 reserved + 4 state bytes + 4 sample interval = 24.
        /// </summary>
        private static readonly int TIME_OF_ALARM_OFFSET = 24;

        /// <summary>
        /// Returns a filled ErrorRecording, or null when the version bytes are not 0.4. The reads
        /// must stay in file order, because the file marks no field boundaries and each field's
        /// position depends on the bytes read before it.
        /// </summary>
        public Recording Parse(FileInfo file)
        {
            DateTime start = DateTime.Now;
            Debug.WriteLine("[" + DateTime.Now + "] Parsing " + file.Name);
            uint supportedMajorVersion = 0;
            uint supportedMinorVersion = 4;
            ErrorRecording recording = new ErrorRecording();
            Alarm alarm = new Alarm();
            // All six parameters start with empty series. ReadSamples looks up five of them by
            // key, and the ShaftSpeed placeholder is later replaced by the generated series.
            recording.Parameters.Add(Parameter.Vibration, new ParameterData(Parameter.Vibration));
            recording.Parameters.Add(Parameter.ShaftSpeed, new ParameterData(Parameter.ShaftSpeed));
            recording.Parameters.Add(Parameter.Frequency, new ParameterData(Parameter.Frequency));
            recording.Parameters.Add(Parameter.Temperature, new ParameterData(Parameter.Temperature));
            recording.Parameters.Add(Parameter.LightUnitCurrent, new ParameterData(Parameter.LightUnitCurrent));
            recording.Parameters.Add(Parameter.SupplyVoltage, new ParameterData(Parameter.SupplyVoltage));
            using (BinaryReader binaryReader = FileProvider.OpenBinaryFileForReadingOrWait(file))
            {
                recording.DeviceSerialNumber = binaryReader.ReadUInt32();
                recording.IdentificationNumber = binaryReader.ReadUInt32();
                alarm.IdentificationNumberFile = recording.IdentificationNumber;
                // In the file the minor version byte comes before the major version byte.
                uint minorVersion = binaryReader.ReadByte();
                uint majorVersion = binaryReader.ReadByte();
                // Only major version 0 with minor version 4 is accepted.
                if (minorVersion == supportedMinorVersion && majorVersion == supportedMajorVersion)
                {
                    recording.NoOfSamples = binaryReader.ReadUInt16();
                    uint fileStatus = binaryReader.ReadUInt16();
                    recording.FileStatus = ParsingHelper.UintToFileStatus(fileStatus);
                    uint alarmInfo = binaryReader.ReadUInt16();      //reserved
                    alarm.EncoderStatus = binaryReader.ReadByte();
                    uint statesReserved = binaryReader.ReadByte();
                    uint eventStateReserved = binaryReader.ReadByte();
                    uint lightCurtainStateReserved = binaryReader.ReadByte();
                    alarm.RingBufferSampleInterval = binaryReader.ReadUInt32();
                    // Seconds since DefinedValues.START_DATE; the value 32767 (Int16.MaxValue)
                    // means no time and gives DateTime.MinValue.
                    uint alarmtime = binaryReader.ReadUInt32();
                    if (alarmtime != System.Int16.MaxValue)
                    {
                        alarm.Time = DefinedValues.START_DATE.AddSeconds(alarmtime).ToLocalTime();
                    }
                    else
                    {
                        alarm.Time = DateTime.MinValue;
                    }
                    // The two error bit registers are kept in locals and expanded into separate
                    // alarms only after the samples have been read.
                    uint errorNrReg1Msb = binaryReader.ReadUInt32();
                    uint errorNrReg1Lsb = binaryReader.ReadUInt32();
                    alarm.Frequency = binaryReader.ReadUInt32();
                    alarm.RotationDirection = CalculationHelper.CalculateRotationDirection(alarm.Frequency);
                    alarm.MeasuredResolution = binaryReader.ReadUInt16();
                    alarm.PositionOfError = binaryReader.ReadUInt16();
                    alarm.OperatingTemperature = binaryReader.ReadInt16();
                    alarm.VibrationAmplitude = binaryReader.ReadInt16();
                    alarm.LightUnitCurrent = binaryReader.ReadUInt16();
                    alarm.SupplyVoltage = binaryReader.ReadUInt16();
                    alarm.NumberOfRevolutions = binaryReader.ReadUInt64();
                    alarm.TimeInMotion = ValueConverter.UIntToTimeSpan(binaryReader.ReadUInt32());
                    alarm.TimePowered = ValueConverter.UIntToTimeSpan(binaryReader.ReadUInt32());
                    // Copied onto the alarm because the acknowledge check below and every cloned
                    // Alarm use it.
                    alarm.RecordingFileState = recording.FileStatus;
                    // Reserved block of 6×4 + 6×2 + 6×2 + 8×4 = 80 bytes, read and dropped so the
                    // stream lands on the first sample.
                    binaryReader.ReadUInt32();                      //reserved alarm.Mintemp
                    binaryReader.ReadUInt32();                      //reserved alarm.MaxTemp
                    binaryReader.ReadUInt32();                      //reserved alarm.MinSupplyVoltage
                    binaryReader.ReadUInt32();                      //reserved alarm.MaxSupplyVoltage
                    binaryReader.ReadUInt32();                      //reserved alarm.MinLoad
                    binaryReader.ReadUInt32();                      //reserved alarm.MaxLoad
                    binaryReader.ReadInt16();                       //reserved alarm.MaxXVibrationAmplitude
                    binaryReader.ReadInt16();                       //reserved alarm.MaxYVibrationAmplitude
                    binaryReader.ReadInt16();                       //reserved alarm.MaxZVibrationAmplitude
                    binaryReader.ReadInt16();                       //reserved alarm.MinXVibrationAmplitude
                    binaryReader.ReadInt16();                       //reserved alarm.MinYVibrationAmplitude
                    binaryReader.ReadInt16();                       //reserved alarm.MinZVibrationAmplitude
                    binaryReader.ReadUInt16();                      //reserved alarm.MaxXResolution
                    binaryReader.ReadUInt16();                      //reserved alarm.MaxYResolution
                    binaryReader.ReadUInt16();                      //reserved alarm.MaxZResolution
                    binaryReader.ReadUInt16();                      //reserved alarm.MinXResolution
                    binaryReader.ReadUInt16();                      //reserved alarm.MinYResolution
                    binaryReader.ReadUInt16();                      //reserved alarm.MinZResolution
                    binaryReader.ReadUInt32();                      //reserved alarm.MaxSpeed
                    binaryReader.ReadUInt32();                      //reserved alarm.MinSpeed
                    binaryReader.ReadUInt32();                      //reserved alarm.MaxFrequency
                    binaryReader.ReadUInt32();                      //reserved alarm.MinFrequency
                    binaryReader.ReadUInt32();                      //reserved alarm.MaxUnitCurrent
                    binaryReader.ReadUInt32();                      //reserved alarm.MinUnitCurrent
                    binaryReader.ReadUInt32();                      //reserved alarm.MaxRotationTime
                    binaryReader.ReadUInt32();                      //reserved alarm.MinRotationTime
                    // Consumes NoOfSamples × 24 bytes, leaving the stream at the acknowledge tail
                    // when the file has one.
                    ReadSamples(binaryReader, recording,   alarm);
                    recording.FileName = file.Name;

                    // The acknowledge time and signature are present only in acknowledged files.
                    if (alarm.RecordingFileState == RecordingFileState.Acknowledged)
                    {
                        // Uses the same 32767 sentinel rule as the alarm time.
                        uint alarmAcknowledgeTime = binaryReader.ReadUInt32();
                        if (alarmAcknowledgeTime != System.Int16.MaxValue)
                        {
                            alarm.AcknowledgeTime = DefinedValues.START_DATE.AddSeconds(alarmAcknowledgeTime);
                        }
                        else
                        {
                            alarm.AcknowledgeTime = DateTime.MinValue;
                        }
                        // The signature is a fixed 20-byte ASCII field; spaces and NUL padding are
                        // trimmed from both ends.
                        byte[] buffer = new byte[20];
                        binaryReader.Read(buffer, 0, 20);
                        alarm.AcknowledgeSignature = System.Text.Encoding.ASCII.GetString(buffer).Trim(' ', '\0');
                    }

                    // Shaft speed is derived from the recording, not read from the file. It must
                    // run after ReadSamples and before the finishing loop so that the generated
                    // series is finished too.
                    ParameterData shaftSpeedData = ShaftSpeedGenerator.GenerateShaftSpeed(recording);
                    recording.Parameters[Parameter.ShaftSpeed] = shaftSpeedData;

                    foreach (ParameterData parameterData in recording.Parameters.Values)
                    {
                        ParsingHelper.FinishedBuilding(parameterData);
                    }

                    // Start and stop come from the first and last vibration sample keys; if the
                    // file has no valid samples, both take the key type's default value.
                    recording.StartTime = recording.Parameters[Parameter.Vibration].Samples.Keys.FirstOrDefault();
                    recording.StopTime = recording.Parameters[Parameter.Vibration].Samples.Keys.LastOrDefault();

                    List<Alarm> alarms = new List<Alarm>();

                    // Each set bit becomes its own Alarm clone that carries the shared header
                    // values. Bits of the first register give codes 0–31 and bits of the second
                    // give 32–63; e.g. errorNrReg1Msb = 0x5 and errorNrReg1Lsb = 0x1 yield three
                    // alarms with codes 0, 2 and 32. With no bits set the list is empty.
                    long bitReference = 1;
                    for (uint i = 0; i < 32; i++)
                    {
                        if ((bitReference & errorNrReg1Msb) != 0)
                        {
                            Alarm clone = alarm.Clone() as Alarm;
                            clone.ErrorCode = i;
                            alarms.Add(clone);
                        }
                        bitReference = bitReference << 1;
                    }

                    bitReference = 1;
                    for (uint i = 0; i < 32; i++)
                    {
                        if ((bitReference & errorNrReg1Lsb) != 0)
                        {
                            Alarm clone = alarm.Clone() as Alarm;
                            clone.ErrorCode = i + 32;
                            alarms.Add(clone);
                        }
                        bitReference = bitReference << 1;
                    }
                    recording.Alarm = alarms;

                    Debug.WriteLine("[" + DateTime.Now + "] Done parsing " + file.Name + " in " + (DateTime.Now - start));
                }
                else
                {
                    // The mismatch is reported at most once per device: adding "alarm" to
                    // VersionErrors suppresses later reports. Nothing is reported if a
                    // firmwarePartNumber version error is already recorded or no device is
                    // connected, and null is returned either way.
                    if (!ApplicationState.Device.VersionErrors.Contains("alarm") && !ApplicationState.Device.VersionErrors.Contains("firmwarePartNumber") && ApplicationState.IsConnected)
                    {
                        ApplicationState.Device.VersionErrors.Add("alarm");
                        ErrorHandler.HandleError("AlarmParser.Recording.Parse() - " + file.Name, Resources.AlarmVersionMismatch, true, true, false);
                        ConnectionErrorState.ConnectionErrors.Add(new ConnectionErrorDescription(ConnectionError.VersionMismatch));
                    }
                    return null;
                }
            }
            return recording;
        }

        /// <summary>
        /// Reads NoOfSamples fixed 24-byte records in file order. Records with timestamp 0 or
        /// 0x7FFF are still consumed so the stream stays aligned, but they store nothing and leave
        /// timestampOld unchanged.
        /// </summary>
        private void ReadSamples(BinaryReader b, ErrorRecording alarmRec, Alarm alarm)
        {
            uint timestampNew = 0;
            uint timestampOld = 0;
            int timeOffset = 0;
            for (uint i = 0; i < alarmRec.NoOfSamples; i++)
            {
                timestampNew = b.ReadUInt32();
                if (timestampNew == 0 || timestampNew == 0x7FFF)
                {
                    ReadEmptySample(b);
                    continue;
                }
                DateTime sampleTime = DefinedValues.START_DATE.AddSeconds(timestampNew); 

                //Will check if two consecutive sample timestamps in the recording file are equal.
                //An edge that should be separated by some microseconds is given the same timestamp by the device.
                //we will separate them here and give them a small offset from each other respecting the sampleInterval set for the recording.
                //Can result in a slightly wrong time of the sample. e.g first sample can be 100ms after timestamp in file, and second sample
                //(who lost timestamp due to short time separation) can be 200ms after timestamp in file.
                //Should not be any problem if the sampleinterval can't be low enough to hit this one tenth inaccuracy.
                if (timestampNew == timestampOld)
                {
                    // Example: with RingBufferSampleInterval 1000, three records stamped T become
                    // T, T+100 ms and T+200 ms; the next different timestamp resets the offset to
                    // 0.
                    timeOffset++;
                    sampleTime = sampleTime.AddMilliseconds(timeOffset * (double)alarm.RingBufferSampleInterval / 10);
                }
                else
                {
                    timeOffset = 0;
                }
                timestampOld = timestampNew;

                sampleTime = sampleTime.ToLocalTime();
                // These calls must follow the on-disk field order: vibration, temperature,
                // voltages, frequency, light unit current, then status.
                ReadVibrationSample(alarmRec.Parameters[Parameter.Vibration], sampleTime, b); //Values are read in m/s.
                ReadTemperatureSample(alarmRec.Parameters[Parameter.Temperature], sampleTime, b);
                ReadSupplyVoltageSample(alarmRec.Parameters[Parameter.SupplyVoltage], sampleTime, b);
                ReadFrequencySample(alarmRec.Parameters[Parameter.Frequency], sampleTime, b);
                ReadLUCSample(alarmRec.Parameters[Parameter.LightUnitCurrent], sampleTime, b);
                // Read only to move past the status field and keep the 24-byte record aligned.
                b.ReadUInt16(); //Sample status NOT FORMATTED.
            }
        }

        /// <summary>
        /// Builds the same alarm list as Parse without a version check or sample parsing. It reads
        /// the header, skips the 80-byte reserved block and, for acknowledged files, skips
        /// NoOfSamples × SAMPLE_BYTE_SIZE bytes to reach the acknowledge time and signature.
        /// </summary>
        public static List<Alarm> ReadAlarmsFromFile(FileInfo file)
        {
            Alarm alarm = new Alarm();
            
            uint nrReg1Msb;
            uint nrReg1Lsb;
            int noOfSamples;
            using (BinaryReader binaryReader = FileProvider.OpenBinaryFileForReadingOrWait(file))
			{
                binaryReader.ReadUInt32();      //Serial number
                alarm.IdentificationNumberFile = binaryReader.ReadUInt32();
                // Both version bytes are read as one value and ignored.
                binaryReader.ReadUInt16();      //Version
                noOfSamples = binaryReader.ReadUInt16();
                alarm.RecordingFileState = ParsingHelper.UintToFileStatus(binaryReader.ReadUInt16());
                // Skips the 2 reserved bytes; the ReadBytes(3) after the encoder status skips the
                // three state bytes.
                binaryReader.ReadBytes(2);
                alarm.EncoderStatus = binaryReader.ReadByte();
                binaryReader.ReadBytes(3);
                alarm.RingBufferSampleInterval = binaryReader.ReadUInt32();
                uint alarmtime = binaryReader.ReadUInt32();
                if (alarmtime != System.Int16.MaxValue)
                {
                    alarm.Time = DefinedValues.START_DATE.AddSeconds(alarmtime).ToLocalTime();
                }
                else
                {
                    alarm.Time = DateTime.MinValue;
                }
                nrReg1Msb = binaryReader.ReadUInt32();
                nrReg1Lsb = binaryReader.ReadUInt32();
                alarm.Frequency = binaryReader.ReadUInt32();
                alarm.RotationDirection = CalculationHelper.CalculateRotationDirection(alarm.Frequency);
                alarm.MeasuredResolution = binaryReader.ReadUInt16();
                alarm.PositionOfError = binaryReader.ReadUInt16();
                alarm.OperatingTemperature = binaryReader.ReadInt16();
                alarm.VibrationAmplitude = binaryReader.ReadInt16();
                alarm.LightUnitCurrent = binaryReader.ReadUInt16();
                alarm.SupplyVoltage = binaryReader.ReadUInt16();
                alarm.NumberOfRevolutions = binaryReader.ReadUInt64();
                alarm.TimeInMotion = ValueConverter.UIntToTimeSpan(binaryReader.ReadUInt32());
                alarm.TimePowered = ValueConverter.UIntToTimeSpan(binaryReader.ReadUInt32());
                // Skips the 80-byte reserved block, leaving the stream on the first sample.
                binaryReader.BaseStream.Seek((4*6) + (2*6) + (2*6) + (4*8), SeekOrigin.Current);

                if (alarm.RecordingFileState == RecordingFileState.Acknowledged)
                {
                    binaryReader.BaseStream.Seek(SAMPLE_BYTE_SIZE * noOfSamples, SeekOrigin.Current);
                    uint alarmAcknowledgeTime = binaryReader.ReadUInt32();
                    if (alarmAcknowledgeTime != System.Int16.MaxValue)
                    {
                        alarm.AcknowledgeTime = DefinedValues.START_DATE.AddSeconds(alarmAcknowledgeTime);
                    }
                    else
                    {
                        alarm.AcknowledgeTime = DateTime.MinValue;
                    }
                    byte[] buffer = new byte[20];
                    binaryReader.Read(buffer, 0, 20);
                    alarm.AcknowledgeSignature = System.Text.Encoding.ASCII.GetString(buffer).Trim(' ', '\0');
                }
            }
            
            List<Alarm> alarms = new List<Alarm>();

            // Same bit expansion as Parse: the first register gives codes 0–31 and the second
            // gives 32–63.
            long bitReference = 1;
            for (uint i = 0; i < 32; i++)
            {
                if ((bitReference & nrReg1Msb) != 0)
                {
                    Alarm clone = alarm.Clone() as Alarm;
                    clone.ErrorCode = i;
                    alarms.Add(clone);
                }
                bitReference = bitReference << 1;
            }

            bitReference = 1;
            for (uint i = 0; i < 32; i++)
            {
                if ((bitReference & nrReg1Lsb) != 0)
                {
                    Alarm clone = alarm.Clone() as Alarm;
                    clone.ErrorCode = i + 32;
                    alarms.Add(clone);
                }
                bitReference = bitReference << 1;
            }
            return alarms;
        }

        private void ReadTemperatureSample(ParameterData parameter, DateTime sampleTime, BinaryReader b)
        {
            // The formatted temperature is compared with CommunicationConstants.ERROR_CODE, and a
            // match is stored as NaN.
            double temperatureValue = FormatTemperatureValue(b.ReadInt16());
            if (temperatureValue == CommunicationConstants.ERROR_CODE)
            {
                temperatureValue = Double.NaN;
            }
            // A single-valued channel puts its value in the middle slot of SetSample, with NaN in
            // the other two.
            ParsingHelper.SetSample(parameter, sampleTime, Double.NaN, temperatureValue, Double.NaN);
        }

        private void ReadVibrationSample(ParameterData parameter, DateTime sampleTime, BinaryReader b)
        {
            double vibrationXValue = FormatVibrationValue(b.ReadInt16());
            double vibrationYValue = FormatVibrationValue(b.ReadInt16());
            // If either axis formats to -1, both axes are stored as NaN together.
            if (vibrationXValue == -1 || vibrationYValue == -1)
            {
                vibrationXValue = Double.NaN;
                vibrationYValue = Double.NaN;
            }
            ParsingHelper.SetSample(parameter, sampleTime, vibrationXValue, vibrationYValue, vibrationYValue);
        }

        private void ReadSupplyVoltageSample(ParameterData parameter, DateTime sampleTime, BinaryReader b)
        {
            double supplyVoltage = FormatSupplyVoltageValue(b.ReadUInt16());
            double busSensorInverterVoltage = FormatSupplyVoltageValue(b.ReadUInt16());
            double internalVoltage = FormatSupplyVoltageValue(b.ReadUInt16());
            // If any one of the three voltages formats to -1, all three are stored as NaN.
            if (supplyVoltage == -1 || busSensorInverterVoltage == -1 || internalVoltage == -1)
            {
                supplyVoltage = Double.NaN;
                busSensorInverterVoltage = Double.NaN;
                internalVoltage = Double.NaN;
            }
            ParsingHelper.SetSample(parameter, sampleTime, supplyVoltage, busSensorInverterVoltage, internalVoltage);
        }

        private void ReadFrequencySample(ParameterData parameter, DateTime sampleTime, BinaryReader b)
        {
            double freqSample = FormatFrequencyValue(b.ReadUInt32());
            if (freqSample == -1)
            {
                freqSample = Double.NaN;
            }
            ParsingHelper.SetSample(parameter, sampleTime, Double.NaN, freqSample, Double.NaN);
        }

        private void ReadLUCSample(ParameterData parameter, DateTime sampleTime, BinaryReader b)
        {
            double lucValue = FormatLightUnitCurrentValue(b.ReadUInt16());
            if (lucValue == -1)
            {
                lucValue = Double.NaN;
            }
            ParsingHelper.SetSample(parameter, sampleTime, Double.NaN, lucValue, Double.NaN);
        }

        /// <summary>
        /// Consumes the 20 bytes that follow a skipped timestamp (three Int16, three UInt16, one
        /// UInt32, two UInt16) without storing anything.
        /// </summary>
        private static void ReadEmptySample(BinaryReader b)
        {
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
        
        /// <summary>
        /// Reads only the alarm time: it skips the first 24 header bytes, then applies the 32767
        /// sentinel rule. The finally block logs the elapsed time whether the method returns or
        /// throws.
        /// </summary>
        public static DateTime ReadLocalTimeOfAlarmFromFile(FileInfo file)
        {
            DateTime start = DateTime.Now;
            try
            {
                Debug.WriteLine("[" + DateTime.Now + "] Reading time of alarm from file " + file.FullName);
                using (BinaryReader binaryReader = FileProvider.OpenBinaryFileForReadingOrWait(file))
				{
                    binaryReader.ReadBytes(TIME_OF_ALARM_OFFSET);
                    uint alarmtime = binaryReader.ReadUInt32();
                    if (alarmtime != System.Int16.MaxValue)
                    {
                        return DefinedValues.START_DATE.AddSeconds(alarmtime).ToLocalTime();
                    }
                    return DateTime.MinValue;
                }
            }
            finally
            {
                Debug.WriteLine("[" + DateTime.Now + "] Done in " + (DateTime.Now - start));
            }
            
        }

		public AlarmParser()
		{

		}

        /// <summary>
        /// Returns the raw value unchanged.
        /// </summary>
        protected virtual double FormatTemperatureValue(short value)
        {
            return value;
        }

        /// <summary>
        /// The Read…Sample methods compare these results with -1 to detect invalid samples, so an
        /// override must keep returning -1 for invalid raw input or the NaN handling stops working.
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

        protected virtual double FormatLightUnitCurrentValue(ushort value)
        {
            return LightUnitCurrentConverter.FormatValue(value);
        }
    }
}
