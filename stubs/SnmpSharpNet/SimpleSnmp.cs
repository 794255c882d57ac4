// Part of a replacement for the SnmpSharpNet library, holding only what this project calls.
// Synchronous GET/SET client for one agent over UDP.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SnmpSharpNet
{
    /// <summary>
    /// Sends one request PDU to the agent at PeerIP:PeerPort and waits for its Response. A request
    /// waits Timeout ms for the answer and is sent Retries more times before giving up.
    /// </summary>
    public class SimpleSnmp
    {
        const int Timeout = 2000;
        const int Retries = 1;

        static int s_requestId = new Random().Next(1, int.MaxValue / 2);

        readonly string _community;

        /// <summary>
        /// host is the agent's IPv4 address as text; any other text leaves PeerIP at IPAddress.None
        /// and every request then returns null without sending.
        /// </summary>
        public SimpleSnmp(string host, int port, string community)
        {
            IPAddress address;
            PeerIP = IPAddress.TryParse(host, out address) ? address : IPAddress.None;
            PeerPort = port;
            _community = community;
        }

        public IPAddress PeerIP { get; private set; }

        public int PeerPort { get; private set; }

        /// <summary>
        /// Sends pdu as a GET; returns the answered variables, or null for no answer, an answer
        /// with error status, or an unusable peer.
        /// </summary>
        public Dictionary<Oid, AsnType> Get(SnmpVersion version, Pdu pdu)
        {
            return Request(version, pdu, PduType.Get);
        }

        /// <summary>
        /// Sends pdu as a SET; returns the variables the agent echoes, or null as Get does.
        /// </summary>
        public Dictionary<Oid, AsnType> Set(SnmpVersion version, Pdu pdu)
        {
            return Request(version, pdu, PduType.Set);
        }

        Dictionary<Oid, AsnType> Request(SnmpVersion version, Pdu pdu, PduType type)
        {
            if (PeerIP.Equals(IPAddress.None))
                return null;

            pdu.Type = type;
            pdu.RequestId = Interlocked.Increment(ref s_requestId) & int.MaxValue;
            byte[] request = SnmpPacket.EncodeMessage((int)version, _community, pdu);
            var peer = new IPEndPoint(PeerIP, PeerPort);
            var buffer = new byte[65536];

            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                for (int attempt = 0; attempt <= Retries; attempt++)
                {
                    try
                    {
                        socket.SendTo(request, peer);
                    }
                    catch (SocketException)
                    {
                        return null;
                    }

                    DateTime deadline = DateTime.UtcNow.AddMilliseconds(Timeout);
                    while (true)
                    {
                        int wait = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                        if (wait <= 0)
                            break;

                        EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        int count;
                        try
                        {
                            socket.ReceiveTimeout = wait;
                            count = socket.ReceiveFrom(buffer, ref from);
                        }
                        catch (SocketException)
                        {
                            // Time-out (or an ICMP error reported by the socket): this attempt is over.
                            break;
                        }

                        // Datagrams from other hosts, unreadable ones and answers to earlier
                        // requests are skipped; waiting goes on until the deadline.
                        if (!((IPEndPoint)from).Address.Equals(PeerIP))
                            continue;

                        Pdu reply;
                        int replyVersion;
                        string replyCommunity;
                        try
                        {
                            reply = SnmpPacket.DecodeMessage(buffer, count, out replyVersion, out replyCommunity);
                        }
                        catch (FormatException)
                        {
                            continue;
                        }
                        if (replyVersion != (int)version || reply.Type != PduType.Response || reply.RequestId != pdu.RequestId)
                            continue;

                        if (reply.ErrorStatus != 0)
                            return null;

                        var result = new Dictionary<Oid, AsnType>();
                        foreach (Vb vb in reply.VbList)
                            result[vb.Oid] = vb.Value;
                        return result;
                    }
                }
            }
            return null;
        }
    }
}
