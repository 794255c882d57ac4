/*
 * Carries one piece of received SNMP data: the message's PDU type, the sender's endpoint, and an
 * object identifier with its value. Each property plainly wraps a field without checks, so
 * reference-typed ones stay null until assigned.
 */
using System.Net;
using SnmpSharpNet;

namespace VelleLia.Common.Communication.Snmp
{
    class ReceivedSnmpData
    {
        private PduType _messageType;
        private IPEndPoint _source;
        private AsnType _value;
        private Oid _oid;

        public PduType MessageType
        {
            get { return _messageType; }
            set { _messageType = value; }
        }

        public IPEndPoint Source
        {
            get { return _source; }
            set { _source = value; }
        }

        public AsnType Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public Oid Oid
        {
            get { return _oid; }
            set { _oid = value; }
        }
    }

}
