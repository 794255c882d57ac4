using System;
using System.Collections.Generic;
using System.IO;
using VelleLia.AdsDiagnostics.Core.Sessions;
using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.ConfigurationObjects;
using VelleLia.Common.Configuration.Helpers;
using VelleLia.Common.Model;
using Xunit;

namespace AdsDiagnostics.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void ShippedConfigurationGivesEverySignalItsOidAndTypeAndBuildsTheDevice()
        {
            TestEnvironment.Prepare();

            var signals = new List<SignalConfiguration>();
            PropertyHelper.GetSignalConfigurations(Config.Instance.DeviceConfiguration, signals);

            signals.RemoveAll(s => s.MibName == null);
            Assert.NotEmpty(signals);
            Assert.All(signals, s =>
            {
                Assert.Matches(@"^1\.3\.6\.1\.4\.1(\.\d+)+$", s.SignalName);
                Assert.NotNull(s.DataType);
            });
            Assert.Equal("127.0.0.1", Config.Instance.DeviceIP);

            var device = new Device();
            Assert.Equal(Config.Instance.DeviceConfiguration.Data.SerialNumber.SignalName + ".0", device.Data.SerialNumber.SignalName);
        }

        [Fact]
        public void ANewInstallWithoutASessionsFolderListsNoSessions()
        {
            TestEnvironment.Prepare();
            string runDirectory = Environment.CurrentDirectory;
            // Another current directory gives a new data root, which holds nothing yet.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(runDirectory, "newinstall")).FullName;
            try
            {
                Assert.Empty(SessionHandler.ReadSessions());
            }
            finally
            {
                Environment.CurrentDirectory = runDirectory;
            }
        }
    }
}
