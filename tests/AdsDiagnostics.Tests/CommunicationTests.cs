/*
 * Checks three paths of the communication layer against a freshly prepared environment. The first
 * turns an SNMP string value into an IP address signal, the second maps a device signal back to
 * its property and to its configured name, and the third sends a device error message that must
 * end up in the program's log. Each test calls TestEnvironment.Prepare before it builds a Device
 * or reads Config.Instance.
 */
using System;
using System.Collections.Generic;
using System.Net;
using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Communication.Snmp.SignalImplementations;
using VelleLia.Common.Configuration;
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

            // Each zero-padded octet is read as decimal, so 010 must come out as 10 and not as an
            // octal value.
            Assert.Equal(IPAddress.Parse("192.168.1.10"), device.CommunicationInterface.MasterIP.Value);
        }

        [Fact]
        public void ADeviceSignalIsFoundInItsGroupAndByItsName()
        {
            TestEnvironment.Prepare();
            var device = new Device();

            Assert.Equal("SubnetMask", SignalHelper.GetProperty(device.CommunicationInterface.SubnetMask, device).Name);
            // Slot2 sits one group deeper than the communication signals, so this lookup has to
            // descend through Recording as well.
            Assert.Equal("Name", SignalHelper.GetProperty(device.Recording.Slot2.Name, device).Name);
            Assert.Same(device.CommunicationInterface.MasterIP,
                SignalHelper.GetConfiguredSignalsDictionary(device, true)[device.CommunicationInterface.MasterIP.SignalName]);
        }

        [Fact]
        public void ADeviceErrorInAnUnconfiguredFunctionIsLoggedWithTheFunctionsNumber()
        {
            TestEnvironment.Prepare();
            var error = Config.Instance.DeviceConfiguration.Error;

            // Error code 2 arrives together with function 99, which matches no configured
            // function, so the log can only name the function by its number.
            DeviceMessageHandler.HandleMessage(new List<ISignalUpdate>
            {
                new SignalValueUpdate<uint>(0, DateTime.Now, error.ErrorCode.SignalName) { Value = 2 },
                new SignalValueUpdate<uint>(0, DateTime.Now, error.Function.SignalName) { Value = 99 }
            });

            // The log is polled rather than checked at once, since the line may be written after
            // HandleMessage returns.
            DeviceJobTests.WaitFor(() => DeviceJobTests.Log().Contains("Device error in function [Function code (99): File missing]"), 5);
        }
    }
}
