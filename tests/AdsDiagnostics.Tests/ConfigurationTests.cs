using System.Collections.Generic;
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
            Assert.NotNull(TestEnvironment.DataRoot);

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
    }
}
