/*
 * Reads and writes signals on SNMP agents and receives traps and informs sent to this program,
 * through one lazily created shared instance. Every get or set call looks up, or creates, a cached
 * SnmpDevice for the device's address and port and hands the work to it. BeginListening binds a
 * UDP socket and starts an asynchronous receive loop. Each finished receive decodes the datagram
 * by protocol version and turns its variable bindings into signal updates. It raises
 * MessageReceived on the dispatcher of the thread that started listening, then posts the next
 * receive. A separate sending socket answers inform requests.
 */
using VelleLia.Common.Communication.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SnmpSharpNet;
using System.Windows.Threading;
using VelleLia.Common.Configuration;
using VelleLia.Common.Communication.Snmp.Devices;
using VelleLia.Common.Communication.Snmp.Helpers;
using VelleLia.Common.ErrorHandling;
using VelleLia.AdsDiagnostics.States;

namespace VelleLia.Common.Communication.Snmp
{
    /// <summary>
    /// Mapped onto the library's SnmpVersion in the constructor, and the result is used for set
    /// requests.
    /// </summary>
    public enum SnmpProtocolVersion
    {
        Version1,
        Version2
    }

    /// <summary>
    /// The numbers follow the SNMP error-status numbering, from noError at 0 to inconsistentName at
    /// 18.
    /// </summary>
    public enum SnmpErrorCode
    {
        NoError = 0,
        TooBig = 1,
        NoSuchName = 2,
        BadValue = 3,
        ReadOnly = 4,
        GeneralError = 5,
        NoAccess = 6,
        WrongType = 7,
        WrongLength = 8,
        WrongEncoding = 9,
        WrongValue = 10,
        NoCreation = 11,
        InconsistentValue = 12,
        ResourceUnavailable = 13,
        CommitFailed = 14,
        UndoFailed = 15,
        AuthorizationError = 16,
        NotWriteable = 17,
        InconsistentName = 18
    }

    public class SnmpCommunicator : ICommunicator, IDisposable
    {
        /// <summary>
        /// Serializes receive callbacks, so only one datagram is decoded and dispatched at a time.
        /// </summary>
        object m_lock = new object();
        /// <summary>
        /// Guards _snmpDevices, which get and set calls from any thread search and extend.
        /// </summary>
        object _getDeviceLock = new object();
        List<SnmpDevice> _snmpDevices = new List<SnmpDevice>();

        /// <summary>
        /// Passed to every SimpleSnmp agent created for a device.
        /// </summary>
        string m_community = String.Empty;

        /// <summary>
        /// Bound to port 0, so the operating system picks a free local port. It sends only inform
        /// responses.
        /// </summary>
        Socket _sendingSocket = null;
        Socket _listeningSocket = null;

        /// <summary>
        /// One StateObject serves the whole receive loop and is handed from each receive to the
        /// next.
        /// </summary>
        StateObject _stateObject = null;
        private static SnmpCommunicator _instance;

        #region Constructors

        /// <summary>
        /// Private, so callers reach the communicator only through Instance.
        /// </summary>
        private SnmpCommunicator(SnmpProtocolVersion version, string community)
        {
            m_community = community;
            
            Protocol = ProtocolType.Udp;

            if (version == SnmpProtocolVersion.Version1)
                SelectedSnmpVersion = SnmpVersion.Ver1;
            else if (version == SnmpProtocolVersion.Version2)
                SelectedSnmpVersion = SnmpVersion.Ver2;

            // Created here rather than in BeginListening, so inform responses can be sent as soon
            // as the instance exists.
            _sendingSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _sendingSocket.Bind(new IPEndPoint(IPAddress.Any, 0));
        }

        public void BeginListening(IPEndPoint localEndpoint)
        {
            // A second call while a socket exists does nothing, even if it passes a different
            // endpoint.
            if (_listeningSocket != null)
                return;

            LocalEndpoint = localEndpoint;

            _listeningSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // A 65536-byte buffer is large enough for any single UDP datagram.
            _stateObject = new StateObject(65536);
            try
            {
                EndPoint receivedFrom = new IPEndPoint(IPAddress.Any, 0);
                _listeningSocket.Bind(LocalEndpoint);
                _stateObject.Socket = _listeningSocket;
                // receivedFrom is only the required placeholder; PacketReceived reads the real
                // sender through EndReceiveFrom.
                _listeningSocket.BeginReceiveFrom(_stateObject.Buffer, 0, _stateObject.BufferSize, SocketFlags.None, ref receivedFrom,
                    new AsyncCallback(PacketReceived), _stateObject);
            }
            catch(SocketException ex)
            {
                // A failed bind is reported and recorded as a connection error, and no exception
                // leaves this method.
                ErrorHandler.HandleError(ex, "SnmpCommunicator constructor", "Limited connectivity due to SNMP port settings. For problem description go to Help and sub tab Connection. Error message:" + ex.Message, true, true, false);
                ConnectionErrorState.ConnectionErrors.Add(new ConnectionErrorDescription(ConnectionError.SnmpTrapPortUnavailable));
            }
        }

        public void StopListening()
        {
            lock (this)
            {
                if (_listeningSocket != null)
                {
                    // The field is cleared before the socket is closed, so a receive callback that
                    // runs during the close finds no matching socket and returns without touching
                    // the socket again.
                    Socket sock = _listeningSocket;
                    _listeningSocket = null;
                    sock.Close();
                }
            }
        }

        ~SnmpCommunicator()
        {
            StopListening();
            if (_sendingSocket != null)
                _sendingSocket.Dispose();
            Dispose();
        }

        #endregion

        #region receving

        /// <summary>
        /// Carries the receive buffer, the socket and the thread that started listening from one
        /// asynchronous receive to the next.
        /// </summary>
        internal class StateObject
        {
            byte[] m_buffer;
            int m_bufferSize;
            EndPoint m_from;
            EndPoint m_local;
            Thread m_callingThread;
            Socket m_socket;

            public StateObject(int bufferSize)
            {
                Buffer = new byte[bufferSize];
                BufferSize = bufferSize;

                // Captured here, on the thread calling BeginListening, so PacketReceived can later
                // find that thread's Dispatcher.
                CallingThread = Thread.CurrentThread;
                Socket = null;
            }

            public byte[] Buffer
            {
                get { return m_buffer; }
                private set { m_buffer = value; }
            }
            public int BufferSize
            {
                get { return m_bufferSize; }
                private set { m_bufferSize = value; }
            }
            public EndPoint From
            {
                get { return m_from; }
                set { m_from = value; }
            }
            public EndPoint Local
            {
                get { return m_local; }
                set { m_local = value; }
            }
            public Thread CallingThread
            {
                get { return m_callingThread; }
                private set { m_callingThread = value; }
            }
            public Socket Socket
            {
                get { return m_socket; }
                set { m_socket = value; }
            }

            /// <summary>
            /// A fresh array keeps bytes of the previous, longer datagram out of the next decode.
            /// </summary>
            public void EmptyBuffer()
            {
                Buffer = new byte[BufferSize];
            }
        }

        private void PacketReceived(IAsyncResult ar)
        {
            lock (m_lock)
            {
                StateObject so = ar.AsyncState as StateObject;
                // A callback for a socket that was closed or replaced is ignored, so no further
                // receive is posted.
                if (_listeningSocket == null || so.Socket != _listeningSocket)
                {
                    return;
                }
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);

                int bytes = _listeningSocket.EndReceiveFrom(ar, ref from);
                so.From = from;

                // A zero-byte receive ends listening instead of posting another receive.
                if (bytes > 0)
                {
                    List<ISignalUpdate> signalUpdates = new List<ISignalUpdate>();
                    // A packet that cannot be decoded (garbage, an unreadable version 3 message, an unknown
                    // version) is reported and dropped, and receiving goes on.
                    try
                    {
                        // The version field in the message header selects which packet type
                        // decodes the buffer.
                        int ver = SnmpPacket.GetProtocolVersion(so.Buffer, bytes);

                        if (ver == (int)SnmpVersion.Ver1)
                        {
                            SnmpV1TrapPacket pkt = new SnmpV1TrapPacket();
                            pkt.decode(so.Buffer, so.BufferSize);

                            foreach (Vb vb in pkt.Pdu.VbList)
                                signalUpdates.Add(AsnConverter.GetUpdateFromVb(vb));
                        }
                        else if (ver == (int)SnmpVersion.Ver2)
                        {
                            SnmpV2Packet pkt = new SnmpV2Packet();
                            pkt.decode(so.Buffer, so.BufferSize);

                            // Version 2 PDUs other than traps and informs add no updates, but the
                            // empty list is still dispatched below.
                            if (pkt.Pdu.Type == PduType.V2Trap)
                            {
                                foreach (Vb vb in pkt.Pdu.VbList) 
                                    signalUpdates.Add(AsnConverter.GetUpdateFromVb(vb));
                            }

                            if (pkt.Pdu.Type == PduType.Inform)
                            {
                                foreach (Vb vb in pkt.Pdu.VbList) 
                                    signalUpdates.Add(AsnConverter.GetUpdateFromVb(vb));

                                // Build a response
                                SnmpV2Packet response = pkt.BuildInformResponse();
                                // The sender of an inform expects this acknowledgement. It goes
                                // out from the sending socket, not the listening one.
                                SendPacket(response, from);
                            }
                        }
                        else
                        {
                            SnmpV3Packet pkt = new SnmpV3Packet();
                            pkt.decode(so.Buffer, so.BufferSize);

                            foreach (Vb vb in pkt.Pdu.VbList) 
                                signalUpdates.Add(AsnConverter.GetUpdateFromVb(vb));
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.HandleError(ex, "SnmpCommunicator.PacketReceived", "Received SNMP packet could not be decoded: " + ex.Message, true, false, false);
                    }

                    // Invoke is synchronous, so the next receive is posted only after all
                    // MessageReceived handlers have finished, while m_lock is still held. With no
                    // dispatcher on that thread, the handlers run directly on the I/O thread.
                    Dispatcher dispatcher = Dispatcher.FromThread(so.CallingThread);
                    if (dispatcher != null)
                    {
                        dispatcher.Invoke(new Action<List<ISignalUpdate>>(MessageReceivedHandler), signalUpdates);
                    }
                    else
                    {
                        MessageReceivedHandler(signalUpdates);
                    }

                    so.EmptyBuffer();
                    // Re-arms the loop with the same state object, so every datagram leads to
                    // exactly one new receive.
                    _listeningSocket.BeginReceiveFrom(so.Buffer, 0, so.BufferSize, SocketFlags.None, ref from, new AsyncCallback(PacketReceived), so);
                    so.From = from;
                }
                else
                    StopListening();
            }
        }
        #endregion

        private void SendPacket(SnmpV2Packet packet, EndPoint to)
        {
            _sendingSocket.SendTo(packet.encode(), to);
        }
        #region Getters and Setters

        public SnmpVersion SelectedSnmpVersion { get; private set; }

        public ProtocolType Protocol { get; private set; }

        #endregion

        #region Close
        /// <summary>
        /// Acts only while a listening socket exists, and then also suppresses finalization. The
        /// sending socket is not closed here.
        /// </summary>
        public virtual void Dispose()
        {
            if (_listeningSocket != null)
            {
                StopListening();
                GC.SuppressFinalize(this);
            }
        }
        #endregion

        #region Getter

        /// <summary>
        /// All get operations go through the cached device for the given endpoint.
        /// </summary>
        public bool GetValue(IDevice device, ISignal signal)
        {
            return GetSnmpDevice(device).GetValue(signal);
        }
        public bool GetValue<T>(IDevice device, ISignalValue<T> signal)
        {
            return GetSnmpDevice(device).GetValue<T>(signal);
        }
        public bool GetValues(IDevice device, List<ISignal> signals)
        {
            return GetSnmpDevice(device).GetValues(signals);
        }

        #endregion

        #region Setter 

        /// <summary>
        /// Setzt einen neuen Wert
        /// </summary>
        /// <param name="device">das zu setzende Device</param>
        /// <param name="signal">das zu setzende Signal</param>
        /// <param name="newValue">der neue Wert</param>
        /// <returns>true, falls der Wert erfolgreich gesetzt wurde</returns>
        public bool SetValue(IDevice device, ISignal signal, dynamic newValue)
        {
            return GetSnmpDevice(device).SetValue(signal, newValue);
        }
        /// <summary>
        /// Setzt einen neuen Wert
        /// </summary>
        /// <param name="device">das zu setzende Device</param>
        /// <param name="signal">das zu setzende Signal</param>
        /// <param name="newValue">der neue Wert</param>
        /// <returns>true, falls der Wert erfolgreich gesetzt wurde</returns>
        public bool SetValue<T>(IDevice device, ISignalValue<T> signal, T newValue)
        {
            return GetSnmpDevice(device).SetValue<T>(signal, newValue);
        }
        /// <summary>
        /// Setzt einen neuen Wert
        /// </summary>
        /// <param name="device">das zu setzende Device</param>
        /// <param name="newValues">die zu setzenden Signale mit ihren neuen Werten</param>
        /// <returns>true, falls alle erfolgreich gesetzt wurden</returns>
        public bool SetValues<T>(IDevice device, Dictionary<ISignalValue<T>, T> newValues)
        {
            return GetSnmpDevice(device).SetValues<T>(newValues);
        }
        /// <summary>
        /// Setzt einen neuen Wert
        /// </summary>
        /// <param name="device">das zu setzende Device</param>
        /// <param name="newValues">die zu setzenden Signale mit ihren neuen Werten</param>
        /// <returns>true, falls alle erfolgreich gesetzt wurden</returns>
        public bool SetValues(IDevice device, Dictionary<ISignal, dynamic> newValues)
        {
            return GetSnmpDevice(device).SetValues(newValues);
        }

        private Dictionary<Oid, AsnType> SendSetValue(SimpleSnmp agent, Pdu pdu)
        {
            // Sends the PDU with the version chosen in the constructor and returns what the agent
            // reports for each Oid.
            return agent.Set(SelectedSnmpVersion, pdu);
        }

        #endregion

        #region Instance

        /// <summary>
        /// gibt eine Instanz des SnmpCommunicator zurück
        /// </summary>
        public static ICommunicator Instance
        {
            // The first access creates the instance with version 2 and the community from the
            // configuration, and later accesses return that same object.
            get
            {
                if (_instance == null)
                    _instance = new SnmpCommunicator(SnmpProtocolVersion.Version2, Config.Instance.Community);
                return _instance;
            }
        }

        #endregion

        #region private Methoden

        /// <summary>
        /// Gewinnt anhand Device.IP ein SnmpDevice und returniert dieses
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private SnmpDevice GetSnmpDevice(IDevice device)
        {
            lock (_getDeviceLock)
            {
                // The address is compared as text, so device.IP must be written the same way
                // IPAddress.ToString writes it, or a second device for the same agent is created.
                SnmpDevice snmpDevice = _snmpDevices.Where(sd => sd.IPEndPoint.Address.ToString().Equals(device.IP) && sd.IPEndPoint.Port == device.Port).FirstOrDefault();
                if (snmpDevice == null)
                {
                    // A device is created once for each new address and port pair and stays in the
                    // list for the life of the communicator.
                    snmpDevice = new SnmpDevice(this, new SimpleSnmp(device.IP, device.Port, m_community));
                    _snmpDevices.Add(snmpDevice);
                }

                return snmpDevice;
            }
        }
        #endregion

        #region events

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        private void MessageReceivedHandler(List<ISignalUpdate> signalUpdates)
        {
            // Raised even with an empty list, for example when the datagram could not be decoded.
            if (MessageReceived != null)
                MessageReceived(this, new MessageReceivedEventArgs(signalUpdates));
        }

        #endregion

        /// <summary>
        /// Set by BeginListening from its first call only.
        /// </summary>
        public IPEndPoint LocalEndpoint { get; private set; }
    }
}
