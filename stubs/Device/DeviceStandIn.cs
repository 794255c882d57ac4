// Stand-in for the ADS encoder device, which is not available here: the SNMP v2c agent, trap sender
// and TFTP client that the program talks to. It knows each signal's OID and type from the shipped
// configuration.xml and MIB, answers GET and SET from an in-memory table (start values from a values
// file, which a factory reset puts back), sends traps to the MasterIP/MasterPort the program writes,
// and holds the device files <serial>_<id>.bin in a folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using SnmpSharpNet;
using VelleLia.Common.Communication.ValueConversion;
using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.ConfigurationObjects;
using VelleLia.Common.Configuration.Helpers;
using VelleLia.Common.Configuration.Signals;
using VelleLia.Common.Model.Files;
using Mib = VelleLia.Common.Communication.Snmp.Mib;

namespace AdsDeviceStandIn
{
    public class DeviceStandIn
    {
        private const int NO_SUCH_NAME = 2;
        private const int UPDATE_STEPS = 11;
        private const int DEFAULT_TFTP_PORT = 69;
        /// <summary>
        /// How long the restart after an update leaves SNMP unanswered. The program polls every
        /// second and gives a request up after 2 s and one retry (2 s more), so 5 s lets a whole
        /// poll go unanswered, which it takes as the device dropping off, with time to spare.
        /// </summary>
        private const int RESTART_MS = 5000;

        /// <summary>
        /// One signal of the device: its MIB name, node OID (without instance) and MIB type, and
        /// the value it holds.
        /// </summary>
        private class Entry
        {
            public string Name;
            public string Node;
            public ISignalDataType Type;
            public AsnType Value;
            public AsnType StartValue;
        }

        private readonly Dictionary<Oid, Entry> _table = new Dictionary<Oid, Entry>();
        private readonly Dictionary<string, Oid> _oids = new Dictionary<string, Oid>();
        private readonly DeviceConfiguration _signals;
        private readonly string _community;
        private readonly int _port;
        private readonly object _lock = new object();
        private readonly DateTime _started = DateTime.UtcNow;
        private TimeSpan _clockOffset;
        private UdpClient _socket;
        private volatile bool _restarting;

        /// <param name="port">UDP port of the SNMP agent on 127.0.0.1.</param>
        /// <param name="folder">Folder holding the device files; created if missing.</param>
        /// <param name="configurationFile">configuration.xml: the signals' MIB names and the community.</param>
        /// <param name="mibFile">The MIB: each signal's OID and type.</param>
        /// <param name="valuesFile">Start values, "mibName value" lines; signals not listed start at 0 or "".</param>
        public DeviceStandIn(int port, string folder, string configurationFile, string mibFile, string valuesFile = null)
        {
            _port = port;
            Folder = folder;
            Directory.CreateDirectory(folder);

            Config config;
            using (var stream = File.OpenRead(configurationFile))
                config = (Config)new XmlSerializer(typeof(Config)).Deserialize(stream);
            _signals = config.DeviceConfiguration;
            _community = config.Community;

            List<Mib.MibDefinition> definitions = new Mib.MibParser(mibFile).MibDefinitions;
            var signals = new List<SignalConfiguration>();
            PropertyHelper.GetSignalConfigurations(_signals, signals);
            foreach (SignalConfiguration signal in signals)
            {
                Mib.MibDefinition definition = definitions.FirstOrDefault(d => d.Name == signal.MibName && d.SnmpType != null);
                if (definition == null || _oids.ContainsKey(signal.MibName))
                    continue;
                var oid = new Oid(definition.Signal + ".0");
                _oids[signal.MibName] = oid;
                _table[oid] = new Entry { Name = signal.MibName, Node = definition.Signal, Type = definition.SnmpType, Value = Parse(definition.SnmpType, "") };
            }

            if (valuesFile != null)
                foreach (string line in File.ReadAllLines(valuesFile).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
                {
                    int space = line.IndexOf(' ');
                    Put(space < 0 ? line : line.Substring(0, space), space < 0 ? "" : line.Substring(space + 1).Trim());
                }
            foreach (Entry entry in _table.Values)
                entry.StartValue = entry.Value;
        }

        public string Folder { get; private set; }

        #region Agent

        public void Start()
        {
            _socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, _port));
            var thread = new Thread(Serve) { IsBackground = true, Name = "Device stand-in SNMP agent" };
            thread.Start(_socket);
        }

        public void Stop()
        {
            UdpClient socket = _socket;
            _socket = null;
            if (socket != null)
                socket.Close();
        }

        private void Serve(object state)
        {
            var socket = (UdpClient)state;
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] datagram;
                try
                {
                    datagram = socket.Receive(ref from);
                }
                catch (SocketException)
                {
                    // Closed by Stop, or on Windows an ICMP error for an earlier answer.
                    if (socket != _socket)
                        return;
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                // A restarting device answers nothing; the socket stays open, so Stop and Start
                // work as ever.
                if (_restarting)
                    continue;

                var request = new SnmpV2Packet();
                try
                {
                    request.decode(datagram, datagram.Length);
                }
                catch (Exception)
                {
                    continue; // not a v2c message
                }
                if (request.Pdu.Type != PduType.Get && request.Pdu.Type != PduType.Set)
                    continue;

                List<Vb> written;
                byte[] answer = Answer(request, out written).encode();
                try
                {
                    socket.Send(answer, answer.Length, from);
                }
                catch (SocketException)
                {
                }
                // What a SET starts (file transfer, update, report, acknowledgement) runs after the answer.
                if (written != null)
                    ThreadPool.QueueUserWorkItem(_ => Act(written));
            }
        }

        /// <summary>
        /// GET answers each variable's value; SET stores them all and echoes the request's
        /// variables. One unknown OID fails the whole PDU with noSuchName and stores nothing.
        /// </summary>
        private SnmpV2Packet Answer(SnmpV2Packet request, out List<Vb> written)
        {
            var response = new SnmpV2Packet(request.Community);
            response.Pdu.Type = PduType.Response;
            response.Pdu.RequestId = request.Pdu.RequestId;
            List<Vb> vbs = request.Pdu.VbList.ToList();
            bool get = request.Pdu.Type == PduType.Get;
            written = null;
            lock (_lock)
            {
                int unknown = vbs.FindIndex(vb => !_table.ContainsKey(vb.Oid));
                if (unknown >= 0)
                {
                    response.Pdu.ErrorStatus = NO_SUCH_NAME;
                    response.Pdu.ErrorIndex = unknown + 1;
                }
                else if (!get)
                {
                    foreach (Vb vb in vbs)
                        _table[vb.Oid].Value = Stored(vb.Value);
                    written = vbs;
                }
                foreach (Vb vb in vbs)
                    response.Pdu.VbList.Add(unknown < 0 && get ? new Vb(vb.Oid, Value(_table[vb.Oid])) : vb);
            }
            return response;
        }

        private void Act(List<Vb> written)
        {
            try
            {
                foreach (Vb vb in written)
                {
                    string name = _table[vb.Oid].Name;
                    if (name == _signals.ManufacturerParameters.ActualTimeSet.MibName)
                        SetClock(vb.Value.ToString());
                    if (vb.Value.ToString() != "1")
                        continue;

                    if (name == _signals.FileHandling.Execute.MibName)
                        SendFile(Text(_signals.FileHandling.RequestFile));
                    else if (name == _signals.RemoteUpdate.Execute.MibName)
                        RemoteUpdate(Text(_signals.RemoteUpdate.Filename));
                    else if (name == _signals.ManufacturerParameters.SystemReportExecute.MibName)
                        WriteSystemReport();
                    else if (name == _signals.AlarmHandling.AlarmAcknowledgement.Execute.MibName)
                        Acknowledge();
                    else if (name == _signals.ManufacturerParameters.Reset.MibName)
                        FactoryReset();
                    else
                        continue;
                    // Done: the trigger reads 0 again (the program polls SystemReportExecute and Reset until 0).
                    Put(name, "0");
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Device stand-in: " + ex);
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Sends a file by TFTP write to TftpServerIP:TftpServerPort; the file lists are made from
        /// the files held. A file it does not hold gives an error trap (function file request).
        /// </summary>
        private void SendFile(string name)
        {
            byte[] data = FileContent(name);
            if (data == null)
            {
                Error(FunctionCode.FileRequest, ErrorCode.FileMissing);
                return;
            }
            var tftp = new TftpClient(TftpServer());
            if (!tftp.Write(name, data))
                Error(FunctionCode.FileRequest, tftp.Refused ? ErrorCode.UnknownError : ErrorCode.Timeout);
        }

        /// <summary>
        /// Reads the firmware file by TFTP read and reports the update steps by Status traps, then
        /// restarts; a failed read gives an error trap (function remote update).
        /// </summary>
        private void RemoteUpdate(string name)
        {
            Status(1);
            var tftp = new TftpClient(TftpServer());
            if (tftp.Read(name) == null)
            {
                Error(FunctionCode.RemoteUpdate, tftp.Refused ? ErrorCode.FileMissing : ErrorCode.Timeout);
                return;
            }
            for (int step = 2; step <= UPDATE_STEPS; step++)
            {
                Thread.Sleep(100);
                Status(step);
            }
            Restart();
        }

        /// <summary>
        /// Restarts as the device does after an update: no SNMP answers for RESTART_MS, which the
        /// program sees as the device dropping off. The table keeps its values.
        /// </summary>
        private void Restart()
        {
            _restarting = true;
            Thread.Sleep(RESTART_MS);
            _restarting = false;
        }

        private void WriteSystemReport()
        {
            var report = new StringBuilder("System report of the encoder stand-in, " + DateTime.UtcNow.ToString("u", CultureInfo.InvariantCulture) + "\n");
            lock (_lock)
                foreach (Entry entry in _table.Values)
                    report.Append(entry.Name).Append(' ').Append(Value(entry)).Append('\n');
            File.WriteAllText(Path.Combine(Folder, FileName(FileType.SystemReport)), report.ToString());
        }

        /// <summary>
        /// Marks the alarm file AlarmAcknowledgement.FileName acknowledged: state word at 12 = 2
        /// (bit 1), then appends u32 ack time (seconds since 2000) and the 20-byte ASCII signature,
        /// and announces the file, as the device announces a file it has changed.
        /// </summary>
        private void Acknowledge()
        {
            AlarmAcknowledgementConfiguration ack = _signals.AlarmHandling.AlarmAcknowledgement;
            string path = Path.Combine(Folder, Path.GetFileName(Text(ack.FileName)));
            if (!File.Exists(path))
            {
                Error(FunctionCode.AlarmAcknowledgement, ErrorCode.FileMissing);
                return;
            }
            using (var writer = new BinaryWriter(File.Open(path, FileMode.Open, FileAccess.Write)))
            {
                writer.Seek(12, SeekOrigin.Begin);
                writer.Write((ushort)2);
                writer.Seek(0, SeekOrigin.End);
                writer.Write(Number(ack.Time));
                writer.Write(Encoding.ASCII.GetBytes(Text(ack.Signature).PadRight(20, '\0').Substring(0, 20)));
            }
            Announce(Path.GetFileName(path));
        }

        /// <summary>
        /// Factory reset: every signal holds its start value again (values file, else 0 or "").
        /// </summary>
        private void FactoryReset()
        {
            lock (_lock)
                foreach (Entry entry in _table.Values)
                    entry.Value = entry.StartValue;
        }

        /// <summary>
        /// ActualTimeSet as the program writes it: yyMMwwddHHmmss in UTC (ww = weekday, ignored).
        /// </summary>
        private void SetClock(string text)
        {
            DateTime time;
            if (text.Length == 14 && DateTime.TryParseExact(text.Remove(4, 2), "yyMMddHHmmss", CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out time))
                _clockOffset = time - DateTime.UtcNow;
        }

        #endregion

        #region Files

        /// <summary>
        /// The flash log (100000) lists the files held but the history files, the RAM log (100002)
        /// the history files (10000-10003): "md5  name" lines, as md5sum writes them.
        /// </summary>
        private byte[] FileContent(string name)
        {
            if (name == FileName(FileType.LogfileFlash))
                return FileList(type => type < FileType.HistoryLastHour || type > FileType.HistoryLastMonth);
            if (name == FileName(FileType.LogfileRAM))
                return FileList(type => type >= FileType.HistoryLastHour && type <= FileType.HistoryLastMonth);
            string path = Path.Combine(Folder, Path.GetFileName(name));
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        private byte[] FileList(Func<FileType, bool> include)
        {
            var list = new StringBuilder();
            using (var md5 = System.Security.Cryptography.MD5.Create())
                foreach (string path in Directory.GetFiles(Folder).OrderBy(p => p, StringComparer.Ordinal))
                {
                    string name = Path.GetFileName(path);
                    uint serial;
                    FileType type;
                    FileDefinitions.GetFileTypeFromFileName(name, out serial, out type);
                    if (serial.ToString() != Text(_signals.Data.SerialNumber) || type == FileType.Unknown
                        || type == FileType.LogfileFlash || type == FileType.LogfileRAM || !include(type))
                        continue;
                    string sum = string.Concat(md5.ComputeHash(File.ReadAllBytes(path)).Select(b => b.ToString("x2")));
                    list.Append(sum).Append("  ").Append(name).Append('\n');
                }
            return Encoding.ASCII.GetBytes(list.ToString());
        }

        private string FileName(FileType type)
        {
            return Text(_signals.Data.SerialNumber) + FileDefinitions.SEPARATOR + (int)type + FileDefinitions.SUFFIX;
        }

        /// <summary>
        /// TftpServerIP and the last TftpServerPort given (69 if none).
        /// </summary>
        private IPEndPoint TftpServer()
        {
            uint port = Number(_signals.CommunicationInterface.TftpServerPort);
            return new IPEndPoint(ParseAddress(Text(_signals.CommunicationInterface.TftpServerIP)), port > 0 ? (int)port : DEFAULT_TFTP_PORT);
        }

        #endregion

        #region Traps

        /// <summary>
        /// Announces a file the device holds: FileHandling.FileAvailable trap with its name.
        /// </summary>
        public void Announce(string name)
        {
            Put(_signals.FileHandling.FileAvailable.MibName, name);
            Trap(_signals.FileHandling.FileAvailable);
        }

        private void Error(FunctionCode function, ErrorCode error)
        {
            Put(_signals.Error.ErrorCode.MibName, ((uint)error).ToString());
            Put(_signals.Error.Function.MibName, ((uint)function).ToString());
            Trap(_signals.Error.ErrorCode, _signals.Error.Function);
        }

        private void Status(int step)
        {
            Put(_signals.RemoteUpdate.Status.MibName, step.ToString());
            Trap(_signals.RemoteUpdate.Status);
        }

        /// <summary>
        /// v2c trap with the signals' current values (OIDs with instance .0) to MasterIP:MasterPort;
        /// snmpTrapOID is the first signal's node.
        /// </summary>
        private void Trap(params SignalConfiguration[] signals)
        {
            var trap = new SnmpV2Packet(_community);
            trap.Pdu.Type = PduType.V2Trap;
            trap.Pdu.TimeStamp = (uint)((DateTime.UtcNow - _started).TotalMilliseconds / 10);
            IPAddress address;
            int port;
            lock (_lock)
            {
                foreach (SignalConfiguration signal in signals)
                    trap.Pdu.VbList.Add(new Vb(_oids[signal.MibName], Value(_table[_oids[signal.MibName]])));
                trap.Pdu.TrapObjectID = new Oid(_table[_oids[signals[0].MibName]].Node);
                address = ParseAddress(Text(_signals.CommunicationInterface.MasterIP));
                port = (int)Number(_signals.CommunicationInterface.MasterPort);
            }
            if (address == null || port == 0)
            {
                Console.Error.WriteLine("Device stand-in: no MasterIP/MasterPort set, trap not sent.");
                return;
            }
            byte[] packet = trap.encode();
            using (var udp = new UdpClient())
                udp.Send(packet, packet.Length, new IPEndPoint(address, port));
        }

        #endregion

        #region Table

        private string Text(SignalConfiguration signal)
        {
            lock (_lock)
                return Value(_table[_oids[signal.MibName]]).ToString();
        }

        private uint Number(SignalConfiguration signal)
        {
            uint number;
            uint.TryParse(Text(signal), NumberStyles.None, CultureInfo.InvariantCulture, out number);
            return number;
        }

        private void Put(string mibName, string text)
        {
            lock (_lock)
            {
                Entry entry = _table[_oids[mibName]];
                entry.Value = Parse(entry.Type, text);
            }
        }

        /// <summary>
        /// ActualTime is the device clock (seconds since 2000-01-01 UTC, set by ActualTimeSet).
        /// </summary>
        private AsnType Value(Entry entry)
        {
            if (entry.Name == _signals.ManufacturerParameters.ActualTime.MibName)
                return new UInteger32(ValueConverter.DateTimeToUint(DateTime.UtcNow + _clockOffset));
            return entry.Value;
        }

        private static AsnType Parse(ISignalDataType type, string text)
        {
            if (type is Mib.OctetString)
                return new OctetString(text);
            if (text.Length == 0)
                text = "0";
            if (type is Mib.Integer32)
                return new Integer32(int.Parse(text, CultureInfo.InvariantCulture));
            if (type is Mib.Counter64)
                return new Counter64(ulong.Parse(text, CultureInfo.InvariantCulture));
            if (type is Mib.Counter32)
                return new Counter32(uint.Parse(text, CultureInfo.InvariantCulture));
            return new UInteger32(uint.Parse(text, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A device keeps an address as four numbers, so zero-padded text such as 192.168.001.010
        /// is answered as 192.168.1.10.
        /// </summary>
        private static AsnType Stored(AsnType value)
        {
            IPAddress address = value is OctetString ? ParseAddress(value.ToString()) : null;
            return address != null ? new OctetString(address.ToString()) : value;
        }

        /// <summary>
        /// Dotted address with each part read as decimal, or null.
        /// </summary>
        private static IPAddress ParseAddress(string text)
        {
            string[] parts = text.Split('.');
            var bytes = new byte[4];
            for (int i = 0; i < 4; i++)
                if (parts.Length != 4 || !byte.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out bytes[i]))
                    return null;
            return new IPAddress(bytes);
        }

        #endregion
    }
}
