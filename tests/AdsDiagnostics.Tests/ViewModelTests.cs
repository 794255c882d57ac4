/*
 * Drives view models the way bound views do: a command runs only after CanExecute allows it, and
 * properties are set as edited text. WithDisplayedDevice saves the connection flag, the displayed
 * device and the live device. It then shows the given device offline, runs the test and restores
 * all three, even if the test fails. Internal chart helpers are reached by reflection through
 * Accessory, by name, in the assembly that holds RecordingFile. Session tests check how
 * SessionViewModel entries follow SessionHandler.GetOrCreateSession.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelleLia.AdsDiagnostics.Core.Sessions;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Model;
using VelleLia.Common.Model.Files.Parsing;
using VelleLia.Common.Model.Files.Recordings.Data;
using VelleLia.Common.VisualComponents.Accessories;
using VelleLia.Common.VisualComponents.ViewModels;
using VelleLia.Common.VisualComponents.ViewModels.Accessories;
using VelleLia.Common.VisualComponents.ViewModels.DeviceSelection;
using VelleLia.Common.VisualComponents.ViewModels.Settings;
using Xunit;

namespace AdsDiagnostics.Tests
{
    /// <summary>
    /// The screen jobs of the view models that load under Mono, driven as their views drive them.
    /// Tests that change ApplicationState run in the "ApplicationState" collection and restore it.
    /// Jobs that end in a device call (saving levels, acknowledging, error report) need the device
    /// stand-in and are left to the end-to-end tests.
    /// </summary>
    [Collection("ApplicationState")]
    public class ViewModelTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so Prepare runs before each one.
        /// </summary>
        public ViewModelTests()
        {
            TestEnvironment.Prepare();
        }

        [Fact]
        public void WarningLevelsAreEditedValidatedAndCancelledThroughTheCommands()
        {
            var device = new Device();
            device.Data.CustomerEnabledAlarms.Value = 0xFFFFFFFF;
            device.Data.Vibration.CustomerAlarmLevelHigh.Value = 30;
            device.Data.Revolutions.CustomerAlarmLevelHigh.Value = 1;
            device.Data.Revolutions.CustomerAlarmLevelLow.Value = 5;

            WithDisplayedDevice(device, () =>
            {
                var vm = new WarningLevelsSettingsViewModel();
                // WithDisplayedDevice starts offline, so editing is not offered until the
                // connection flag is set.
                Assert.False(vm.EditCommand.CanExecute(null));
                ApplicationState.IsConnected = true;
                Run(vm.EditCommand);

                var high = vm.Vibration.CustomerAlarmLevelHigh;
                Assert.True(vm.EditMode && high.EditMode);
                Assert.Equal(30, high.EditedValue);
                // Revolutions combines both levels into one value with the high level in the upper
                // 32 bits and the low level in the lower 32 bits: 1 × 4294967296 + 5 = 4294967301.
                Assert.Equal(4294967301UL, vm.Revolutions.CustomerAlarmLevelEditedValue);

                // The letter O in place of a zero cannot be parsed, so the field reports an error
                // and saving is blocked.
                high.EditedValue = "3O";
                Assert.True(high.HasErrors);
                Assert.False(vm.SaveCommand.CanExecute(null));
                // Surrounding spaces are trimmed before parsing, and the valid value makes saving
                // possible again.
                high.EditedValue = " 45 ";
                Assert.Equal(45, high.EditedValue);
                Assert.True(vm.SaveCommand.CanExecute(null));
                // An empty text clears the edited value to null instead of raising an error.
                high.EditedValue = "";
                Assert.Null(high.EditedValue);

                var rev = vm.Revolutions;
                // 4294967302 = 1 × 4294967296 + 6, so the combined value is split back into high 1
                // and low 6, both as unsigned ints.
                rev.CustomerAlarmLevelEditedValue = "4294967302";
                Assert.Equal(new object[] { 1u, 6u }, new[] { rev.CustomerAlarmLevelHigh.EditedValue, rev.CustomerAlarmLevelLow.EditedValue });
                // A negative number is outside the unsigned range, so the error indexer returns a
                // message for the combined property and saving is blocked.
                rev.CustomerAlarmLevelEditedValue = "-1";
                Assert.NotNull(rev["CustomerAlarmLevelEditedValue"]);
                Assert.False(vm.SaveCommand.CanExecute(null));

                // Cancelling leaves edit mode on both the view model and its fields, and editing
                // is offered again because the device is still connected.
                Run(vm.CancelCommand);
                Assert.False(vm.EditMode || high.EditMode);
                Assert.True(vm.EditCommand.CanExecute(null));
            });
        }

        [Fact]
        public void TheEncoderLedShowsTheDisplayedDevicesStateOnlyWhileConnected()
        {
            var device = new Device();
            // The device stores the encoder state as the enum's int value.
            device.Data.EncoderStatus.Value = (int)EncoderState.FlashingRed;

            WithDisplayedDevice(device, () =>
            {
                var vm = new DeviceViewModel();
                // While disconnected, the view model shows Offline whatever the device reports,
                // and it follows the connection flag without being rebuilt.
                Assert.Equal(EncoderState.Offline, vm.EncoderState);
                ApplicationState.IsConnected = true;
                Assert.Equal(EncoderState.FlashingRed, vm.EncoderState);
                ApplicationState.IsConnected = false;
                Assert.Equal(EncoderState.Offline, vm.EncoderState);
            });
        }

        [Fact]
        public void TheVelleLiaTabsCommandsFollowTheConnectionBeforeTheViewReadsThemAll()
        {
            WithDisplayedDevice(new Device(), () =>
            {
                var command = new VelleLiaSettingsViewModel().GetErrorLogfileCommand;
                int raised = 0;
                // Counts CanExecuteChanged raises so the test can check that the command announces
                // the connection change once.
                command.CanExecuteChanged += (s, e) => raised++;
                Assert.False(command.CanExecute(null));

                ApplicationState.IsConnected = true;

                // Exactly one raise, and CanExecute is already true when it arrives, so a view
                // re-reading the command sees the new state.
                Assert.Equal(1, raised);
                Assert.True(command.CanExecute(null));
            });
        }

        [Fact]
        public void AListedDeviceTakesTheLabelOfASessionCreatedAgainForItsSerialNumberUntilDisposed()
        {
            // Two listed entries with different serial numbers, so only the matching entry should
            // change.
            var entry = new SessionViewModel(new DeviceState { SerialNumber = 90001, CustomerLabel = "Old" });
            var other = new SessionViewModel(new DeviceState { SerialNumber = 90002, CustomerLabel = "Other" });
            var changed = new List<string>();
            entry.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Creating a session again for serial 90001 pushes its new label to the listed entry
            // with that serial and raises CustomerLabel, while the entry for 90002 keeps its
            // label.
            SessionHandler.GetOrCreateSession(new DeviceState { SerialNumber = 90001, CustomerLabel = "New" });
            Assert.Equal(new[] { "New", "Other" }, new[] { entry.CustomerLabel, other.CustomerLabel });
            Assert.Contains("CustomerLabel", changed);

            // After Dispose the entry no longer follows new sessions for its serial number and
            // keeps its last label.
            entry.Dispose();
            SessionHandler.GetOrCreateSession(new DeviceState { SerialNumber = 90001, CustomerLabel = "Newer" });
            Assert.Equal("New", entry.CustomerLabel);
        }

        [Fact]
        public void AChartIsClearedForNoParameterOrOneWithoutSamplesBeforeTheViewPassesItsAxis()
        {
            // Passing true lets Activator use a non-public parameterless constructor of the
            // internal type.
            object builder = Activator.CreateInstance(Accessory("ChartBuilder"), true);
            var build = builder.GetType().GetMethod("BuildChartData");
            var file = new RecordingFile(new FileInfo("1234_10000.bin"));

            // The third argument is the axis the view would pass. With no parameter, the builder
            // returns null before it reaches the axis.
            Assert.Null(build.Invoke(builder, new object[] { file, null, null }));
            // A parameter that has no samples also gives null before the axis is used.
            Assert.Null(build.Invoke(builder, new object[] { file, new ParameterData(Parameter.Vibration), null }));
        }

        [Fact]
        public void SamplesFromAStartAfterTheFirstSampleAreAggregatedIntoBucketsOfThatRange()
        {
            var time = new DateTime(2024, 1, 1);
            // 100 samples one second apart, from time to time + 99 s.
            var samples = Enumerable.Range(0, 100).ToDictionary(i => time.AddSeconds(i), i => new Sample(i + 1, i, i - 1));

            // AggregateSamples is static, so it is invoked with a null target. Its arguments are
            // the samples, 10, a start of 50 s, an end of 99 s and a step of one second.
            var buckets = (IDictionary)Accessory("SampleAggregator").GetMethod("AggregateSamples")
                .Invoke(null, new object[] { samples, 10, time.AddSeconds(50), time.AddSeconds(99), TimeSpan.FromSeconds(1) });

            // With these arguments the test expects 11 buckets, and no bucket key before the
            // start, so earlier samples are left out.
            Assert.Equal(11, buckets.Count);
            Assert.All(buckets.Keys.Cast<DateTime>(), t => Assert.True(t >= time.AddSeconds(50)));
        }

        /// <summary>
        /// A command runs only when it can, as a bound button runs it.
        /// </summary>
        internal static void Run(System.Windows.Input.ICommand command)
        {
            // A disabled command fails the test here instead of running, as a disabled button
            // cannot be clicked.
            Assert.True(command.CanExecute(null));
            command.Execute(null);
        }

        /// <summary>
        /// An internal chart helper of the view models' library.
        /// </summary>
        private static Type Accessory(string name)
        {
            // The helpers are internal, so they are looked up by full name in the assembly that
            // holds RecordingFile.
            return typeof(RecordingFile).Assembly.GetType("VelleLia.Common.VisualComponents.ViewModels.Accessories." + name);
        }

        /// <summary>
        /// Shows the live device offline, runs the test and restores the previous state.
        /// </summary>
        private static void WithDisplayedDevice(Device device, Action test)
        {
            // All three values are captured before anything changes so the finally block can put
            // them back.
            var displayDevice = ApplicationState.DisplayDevice;
            var liveDevice = ApplicationState.Device;
            bool connected = ApplicationState.IsConnected;
            try
            {
                // Going offline before swapping the device makes each test start disconnected,
                // whatever an earlier test left behind.
                ApplicationState.IsConnected = false;
                ApplicationState.DisplayDevice = device;
                test();
            }
            finally
            {
                ApplicationState.IsConnected = connected;
                ApplicationState.DisplayDevice = displayDevice;
                // Device is restored even though this method never sets it, which undoes any
                // change made during the test.
                ApplicationState.Device = liveDevice;
            }
        }
    }
}
