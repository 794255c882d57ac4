using System;
using System.IO;
using System.Text.RegularExpressions;

// The tests share the program's static state (configuration, application state, the device stand-in's ports).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AdsDiagnostics.Tests
{
    /// <summary>
    /// The data root of the whole test run, below a temporary current directory, holding the
    /// shipped configuration.xml with test ports, and the MIB. On Linux the data root is a folder
    /// literally named after the Windows path, below the current directory.
    /// </summary>
    public static class TestEnvironment
    {
        public const int DevicePort = 16161, TrapPort = 16162, TftpPort = 16969;

        private static readonly object _lock = new object();
        private static string _dataRoot;

        public static string DataRoot
        {
            get
            {
                Prepare();
                return _dataRoot;
            }
        }

        /// <summary>
        /// Makes the data root once; tests that run the program's code call it first.
        /// </summary>
        public static void Prepare()
        {
            lock (_lock)
            {
                if (_dataRoot == null)
                {
                    string dir = Path.Combine(Path.GetTempPath(), "adstests" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(dir);
                    Environment.CurrentDirectory = dir;
                    string root = Path.Combine(dir, @"C:\Users\Public\Documents\Dorbetec & Draravo\ADS Online");
                    string config = Path.Combine(root, "Configuration");
                    Directory.CreateDirectory(config);
                    string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration");
                    File.Copy(Path.Combine(source, "ADS-1.5.8.1.mib"), Path.Combine(config, "ADS-1.5.8.1.mib"));
                    string xml = File.ReadAllText(Path.Combine(source, "configuration.xml"));
                    xml = Regex.Replace(xml, "<DevicePort>\\d+</DevicePort>", "<DevicePort>" + DevicePort + "</DevicePort>");
                    xml = Regex.Replace(xml, "<ServerPort>\\d+</ServerPort>", "<ServerPort>" + TrapPort + "</ServerPort>");
                    xml = Regex.Replace(xml, "<FtpServerPort>\\d+</FtpServerPort>", "<FtpServerPort>" + TftpPort + "</FtpServerPort>");
                    File.WriteAllText(Path.Combine(config, "configuration.xml"), xml);
                    _dataRoot = root;
                }
            }
        }
    }
}
