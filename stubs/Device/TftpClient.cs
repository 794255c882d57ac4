// Part of the stand-in for the ADS encoder device: its TFTP client (RFC 1350, octet mode), with which
// it writes requested files to the program's TFTP server and reads firmware files from it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace AdsDeviceStandIn
{
    /// <summary>
    /// One transfer with the server; the port of the server's first answer is its transfer ID.
    /// </summary>
    internal class TftpClient
    {
        private const int OP_RRQ = 1, OP_WRQ = 2, OP_DATA = 3, OP_ACK = 4, OP_ERROR = 5;
        private const int BLOCK_SIZE = 512;
        private const int TIMEOUT = 1000;
        private const int RETRIES = 5;

        private readonly UdpClient _udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
        private IPEndPoint _peer;
        private bool _transferIdKnown;

        public TftpClient(IPEndPoint server)
        {
            _peer = server;
            _udp.Client.ReceiveTimeout = TIMEOUT;
        }

        /// <summary>
        /// True when the server answered with an error packet (rather than not at all).
        /// </summary>
        public bool Refused { get; private set; }

        /// <summary>
        /// Write request; data goes in 512-byte blocks, the last one shorter (empty if need be).
        /// </summary>
        public bool Write(string name, byte[] data)
        {
            using (_udp)
            {
                int last = data.Length / BLOCK_SIZE + 1;
                byte[] packet = Request(OP_WRQ, name);
                for (int block = 0; ; block++)
                {
                    if (Exchange(packet, OP_ACK, block) == null)
                        return false;
                    if (block == last)
                        return true;
                    int offset = block * BLOCK_SIZE;
                    packet = Packet(OP_DATA, block + 1, data, offset, Math.Min(BLOCK_SIZE, data.Length - offset));
                }
            }
        }

        /// <summary>
        /// Read request; the file's content, or null when the transfer failed.
        /// </summary>
        public byte[] Read(string name)
        {
            using (_udp)
            {
                var content = new MemoryStream();
                byte[] packet = Request(OP_RRQ, name);
                for (int block = 1; ; block++)
                {
                    byte[] data = Exchange(packet, OP_DATA, block);
                    if (data == null)
                        return null;
                    content.Write(data, 4, data.Length - 4);
                    packet = Packet(OP_ACK, block, null, 0, 0);
                    if (data.Length - 4 < BLOCK_SIZE)
                    {
                        _udp.Send(packet, packet.Length, _peer);
                        return content.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Sends packet (again on each time-out) until the reply with opcode and block arrives.
        /// </summary>
        private byte[] Exchange(byte[] packet, int opcode, int block)
        {
            for (int attempt = 0; attempt < RETRIES; attempt++)
            {
                _udp.Send(packet, packet.Length, _peer);
                DateTime deadline = DateTime.UtcNow.AddMilliseconds(TIMEOUT);
                while (DateTime.UtcNow < deadline)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] reply;
                    try
                    {
                        reply = _udp.Receive(ref from);
                    }
                    catch (SocketException)
                    {
                        break;
                    }
                    if ((_transferIdKnown && !from.Equals(_peer)) || reply.Length < 4)
                        continue;
                    int replyOpcode = reply[0] << 8 | reply[1];
                    if (replyOpcode == OP_ERROR)
                    {
                        Refused = true;
                        return null;
                    }
                    if (replyOpcode == opcode && (reply[2] << 8 | reply[3]) == (block & 0xFFFF))
                    {
                        _peer = from;
                        _transferIdKnown = true;
                        return reply;
                    }
                }
            }
            return null;
        }

        private static byte[] Request(int opcode, string name)
        {
            byte[] text = Encoding.ASCII.GetBytes(name + "\0octet\0");
            var packet = new byte[2 + text.Length];
            packet[1] = (byte)opcode;
            Array.Copy(text, 0, packet, 2, text.Length);
            return packet;
        }

        private static byte[] Packet(int opcode, int block, byte[] data, int offset, int count)
        {
            var packet = new byte[4 + count];
            packet[1] = (byte)opcode;
            packet[2] = (byte)(block >> 8);
            packet[3] = (byte)block;
            if (count > 0)
                Array.Copy(data, offset, packet, 4, count);
            return packet;
        }
    }
}
