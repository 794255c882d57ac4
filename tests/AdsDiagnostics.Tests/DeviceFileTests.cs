/*
 * Writes device files in their binary and text layouts into a folder below the data root and reads
 * them back through DeviceFileParser and AsyncDeviceFileParser. The Header helper lays down the 68
 * fixed bytes, writing the serial and id taken from the file name. The alarm tests follow it with
 * 80 bytes plus 24 for every sample the header announces, and some add an acknowledge block after
 * that. The async parsers report through a callback, which the Await helper turns into a blocking
 * call with a timeout. The last tests cover sample statistics and the CSV export of recordings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.Paths;
using VelleLia.Common.Model;
using VelleLia.Common.Model.Files;
using VelleLia.Common.Model.Files.Parsing;
using VelleLia.Common.Model.Files.Recordings;
using VelleLia.Common.Model.Files.Recordings.Data;
using VelleLia.Common.Model.Helpers;
using Xunit;

namespace AdsDiagnostics.Tests
{
    /// <summary>
    /// Device files written in the binary layouts of device.md, read through the parser entry points
    /// FileHandler, OnlineApplication and the recording list use. Parses that reach the value
    /// converters of VelleLia.Common.Model.Conversion (WPF types) cannot run under Mono and are not
    /// covered here.
    /// </summary>
    public class DeviceFileTests
    {
        /// <summary>
        /// Serial matches the part before the separator in the file names below. AlarmTime is the
        /// value the parser is expected to produce from the header time AlarmSeconds: that many
        /// seconds after the base date, converted to local time.
        /// </summary>
        private const uint Serial = 4711, AlarmSeconds = 700000000;
        private static readonly DateTime AlarmTime = new DateTime(2000, 1, 1).AddSeconds(AlarmSeconds).ToLocalTime();

        [Fact]
        public void AnAlarmFileGivesOneAlarmPerSetBitWithTheHeaderValues()
        {
            const string name = "4711_30001.bin";
            var file = Write(name, w => { Header(w, name, 2, 1, AlarmSeconds, 0xA, 0x4); w.Write(Filler(80 + 2 * 24)); });

            var alarms = DeviceFileParser.GetAlarmInfo(file);

            // The masks give the error codes. maskA 0xA sets bits 1 and 3, and bit 2 of maskB
            // counts from 32, so the codes are 1, 3 and 34, one alarm for each set bit.
            Assert.Equal(new uint[] { 1, 3, 34 }, alarms.Select(a => a.ErrorCode));
            Assert.All(alarms, a =>
            {
                Assert.Equal(a.ErrorCode, a.Description.Error);
                Assert.Equal((uint)FileDefinitions.GetIDFromFileName(name), a.IdentificationNumberFile);
                Assert.Equal(RecordingFileState.NotAcknowledged, a.RecordingFileState);
                Assert.Equal(AlarmTime, a.Time);
                // Each expected value traces back to a Header field in write order. For example,
                // the single byte 5 after the state word is EncoderStatus, 1000 is the sample
                // interval, and the 3600 and 7200 seconds are the two durations.
                Assert.Equal(new object[] { 5u, 1000u, 0x80000032u, RotationDirection.CCW, 1024u, 7u, -12, 33, 140u, 240u, 123456789012UL, TimeSpan.FromHours(1), TimeSpan.FromHours(2) },
                             new object[] { a.EncoderStatus, a.RingBufferSampleInterval, a.Frequency, a.RotationDirection, a.MeasuredResolution, a.PositionOfError, a.OperatingTemperature, a.VibrationAmplitude, a.LightUnitCurrent, a.SupplyVoltage, a.NumberOfRevolutions, a.TimeInMotion, a.TimePowered });
                // State 1 is not acknowledged, so no acknowledge block is read and the signature
                // stays null.
                Assert.Null(a.AcknowledgeSignature);
            });
            // ReadTimeOfAlarm reads only the header time, and it must agree with the time of every
            // alarm.
            Assert.Equal(AlarmTime, DeviceFileParser.ReadTimeOfAlarm(file));
        }

        [Fact]
        public void AnUnsetAlarmTimeReadsAsMinValueAndAShortFileGivesNoAlarms()
        {
            // Header time 32767 with mask 1 and no samples gives one alarm, error code 0, whose
            // time reads as DateTime.MinValue.
            var file = Write("4711_30003.bin", w => { Header(w, "4711_30003.bin", 0, 1, 32767, 1, 0); w.Write(Filler(80)); });

            Assert.Equal(DateTime.MinValue, DeviceFileParser.GetAlarmInfo(file).Single().Time);
            // The async reader must report the same MinValue through its callback.
            Assert.Equal(DateTime.MinValue, Await<DateTime>(done => AsyncDeviceFileParser.ReadTimeOfAlarm(file, done)));
            // Thirty bytes are fewer than the 68-byte header, so the parser returns null rather
            // than an empty list.
            Assert.Null(DeviceFileParser.GetAlarmInfo(Write("4711_30004.bin", w => w.Write(Filler(30)))));
        }

        [Theory]
        [InlineData(0, RecordingFileState.NotAnalyzed)]
        [InlineData(1, RecordingFileState.NotAcknowledged)]
        [InlineData(2, RecordingFileState.Acknowledged)]
        [InlineData(3, RecordingFileState.NotAcknowledged)]
        public void TheStateWordDecidesWhetherTheDevicesAcknowledgeBlockIsRead(int state, RecordingFileState expected)
        {
            // The state word is also the last digit of the file id, so each row writes its own
            // file, for example 4711_30012.bin for state 2.
            string name = "4711_3001" + state + ".bin";
            // One sample means 80 + 24 filler bytes before the acknowledge block, which holds the
            // time 32767 and the signature "Device".
            var file = Write(name, w => { Header(w, name, 1, (ushort)state, AlarmSeconds, 1, 0); w.Write(Filler(80 + 24)); AckBlock(w, 32767, "Device"); });

            var alarm = DeviceFileParser.GetAlarmInfo(file).Single();

            Assert.Equal(expected, file.ReadFileState());
            Assert.Equal(expected, alarm.RecordingFileState);
            // Only state 2 makes the parser read the block; states 0, 1 and 3 leave the signature
            // null even though the block is in the file.
            Assert.Equal(expected == RecordingFileState.Acknowledged ? "Device" : null, alarm.AcknowledgeSignature);
            // The stored acknowledge time 32767 reads as MinValue, even in the acknowledged case.
            Assert.Equal(DateTime.MinValue, alarm.AcknowledgeTime);
        }

        [Theory]
        [InlineData("4711_30020.bin", 3u)]
        [InlineData("4711_60020.bin", 8u)]
        public void AnAcknowledgedFileReadsBackAcknowledgedWithTimeAndSignature(string name, uint code)
        {
            bool alarmFile = name.Contains("_3");
            // An alarm file announces three samples and gets 80 + 3 * 24 filler bytes after its
            // header. A system error file is the header alone.
            var file = Write(name, w => { Header(w, name, (ushort)(alarmFile ? 3 : 0), 1, AlarmSeconds, 8, 0); if (alarmFile) w.Write(Filler(80 + 3 * 24)); });
            var time = new DateTime(2024, 5, 6, 7, 8, 9);

            // Writes the acknowledged state, the time and the signature into the file, which the
            // reads below parse again.
            file.AcknowledgeFile(time, "Tech");

            Assert.Equal(RecordingFileState.Acknowledged, file.ReadFileState());
            var alarm = DeviceFileParser.GetAlarmInfo(file).Single();
            // Mask 8 is read two ways. In an alarm file it is bit 3, giving error code 3; in a
            // system error file it is the code itself, giving 8.
            Assert.Equal(code, alarmFile ? alarm.ErrorCode : alarm.SystemErrorCode);
            Assert.Equal(RecordingFileState.Acknowledged, alarm.RecordingFileState);
            Assert.Equal(time, alarm.AcknowledgeTime);
            Assert.Equal("Tech", alarm.AcknowledgeSignature);
        }

        [Fact]
        public void SystemErrorFileGivesItsAlarmAndRecordingAndLeavesTheConfiguredTextsAlone()
        {
            var file = Write("4711_60001.bin", w => Header(w, "4711_60001.bin", 0, 1, AlarmSeconds, 5, 77));
            // Fetched first so the test can show that the parser's descriptions are separate
            // objects carrying the same detailed text.
            var configured = Config.Instance.GetSystemErrorDescription(5);

            var alarm = DeviceFileParser.GetAlarmInfo(file).Single();
            var recording = Assert.IsType<ErrorRecording>(DeviceFileParser.ParseRecording(file));

            // maskA 5 becomes the system error code. The short text is the fixed "System error",
            // while the detailed text comes from configuration.
            Assert.Equal(new object[] { 5u, 60001u, AlarmTime, 240u, "System error", configured.Detailed },
                         new object[] { alarm.SystemErrorCode, alarm.IdentificationNumberFile, alarm.Time, alarm.SupplyVoltage, alarm.Description.Short, alarm.Description.Detailed });
            // A different instance, so changes to the alarm's description object leave the
            // configured one as it was.
            Assert.NotSame(configured, alarm.Description);
            Assert.Equal(new object[] { Serial, 60001u, file.Name, RecordingFileState.NotAcknowledged, 5u },
                         new object[] { recording.DeviceSerialNumber, recording.IdentificationNumber, recording.FileName, recording.FileStatus, recording.Alarm.Single().SystemErrorCode });
            Assert.NotSame(configured, recording.Alarm.Single().Description);

            // A system error code of 0 means no error: no alarms, and a recording whose Alarm list
            // is empty rather than null.
            var noError = Write("4711_60002.bin", w => Header(w, "4711_60002.bin", 0, 1, AlarmSeconds, 0, 77));
            Assert.Empty(DeviceFileParser.GetAlarmInfo(noError));
            Assert.Empty(((ErrorRecording)DeviceFileParser.ParseRecording(noError)).Alarm);
        }

        [Fact]
        public void DeviceAlarmsOfASessionAreMergedAndSortedByFileId()
        {
            const uint serial = 90417;
            // This serial appears nowhere else in these tests, so only the two files written here
            // sit in its alarm folder.
            string folder = PathSettings.GetSessionFolder(serial, AdsSessionFolder.AlarmRecordings);
            Directory.CreateDirectory(folder);
            // Write keeps these rooted paths as they are, because Path.Combine returns a rooted
            // second argument unchanged.
            Write(Path.Combine(folder, "90417_60005.bin"), w => Header(w, "90417_60005.bin", 0, 1, AlarmSeconds, 2, 0));
            Write(Path.Combine(folder, "90417_30005.bin"), w => { Header(w, "90417_30005.bin", 0, 1, AlarmSeconds, 6, 0); w.Write(Filler(80)); });

            // Mask 6 in the alarm file gives error codes 1 and 2 from file 30005. The system error
            // file adds system code 2 from 60005, making three alarms in file id order.
            var alarms = Await<List<Alarm>>(done => AsyncDeviceFileParser.GetDeviceAlarms(serial, done));

            Assert.Equal(new[] { 30005u, 30005u, 60005u }, alarms.Select(a => a.IdentificationNumberFile));
            // Each alarm is written as ErrorCode:SystemErrorCode. Sorting the strings makes the
            // check independent of the order within one file.
            Assert.Equal(new[] { "0:2", "1:0", "2:0" }, alarms.Select(a => a.ErrorCode + ":" + a.SystemErrorCode).OrderBy(c => c));
        }

        [Fact]
        public void DeviceLogMapsEachChecksumToItsFileName()
        {
            // Each line is a 32-character checksum, one or two spaces, then a file name, ended by
            // CRLF or LF, with an empty line in between. The last line repeats the first checksum.
            var file = Write("4711_100000.bin", w => w.Write(Encoding.ASCII.GetBytes(
                "0123456789abcdef0123456789abcdef 4711_30001.bin\r\nfedcba9876543210fedcba9876543210  4711_10000.bin\r\n\r\n" +
                "0123456789abcdef0123456789abcdef 4711_30002.bin\n")));

            var log = Await<DeviceLog>(done => AsyncDeviceFileParser.ParseDeviceLog(file, done));

            // The synchronous and asynchronous parsers must build equal maps.
            Assert.Equal(log.Files, DeviceFileParser.ParseDeviceLog(file).Files);
            // Two entries and not three: the repeated checksum keeps only the later file name, and
            // the empty line adds nothing.
            Assert.Equal(2, log.Files.Count);
            Assert.Equal("4711_10000.bin", log.Files["fedcba9876543210fedcba9876543210"]);
            Assert.Equal("4711_30002.bin", log.Files["0123456789abcdef0123456789abcdef"]);
        }

        [Fact]
        public void AnAsyncParseOfAMissingLogOrOfALogAsRecordingCallsBackWithNull()
        {
            // No test writes this path, so the file does not exist.
            var missing = new FileInfo(Path.Combine(TestEnvironment.DataRoot, "DeviceFileTests", "4711_100003.bin"));

            Assert.Null(Await<DeviceLog>(done => AsyncDeviceFileParser.ParseDeviceLog(missing, done)));
            // The 100002 id names a log file, so the recording parser reports null through the
            // callback instead of a recording.
            Assert.Null(Await<Recording>(done => AsyncDeviceFileParser.ParseRecording(Write("4711_100002.bin", w => w.Write(Filler(30))), done)));
        }

        [Fact]
        public void ASingleLightUnitCurrentSampleTakesItsMeanAsMinimum()
        {
            var luc = new ParameterData(Parameter.LightUnitCurrent);
            // Values go in the order max, mean, min: 9, 5 and a minimum of 0.
            ParsingHelper.SetSample(luc, AlarmTime, 9, 5, 0);

            ParsingHelper.FinishedBuilding(luc);

            // After finishing, the light unit current keeps 9 and 5, but its minimum of 0 is
            // replaced by the mean, 5.
            Assert.Equal(new[] { 9.0, 5.0, 5.0 }, new[] { luc.Max, luc.Mean, luc.Min });
        }

        [Fact]
        public void AnAlarmFileWithoutSamplesGivesARecordingWhoseParametersHaveNoValues()
        {
            var file = Write("4711_30005.bin", w => { Header(w, "4711_30005.bin", 0, 1, AlarmSeconds, 1, 0); w.Write(Filler(80)); });

            // The parse runs with a plain Device as ApplicationState.DisplayDevice, and the
            // previous value is put back afterwards.
            var displayDevice = ApplicationState.DisplayDevice;
            ApplicationState.DisplayDevice = new Device();
            var recording = DeviceFileParser.ParseRecording(file);
            ApplicationState.DisplayDevice = displayDevice;

            // With no samples, every parameter's max, mean and min are NaN.
            Assert.All(recording.Parameters.Values, p => Assert.Equal(new[] { double.NaN, double.NaN, double.NaN }, new[] { p.Max, p.Mean, p.Min }));
        }

        [Theory]
        [InlineData("4711_10000.csv", ";;{0};;;{1};;{2};;;;", "Date (yyyy-mm-dd);Time;Max;Mean;;Mean;;Min;Max;Mean;", ";4;3;;50;;22;24;23;")]
        [InlineData("4711_40001.csv", ";;{0};;;{1};;;;{2};;;;", "Date (yyyy-mm-dd);Time;Max;Mean;;Min;Max;Mean;;Min;Max;Mean;", ";4;3;;40;60;50;;22;24;23;")]
        public void ExportWritesOneColumnBlockPerShownParameterInTheLayoutOfTheFileType(string name, string names, string columns, string row)
        {
            // Four parameters get one sample each. The export layout decides which of them get a
            // column block and which of max, mean and min that block shows.
            var recording = new Recording();
            foreach (var p in new[] { Parameter.Vibration, Parameter.Frequency, Parameter.LightUnitCurrent, Parameter.SupplyVoltage })
                recording.Parameters.Add(p, new ParameterData(p));
            var time = new DateTime(2024, 3, 5, 12, 0, 0);
            ParsingHelper.SetSample(recording.Parameters[Parameter.Vibration], time, 4, 3, 3);
            ParsingHelper.SetSample(recording.Parameters[Parameter.Frequency], time, 60, 50, 40);
            ParsingHelper.SetSample(recording.Parameters[Parameter.LightUnitCurrent], time, 9, 8, 7);
            ParsingHelper.SetSample(recording.Parameters[Parameter.SupplyVoltage], time, 24, 23, 22);
            // An empty file with the right name, since only the name differs between the two
            // layouts.
            var file = Write(name, w => { });

            RecordingFileWriter.WriteToFile(recording, file);

            // The names row puts each shown parameter's name over the first column of its block.
            // Light unit current gets no block in either layout.
            names = string.Format(names, ParameterHelper.GetParameterName(Parameter.Vibration), ParameterHelper.GetParameterName(Parameter.Frequency), ParameterHelper.GetParameterName(Parameter.SupplyVoltage));
            // The data row starts with the date, month and day unpadded, and the time, then the
            // values in block order. For example, frequency shows only its mean 50 in one layout
            // and min, max and mean as 40;60;50 in the other.
            Assert.Equal(new[] { names, columns, "2024-3-5;12:00:00" + row }, File.ReadAllLines(file.FullName));
        }

        #region Helpers

        /// <summary>
        /// Writes a file (a bare name goes to this class's folder below the data root).
        /// </summary>
        private static FileInfo Write(string name, Action<BinaryWriter> content)
        {
            // Files land in one folder per test class, so different classes don't overwrite each
            // other's names.
            string dir = Path.Combine(TestEnvironment.DataRoot, "DeviceFileTests");
            Directory.CreateDirectory(dir);
            var file = new FileInfo(Path.Combine(dir, name));
            // FileInfo.Create overwrites an existing file, so reruns start from fresh content. The
            // writer is disposed before the FileInfo is returned, so the parser can open the file.
            using (var w = new BinaryWriter(file.Create()))
                content(w);
            return file;
        }

        /// <summary>
        /// The first 68 bytes of alarm, warning and system error files (serial and id from the
        /// name); the masks are the system error and process error codes in system error files.
        /// </summary>
        internal static void Header(BinaryWriter w, string name, ushort samples, ushort state, uint time, uint maskA, uint maskB)
        {
            // The serial is the number before the separator and the id is the one
            // GetIDFromFileName takes, so 4711_30001.bin writes 4711 and 30001; then two single
            // bytes.
            w.Write(uint.Parse(name.Split(FileDefinitions.SEPARATOR)[0])); w.Write((uint)FileDefinitions.GetIDFromFileName(name)); w.Write((byte)4); w.Write((byte)0);
            // Sample count and state word come next; the remaining bytes up to the interval are
            // written as the tests expect them.
            w.Write(samples); w.Write(state); w.Write((ushort)0xFFFF); w.Write((byte)5); w.Write(new byte[] { 0xFF, 0xFF, 0xFF });
            // Sample interval 1000, the alarm time, the two masks and then the frequency value the
            // first test expects back.
            w.Write(1000u); w.Write(time); w.Write(maskA); w.Write(maskB); w.Write(0x80000032u);
            w.Write((ushort)1024); w.Write((ushort)7); w.Write((short)-12); w.Write((short)33); w.Write((ushort)140); w.Write((ushort)240);
            // The last 16 bytes are a 64-bit revolution count and two durations in seconds, 3600
            // and 7200, which read back as one and two hours; with the lines above, 68 bytes in
            // all.
            w.Write(123456789012UL); w.Write(3600u); w.Write(7200u);
        }

        /// <summary>
        /// Bytes that give neither a plausible time nor a signature if read as the acknowledge block.
        /// </summary>
        private static byte[] Filler(int count)
        {
            return Enumerable.Repeat((byte)0xEE, count).ToArray();
        }

        private static void AckBlock(BinaryWriter w, uint time, string signature)
        {
            // Four bytes of time, then the signature padded with NUL to 20 ASCII bytes, 24 bytes
            // in all. The padding is why readers trim '\0'.
            w.Write(time);
            w.Write(Encoding.ASCII.GetBytes(signature.PadRight(20, '\0')));
        }

        private static T Await<T>(Action<FileParserCallback<T>> start)
        {
            // The callback completes the task, possibly on another thread, and a second call would
            // throw from SetResult. The 20-second wait makes a missing callback fail the test
            // instead of hanging it.
            var result = new TaskCompletionSource<T>();
            start(r => result.SetResult(r));
            Assert.True(result.Task.Wait(TimeSpan.FromSeconds(20)));
            return result.Task.Result;
        }

        #endregion
    }
}
