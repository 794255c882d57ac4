/*
 * Checks configuration loading and MIB parsing. The first test walks every signal of the shipped
 * device configuration and checks that each one bound to a MIB name got an OID under the
 * enterprises branch and a data type. It then checks that a built Device adds the instance suffix.
 * A theory writes small MIB modules in several import and declaration styles to a temporary file
 * and checks the OID the parser resolves, and the last test checks that a data root without a
 * sessions folder yields an empty session list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VelleLia.AdsDiagnostics.Core.Sessions;
using VelleLia.Common.Communication.Snmp.Mib;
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

            // Signals without a MibName carry no OID to check, so only the MIB-bound ones stay in
            // the list.
            signals.RemoveAll(s => s.MibName == null);
            Assert.NotEmpty(signals);
            Assert.All(signals, s =>
            {
                Assert.Matches(@"^1\.3\.6\.1\.4\.1(\.\d+)+$", s.SignalName);
                Assert.NotNull(s.DataType);
            });
            Assert.Equal("127.0.0.1", Config.Instance.DeviceIP);

            var device = new Device();
            // The Device appends the scalar instance index ".0" to the configured OID, so the two
            // names differ only by that suffix.
            Assert.Equal(Config.Instance.DeviceConfiguration.Data.SerialNumber.SignalName + ".0", device.Data.SerialNumber.SignalName);
        }

        [Theory]
        [InlineData("IMPORTS\n    OBJECT-TYPE, enterprises\n        FROM SNMPv2-SMI;", "adsData OBJECT IDENTIFIER ::= { ads 1 }", "Integer32")]
        [InlineData("IMPORTS enterprises, Integer32 FROM SNMPv2-SMI;", "adsData OBJECT-IDENTITY\n    ::= { ads 1 }", "Integer32")]
        [InlineData("IMPORTS OBJECT-TYPE, enterprises FROM SNMPv2-SMI;", "adsData OBJECT-IDENTITY\n    ::= { ads 1 }", "Integer32")]
        [InlineData("IMPORTS\n    OBJECT-TYPE, enterprises\n        FROM SNMPv2-SMI;", "adsData OBJECT-IDENTITY\n    ::= { ads 1 }", "OCTET STRING")]
        public void AMibGivesAnObjectBelowABranchItsOid(string imports, string branch, string syntax)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mib");
            // Worked resolution: ads is enterprises 99999, giving 1.3.6.1.4.1.99999; adsData adds
            // 1 and adsSerial adds 1 again, giving 1.3.6.1.4.1.99999.1.1 whichever import list,
            // branch form or SYNTAX the row uses.
            File.WriteAllText(path, "ADS-MIB DEFINITIONS ::= BEGIN\n" + imports + "\nads MODULE-IDENTITY\n    ::= { enterprises 99999 }\n" + branch
                + "\nadsSerial OBJECT-TYPE\n    SYNTAX " + syntax + "\n    MAX-ACCESS read-only\n    ::= { adsData 1 }\nEND\n");
            try
            {
                Assert.Equal("1.3.6.1.4.1.99999.1.1", new MibParser(path).GetOid("adsSerial"));
            }
            finally
            {
                // The temporary module is removed even when the assertion fails, since every run
                // creates a new file name.
                File.Delete(path);
            }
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
                // Restored in finally so that later tests, which share the process's current
                // directory, find the prepared data root again.
                Environment.CurrentDirectory = runDirectory;
            }
        }
    }
}
