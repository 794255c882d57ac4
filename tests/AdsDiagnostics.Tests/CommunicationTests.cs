using System.Net;
using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Model;
using VelleLia.Common.Model.Helpers;
using Xunit;

namespace AdsDiagnostics.Tests
{
    public class CommunicationTests
    {
        [Fact]
        public void AnEchoedZeroPaddedAddressKeepsItsDecimalParts()
        {
            TestEnvironment.Prepare();
            var device = new Device();

            SignalUpdater.UpdateSignal(device.CommunicationInterface.MasterIP,
                new VelleLia.Common.Communication.Snmp.SignalImplementations.SignalValue<string>(null, "192.168.001.010"));

            Assert.Equal(IPAddress.Parse("192.168.1.10"), device.CommunicationInterface.MasterIP.Value);
        }

        [Fact]
        public void ADeviceSignalIsFoundInItsGroupAndByItsName()
        {
            TestEnvironment.Prepare();
            var device = new Device();

            Assert.Equal("SubnetMask", SignalHelper.GetProperty(device.CommunicationInterface.SubnetMask, device).Name);
            Assert.Equal("Name", SignalHelper.GetProperty(device.Recording.Slot2.Name, device).Name);
            Assert.Same(device.CommunicationInterface.MasterIP,
                SignalHelper.GetConfiguredSignalsDictionary(device, true)[device.CommunicationInterface.MasterIP.SignalName]);
        }
    }
}
