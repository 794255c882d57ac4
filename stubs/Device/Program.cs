// Part of the stand-in for the ADS encoder device: the console program that starts it.
using System;
using System.IO;
using System.Threading;

namespace AdsDeviceStandIn
{
    internal static class Program
    {
        /// <summary>
        /// mono AdsDeviceStandIn.exe port folder configuration.xml mib [values file]; the values
        /// file defaults to values.txt beside the program. A line "announce name" on standard
        /// input announces that file by trap.
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("Usage: mono AdsDeviceStandIn.exe <port> <files folder> <configuration.xml> <mib file> [values file]");
                return 2;
            }

            string values = args.Length > 4 ? args[4] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "values.txt");
            var device = new DeviceStandIn(int.Parse(args[0]), args[1], args[2], args[3], values);
            device.Start();
            Console.WriteLine("Encoder stand-in listening on 127.0.0.1:{0} (SNMP v2c), files in {1}", args[0], Path.GetFullPath(device.Folder));

            string line;
            while ((line = Console.ReadLine()) != null)
                if (line.StartsWith("announce "))
                    device.Announce(line.Substring("announce ".Length).Trim());

            // Without standard input it runs until it is ended.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
