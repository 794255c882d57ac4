/*
 * Runs the program's online core against DeviceStandIn, an SNMP device served from a local folder,
 * and drives it end to end. The tests cover connection and polling, file fetches on connect and on
 * trap announcements, acknowledgement, signal writes, recording slots, remote update, the system
 * report, setting the clock, session saving, and stopping and starting. OnlineFixture builds one
 * connected application that all tests of the class share, so each test first waits for a
 * connection, and tests that disconnect or move the listening address restore that state before
 * they return. The helpers poll conditions against a deadline and talk to the device directly over
 * SNMP v2, reading or setting values by MIB name.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AdsDeviceStandIn;
using Quavono.General.Events;
using SnmpSharpNet;
using VelleLia.AdsDiagnostics.Core;
using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.AdsDiagnostics.Core.Sessions;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Communication.ValueConversion;
using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.Paths;
using VelleLia.Common.Model;
using VelleLia.Common.Model.Files;
using VelleLia.Common.Model.Files.Parsing;
using VelleLia.Common.VisualComponents.ViewModels.Settings;
using Xunit;

namespace AdsDiagnostics.Tests
{
    /// <summary>
    /// The program's core as OnlineApplication joins it, against the device stand-in on 127.0.0.1.
    /// </summary>
    public sealed class OnlineFixture : IDisposable
    {
        /// <summary>
        /// The serial of the device's files, which the handshake test asserts the program reads;
        /// its session folders are what the tests inspect.
        /// </summary>
        public const uint Serial = 1234;
        public readonly DeviceStandIn Device;
        public readonly OnlineApplication Application;
        /// <summary>
        /// Counted with Interlocked because the FileTransferError event may be raised off the test
        /// thread while tests read the field.
        /// </summary>
        public int FileTransferErrors;

        public OnlineFixture()
        {
            string configuration = Path.Combine(TestEnvironment.DataRoot, "Configuration");
            string folder = Path.Combine(Environment.CurrentDirectory, "device");
            Directory.CreateDirectory(folder);
            // Written before the device starts, so alarm file 30001, with bit 1 set for error code
            // 1, is already there on the first connect.
            DeviceJobTests.WriteAlarmFile(Path.Combine(folder, Serial + "_30001.bin"), 30001, 0x2);

            // DeviceStandIn serves that folder on DevicePort, using the configuration, the MIB and
            // a values file from the test output folder.
            Device = new DeviceStandIn(TestEnvironment.DevicePort, folder, Path.Combine(configuration, "configuration.xml"),
                Path.Combine(configuration, "ADS-1.5.8.1.mib"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "values.txt"));
            Device.Start();

            // The program's constructor gives this thread a dispatcher, which Mono's cannot invoke:
            // the core runs with null dispatchers and is started from a thread that has none.
            Application = new OnlineApplication();
            DeviceCommunicator.Instance.Dispatcher = null;
            FileHandler.Instance.Dispatcher = null;
            FileHandler.Instance.FileTransferError += (s, e) => Interlocked.Increment(ref FileTransferErrors);
            // Start runs on a new thread, which has no dispatcher, and is joined so that it has
            // returned before the connection wait.
            var start = new Thread(Application.Start);
            start.Start();
            start.Join();
            DeviceJobTests.WaitFor(() => ApplicationState.IsConnected, 20);
        }

        public void Dispose()
        {
            Application.Stop();
            Device.Stop();
        }
    }

    /// <summary>
    /// Tests in one xUnit collection never run in parallel, and these share ApplicationState and
    /// the single connection.
    /// </summary>
    [Collection("ApplicationState")]
    public class DeviceJobTests : IClassFixture<OnlineFixture>
    {
        private const uint Serial = OnlineFixture.Serial;
        private readonly OnlineFixture _online;

        public DeviceJobTests(OnlineFixture online)
        {
            _online = online;
            // A previous test may have left the program reconnecting, so each test starts from a
            // live connection.
            WaitFor(() => ApplicationState.IsConnected, 20);
        }

        [Fact]
        public void ConnectsThroughTheHandshakeReadsTheStaticDataAndPollsLiveValues()
        {
            // The handshake has written the program's address and trap port into the device, as
            // read back over SNMP.
            Assert.Equal("127.0.0.1", DeviceValue("masterIP"));
            Assert.Equal(TestEnvironment.TrapPort.ToString(), DeviceValue("masterPort"));
            Assert.Equal(Serial, ApplicationState.Device.Data.SerialNumber.Value);

            // A value changed on the device must reach the model through polling within 5 seconds.
            SetOnDevice("vibrationActual", new Integer32(321));
            WaitFor(() => ApplicationState.Device.Data.Vibration.Actual.Value == 321, 5);
        }

        [Fact]
        public void OnConnectTheLogsAndTheListedFilesAreFetchedAndTheChecksAndTrapTestPass()
        {
            // Log file 100000 and alarm file 30001 must appear in this serial's session folders.
            WaitFor(() => File.Exists(SessionFile(AdsSessionFolder.Log, "_100000.bin")), 20);
            WaitFor(() => File.Exists(SessionFile(AdsSessionFolder.AlarmRecordings, "_30001.bin")), 20);
            // The test also waits for at least one counted transfer error.
            WaitFor(() => _online.FileTransferErrors > 0, 20);

            // The MIB version matches the ADS-1.5.8.1.mib file given to the device, and neither
            // mismatch error was raised.
            Assert.Equal("1.5.8.1", ApplicationState.Device.ManufacturerParameters.MibFileVersion.Value);
            Assert.DoesNotContain(ConnectionErrorState.ConnectionErrors, e => e.ConnectionError == ConnectionError.MibFileMismatch || e.ConnectionError == ConnectionError.VersionMismatch);
        }

        [Fact]
        public void AnAnnouncedAlarmFileIsFetchedAndItsAlarmsListedNewestFirstAndReadBackAfterARestart()
        {
            // Garbage and a message of unknown version on the trap port are dropped; the announcement is still received.
            using (var udp = new UdpClient())
                foreach (byte[] datagram in new[] { new byte[] { 1, 2, 3 }, new byte[] { 0x30, 0x03, 0x02, 0x01, 0x05 } })
                    udp.Send(datagram, datagram.Length, "127.0.0.1", TestEnvironment.TrapPort);
            // Mask 0x5 sets bits 0 and 2, so file 30002 yields two alarms, error codes 0 and 2.
            WriteAlarmFile(Path.Combine(_online.Device.Folder, Serial + "_30002.bin"), 30002, 0x5);
            _online.Device.Announce(Serial + "_30002.bin");

            // The alarm list must hold both of them and stay ordered by descending ID.
            WaitFor(() => ApplicationState.Alarms.Count(a => a.IdentificationNumberFile == 30002) == 2
                && ApplicationState.Alarms.OrderByDescending(a => a.ID).Select(a => a.ID).SequenceEqual(ApplicationState.Alarms.Select(a => a.ID)), 20);

            // Clearing the displayed device empties the list, and setting it back must bring the
            // two 30002 alarms back.
            ApplicationState.DisplayDevice = null;
            Assert.Empty(ApplicationState.Alarms);
            ApplicationState.DisplayDevice = ApplicationState.Device;
            WaitFor(() => ApplicationState.Alarms.Count(a => a.IdentificationNumberFile == 30002) == 2, 10);
        }

        [Fact]
        public void AnAlarmFileThatCannotBeReadIsLoggedWithItsStackTraceAsATransferErrorAndTheProgramGoesOn()
        {
            string file = Path.Combine(_online.Device.Folder, Serial + "_30003.bin");
            // Thirty zero bytes that cannot be read as an alarm file.
            File.WriteAllBytes(file, new byte[30]);
            // The baseline is taken before the announcement, since earlier tests have already
            // counted errors.
            int errors = _online.FileTransferErrors;
            _online.Device.Announce(Path.GetFileName(file));

            // The log must carry the stack frame of FileHandler.HandleFile, and the program keeps
            // running for the later tests.
            WaitFor(() => _online.FileTransferErrors > errors && Log().Contains("at VelleLia.AdsDiagnostics.Core.FileHandler.HandleFile"), 20);
            // Removed so the unreadable file is no longer in the device's folder for later tests.
            File.Delete(file);
        }

        [Fact]
        public void AcknowledgingAnAlarmMarksItsFileOnTheDevice()
        {
            // Alarm 30001 comes from the file the fixture wrote.
            WaitFor(() => ApplicationState.Alarms.Any(a => a.IdentificationNumberFile == 30001), 20);
            Alarm alarm = ApplicationState.Alarms.First(a => a.IdentificationNumberFile == 30001);

            AsyncDeviceCommunicator.AcknowledgeAlarm(alarm, "Tester");

            // The device announces the marked file; the program fetches it and reads the new state.
            WaitFor(() => ApplicationState.Alarms.Any(a => a.IdentificationNumberFile == 30001 && a.RecordingFileState == RecordingFileState.Acknowledged), 20);
            var file = new FileInfo(Path.Combine(_online.Device.Folder, Serial + "_30001.bin"));
            // The device's own copy of the file now carries the acknowledged state.
            Assert.Equal(RecordingFileState.Acknowledged, file.ReadFileState());
            // The signature comes back NUL-padded to the block's 20 bytes, hence the trim.
            Assert.Equal("Tester", DeviceFileParser.GetAlarmInfo(file).First().AcknowledgeSignature.TrimEnd('\0'));
        }

        [Fact]
        public void EditedSignalsGoToTheDeviceInOneSetAndReadBackAndWriteAccessIsOpenedAndClosed()
        {
            // The customer warning levels as their settings screen saves them.
            var levels = new WarningLevelsSettingsViewModel();
            ViewModelTests.Run(levels.EditCommand);
            // The edited vibration high level, which the device holds as
            // vibrationCustomerAlarmLevelMax.
            levels.Vibration.CustomerAlarmLevelHigh.EditedValue = "450";
            ViewModelTests.Run(levels.SaveCommand);
            WaitFor(() => DeviceValue("vibrationCustomerAlarmLevelMax") == "450", 10);

            // Opening write access sets a non-empty password on the device; DisableWriting below
            // empties it again.
            DeviceCommunicator.EnableWriting();
            Assert.NotEqual("", DeviceValue("writeAccessPassword"));
            DeviceCommunicator.Instance.AddEditedSignal(ApplicationState.Device.Data.CustomerLabel, "Line 7");
            // The label alone forms a valid set and goes to the device.
            Assert.True(DeviceCommunicator.Instance.SendEditedSignals());
            // A time typed as unreadable text fails the whole set: the label edited with it is not sent either.
            DeviceCommunicator.Instance.AddEditedSignal(ApplicationState.Device.Data.CustomerLabel, "Line 8");
            DeviceCommunicator.Instance.AddEditedSignal(ApplicationState.Device.Recording.Slot1.StartTime, "tomorrow");
            Assert.False(DeviceCommunicator.Instance.SendEditedSignals());
            DeviceCommunicator.DisableWriting();

            Assert.Equal("", DeviceValue("writeAccessPassword"));
            ApplicationState.Device.Data.CustomerLabel.Value = "";
            DeviceCommunicator.Instance.UpdateStaticData();
            Assert.Equal("Line 7", ApplicationState.Device.Data.CustomerLabel.Value);
        }

        [Fact]
        public void ARecordingIsScheduledInAFreeSlotAndRemoved()
        {
            // As ScheduledRecordingsAnalysisViewModel sends it: the slot's data, then Active.
            DeviceCommunicator.Instance.UpdateRecordingSchedule();
            var slot = ApplicationState.Device.Recording.Slot1;
            // Slot1 must be free before it is scheduled.
            Assert.NotEqual(1, slot.Active.Value);
            // A window from an hour ago to an hour ahead in UTC, so it holds the current time.
            DeviceCommunicator.Instance.AddEditedSignal(slot.StartTime, DateTime.UtcNow.AddHours(-1));
            DeviceCommunicator.Instance.AddEditedSignal(slot.StopTime, DateTime.UtcNow.AddHours(1));
            DeviceCommunicator.Instance.AddEditedSignal(slot.SamplingInterval, 10u);
            DeviceCommunicator.Instance.AddEditedSignal(slot.Name, "Run 1");
            Assert.True(DeviceCommunicator.Instance.SendEditedSignals());
            // Active goes in a second set, after the slot's data has been accepted.
            DeviceCommunicator.Instance.AddEditedSignal(slot.Active, 1);
            Assert.True(DeviceCommunicator.Instance.SendEditedSignals());
            DeviceCommunicator.Instance.UpdateRecordingSchedule();
            // Rereading the schedule from the device returns the name that was sent.
            Assert.Equal("Run 1", slot.Name.Value);

            // As RecordingSlotViewModel removes it (its handlers call Dispatcher.Invoke, which Mono lacks).
            DeviceCommunicator.Instance.AddEditedSignal(slot.Active, 0);
            Assert.True(DeviceCommunicator.Instance.SendEditedSignals());
            // The device now holds 0 for the slot's Active signal.
            Assert.Equal("0", DeviceValue("recordingSlot1Active"));

            // RecordingSlotViewModel arms a TimeEvent for a slot's start ahead, also one past the timer's longest interval.
            new TimeEvent().AddTime(DateTime.Now.AddDays(30));
        }

        [Fact]
        public void ARemoteUpdateIsReadFromTheTftpRootAndItsStatusTrapsMoveTheUpdateStateOrAnErrorAbortsIt()
        {
            // A 1500-byte image in the program's TFTP root, which the device reads from.
            File.WriteAllBytes(Path.Combine(PathSettings.GetFolder(AdsFolder.FTP), "firmware.bin"), new byte[1500]);
            // Starts from a reset update state that is marked as updating.
            DeviceUpdateState.Reset();
            DeviceUpdateState.IsUpdating = true;

            DeviceCommunicator.Instance.SendRemoteUpdate("firmware.bin");
            // Status traps from the device advance CurrentStep until it reaches TOTAL_STEPS.
            WaitFor(() => DeviceUpdateState.CurrentStep == DeviceUpdateState.TOTAL_STEPS, 20);
            // The device restarts after the last step: the program sees it drop off, which ends the
            // update, and connects again.
            WaitFor(() => !DeviceUpdateState.IsUpdating, 20);
            WaitFor(() => ApplicationState.IsConnected, 20);

            // After a move to another local address, the device is told to read from that one.
            ListenOn("127.0.0.2");
            try
            {
                DeviceUpdateState.Reset();
                DeviceUpdateState.IsUpdating = true;
                // The file does not exist, so the device's error must end the update.
                DeviceCommunicator.Instance.SendRemoteUpdate("missing.bin");
                // The server address sent with the request follows the preferred local IP that
                // ListenOn set.
                Assert.Equal("127.0.0.2", DeviceValue("tftpServerIP"));
                WaitFor(() => !DeviceUpdateState.IsUpdating, 20);
            }
            finally
            {
                // Back on the first address, so later tests run against the usual listener.
                ListenOn("127.0.0.1");
            }
        }

        // As the settings screen changes the local address (the configured one, which is used): listen there, then connect again.
        private static void ListenOn(string address)
        {
            // The configured address is what later requests send, as the remote update test
            // checks.
            Config.Instance.PreferredLocalIP = address;
            // Started from a fresh thread, which has no dispatcher, and joined before
            // disconnecting.
            var listen = new Thread(() => DeviceCommunicator.ListenForMessages(new IPEndPoint(IPAddress.Parse(address), TestEnvironment.TrapPort)));
            listen.Start();
            listen.Join();
            // Disconnecting makes the program connect again, now from the new address.
            DeviceCommunicator.Instance.Disconnect();
            WaitFor(() => ApplicationState.IsConnected, 20);
        }

        [Fact]
        public void TheSystemReportIsBroughtIntoTheSession()
        {
            // As HelpViewModel does: the report is requested once the device has made it.
            SetOnDevice("systemReportExecute", new Integer32(1));
            // The device sets the execute flag back to 0 once the report is made.
            WaitFor(() => DeviceValue("systemReportExecute") == "0", 10);
            OnlineApplication.RequestSystemReport();

            // The report arrives as log file 100004 in the session's log folder.
            WaitFor(() => File.Exists(SessionFile(AdsSessionFolder.Log, "_100004.bin")), 20);
        }

        [Fact]
        public void SetTimePutsTheDeviceClockToThePcsUtcTimeAndClosesWriteAccessAgain()
        {
            // ActualTimeSet as yyMMwwddHHmmss: 2019-03-05 12:00 UTC.
            SetOnDevice("encoderActualTimeSet", new OctetString("19030305120000"));
            // The clock must first read more than a year behind, so the later check can only pass
            // after SetTime.
            WaitFor(() => DeviceClock() < DateTime.UtcNow.AddYears(-1), 10);

            ViewModelTests.Run(new VelleLiaSettingsViewModel().SetTimeCommand);
            // Within 5 seconds of the PC's UTC time, and with write access closed again.
            WaitFor(() => Math.Abs((DeviceClock() - DateTime.UtcNow).TotalSeconds) < 5 && DeviceValue("writeAccessPassword") == "", 10);
        }

        [Fact]
        public void TheDeviceGoingAwayIsADisconnectThatSavesTheSessionWhichIsListedAndDeleted()
        {
            // The session state file must already exist, and its write time is the baseline.
            var state = new FileInfo(PathSettings.GetSessionStateFile(Serial));
            Assert.True(state.Exists);
            DateTime created = state.LastWriteTimeUtc;
            // Waiting just over a second makes a later write carry a newer timestamp even on file
            // systems with one-second resolution.
            Thread.Sleep(1100);

            // The device stopping is seen as a disconnect, which must rewrite the state file.
            _online.Device.Stop();
            WaitFor(() => !ApplicationState.IsConnected, 20);
            state.Refresh();
            Assert.True(state.LastWriteTimeUtc > created);
            _online.Device.Start();
            WaitFor(() => ApplicationState.IsConnected, 20);

            // The saved session is listed under this serial.
            Assert.Contains(SessionHandler.ReadSessions(), s => s.DeviceState.SerialNumber == Serial);

            Directory.CreateDirectory(PathSettings.GetSessionFolder(4321, AdsSessionFolder.Root));
            // Copying the state file under serial 4321 gives a second session that can be deleted
            // without touching the live one.
            File.Copy(PathSettings.GetSessionStateFile(Serial), PathSettings.GetSessionStateFile(4321));
            SessionHandler.DeleteSession(4321);
            // Deleting removes the whole session folder.
            Assert.False(Directory.Exists(PathSettings.GetSessionFolder(4321, AdsSessionFolder.Root)));
        }

        [Fact]
        public void StoppingWhileATickIsConnectingEndsThePollingAndStartingAgainResumesIt()
        {
            var entered = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            // Blocks the connected notification until released, so a tick is held inside its
            // connect step.
            EventHandler<ConnectionStatusChangedEventArgs> slow = (s, e) => { if (e.IsConnected) { entered.Set(); release.Wait(); } };
            DeviceCommunicator.Instance.ConnectionStatusChanged += slow;
            // Dropping the connection makes the next tick reconnect and reach the blocked handler.
            DeviceCommunicator.Instance.Disconnect();
            Assert.True(entered.Wait(TimeSpan.FromSeconds(20)));

            // Stop stops the timer, then waits for the tick that holds the connection.
            var stop = new Thread(_online.Application.Stop);
            stop.Start();
            // Half a second lets Stop reach its wait on the held tick before that tick is
            // released.
            Thread.Sleep(500);
            // Unsubscribed before the release, so the restart below does not block again.
            DeviceCommunicator.Instance.ConnectionStatusChanged -= slow;
            release.Set();
            stop.Join();
            // Three seconds without reconnecting show that the polling timer has stopped.
            Thread.Sleep(3000);
            Assert.False(DeviceCommunicator.Instance.IsConnected);

            // Restarted the way the fixture starts it, so later tests find a connection.
            var start = new Thread(_online.Application.Start);
            start.Start();
            start.Join();
            WaitFor(() => ApplicationState.IsConnected, 20);
        }

        internal static void WriteAlarmFile(string path, uint id, uint errorBits)
        {
            using (var w = new BinaryWriter(File.Create(path)))
            {
                // The header time is offset by the id, so each file gets its own alarm time. No
                // samples are announced, and 80 zero bytes follow.
                DeviceFileTests.Header(w, Path.GetFileName(path), 0, 1, 700000000u + id, errorBits, 0);
                w.Write(new byte[80]);
            }
        }

        internal static void WaitFor(Func<bool> condition, int seconds)
        {
            // Polls every 100 ms and fails at the first false check made after the deadline, so
            // the condition gets one more try after the last sleep.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Holds(condition))
            {
                Assert.True(DateTime.Now < end, "Timed out");
                Thread.Sleep(100);
            }
        }

        // Without a dispatcher the program changes the alarm list on a worker thread while the condition reads it, or
        // writes its log while the condition reads that: try again.
        private static bool Holds(Func<bool> condition)
        {
            try
            {
                // Other exceptions propagate and fail the test at once.
                return condition();
            }
            catch (Exception e) when (e is InvalidOperationException || e is IOException)
            {
                return false;
            }
        }

        // The program's log, which it holds open while writing a line.
        internal static string Log()
        {
            // A read that collides with the program's write throws IOException, which Holds turns
            // into another try when called through WaitFor.
            return File.ReadAllText(Path.Combine(PathSettings.GetFolder(AdsFolder.Logs), "default.log"));
        }

        private static string SessionFile(AdsSessionFolder folder, string suffix)
        {
            return Path.Combine(PathSettings.GetSessionFolder(Serial, folder), Serial + suffix);
        }

        private static SimpleSnmp DeviceClient()
        {
            // An SNMP v2 client for the device, using the configured community.
            return new SimpleSnmp("127.0.0.1", TestEnvironment.DevicePort, Config.Instance.Community);
        }

        private static Oid OidOf(string mibName)
        {
            var signals = new System.Collections.Generic.List<VelleLia.Common.Configuration.ConfigurationObjects.SignalConfiguration>();
            VelleLia.Common.Configuration.Helpers.PropertyHelper.GetSignalConfigurations(Config.Instance.DeviceConfiguration, signals);
            // The first configured signal with that MIB name, addressed by its OID with the
            // instance index.
            return new Oid(signals.First(s => s.MibName == mibName).SignalNameWithIndex);
        }

        private static string DeviceValue(string mibName)
        {
            var pdu = new Pdu(new VbCollection()) { Type = PduType.Get };
            pdu.VbList.Add(new Vb(OidOf(mibName), new Null()));
            // A single-variable Get whose value comes back as text, so callers compare numbers as
            // strings such as "450" or "0".
            return DeviceClient().Get(SnmpVersion.Ver2, pdu).Values.Single().ToString();
        }

        private static DateTime DeviceClock()
        {
            // encoderActualTime is read as an unsigned count and converted by
            // ValueConverter.UIntToDateTime.
            return ValueConverter.UIntToDateTime(uint.Parse(DeviceValue("encoderActualTime")));
        }

        private static void SetOnDevice(string mibName, AsnType value)
        {
            var pdu = new Pdu(new VbCollection()) { Type = PduType.Set };
            pdu.VbList.Add(new Vb(OidOf(mibName), value));
            // The device must answer the set, or the test fails.
            Assert.NotNull(DeviceClient().Set(SnmpVersion.Ver2, pdu));
        }
    }
}
