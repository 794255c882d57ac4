/*
 * Reads an error log file into an ErrorLogRecording. The header holds the serial number,
 * identification number, version and two skipped bytes. After it come noOfAlarms fixed-size
 * entries; each is read into one shared ErrorLog and a clone is stored.
 */
using System;
using VelleLia.Common.Communication.ValueConversion;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model.Helpers;
using VelleLia.Common.Model.Files.Recordings;
using VelleLia.Common.Model.SignalValues;
using System.IO;
using Quavono.General.FileHandling;

namespace VelleLia.Common.Model.Files.Parsing
{
    public class ErrorLogParser : IParser
    {
        public VelleLia.Common.Model.Files.Recordings.Recording Parse(FileInfo file)
        {
            uint nrReg1Msb;
            uint nrReg1Lsb;
            uint noOfAlarms = 0;

            ErrorLogRecording recording = new ErrorLogRecording();
            recording.ErrorLog = new System.Collections.Generic.List<ErrorLog>();
            ErrorLog errorLog = new ErrorLog();
            using (BinaryReader binaryReader = FileProvider.OpenBinaryFileForReadingOrWait(file))
			{
                recording.DeviceSerialNumber = binaryReader.ReadUInt32();
                recording.IdentificationNumber = binaryReader.ReadUInt32();
                errorLog.IdentificationNumberFile = recording.IdentificationNumber;
                recording.Version = binaryReader.ReadUInt16();
                binaryReader.ReadUInt16();
                // Each entry is 52 bytes: encoder status, 3 skipped bytes, sample interval, time,
                // two error registers, frequency, six 16-bit values, revolutions, time in motion
                // and time powered.
                for (int i = 0; i < noOfAlarms; i++)
                {
                    errorLog.EncoderStatus = binaryReader.ReadByte();
                    binaryReader.ReadBytes(3);
                    errorLog.RingBufferSampleInterval = binaryReader.ReadUInt32();
                    // Time is stored as seconds since DefinedValues.START_DATE.
                    errorLog.Time = DefinedValues.START_DATE.AddSeconds(binaryReader.ReadUInt32());
                    nrReg1Msb = binaryReader.ReadUInt32();
                    nrReg1Lsb = binaryReader.ReadUInt32();
                    errorLog.Frequency = binaryReader.ReadUInt32();
                    errorLog.MeasuredResolution = binaryReader.ReadUInt16();
                    errorLog.PositionOfError = binaryReader.ReadUInt16();
                    errorLog.OperatingTemperature = binaryReader.ReadInt16();
                    errorLog.VibrationAmplitude = binaryReader.ReadInt16();
                    errorLog.LightUnitCurrent = binaryReader.ReadUInt16();
                    errorLog.SupplyVoltage = binaryReader.ReadUInt16();
                    errorLog.NumberOfRevolutions = binaryReader.ReadUInt64();

                    errorLog.TimeInMotion = ValueConverter.UIntToTimeSpan(binaryReader.ReadUInt32());
                    errorLog.TimePowered = ValueConverter.UIntToTimeSpan(binaryReader.ReadUInt32());
                    // The same errorLog object is refilled on the next pass, so the list receives
                    // the result of Clone rather than the shared instance.
                    recording.ErrorLog.Add(errorLog.Clone() as ErrorLog);

                }
                recording.FileName = file.Name;
            }
            return recording;
        }
    }
}
