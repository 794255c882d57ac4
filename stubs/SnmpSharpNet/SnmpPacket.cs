// Part of a replacement for the SnmpSharpNet library, holding only what this project calls.
// SNMP messages: v1 traps, v2c requests/responses/traps/informs, v3 messages without privacy.
using System;

namespace SnmpSharpNet
{
    /// <summary>
    /// A message; decoding reads only up to the end of the message's outer SEQUENCE, so the
    /// length given may be that of a larger receive buffer.
    /// </summary>
    public abstract class SnmpPacket
    {
        protected SnmpPacket()
        {
            Pdu = new Pdu();
        }

        public Pdu Pdu { get; internal set; }

        /// <summary>
        /// The version number of the message in buffer: 0 for v1, 1 for v2c, 3 for v3.
        /// </summary>
        public static int GetProtocolVersion(byte[] buffer, int length)
        {
            return (int)OpenMessage(buffer, length).ReadInteger();
        }

        /// <summary>
        /// Reader over the content of the outer SEQUENCE.
        /// </summary>
        internal static BerReader OpenMessage(byte[] buffer, int length)
        {
            return new BerReader(buffer, 0, Math.Min(length, buffer.Length)).ReadConstructed(Ber.Sequence);
        }

        /// <summary>
        /// Community message (v1, v2c): SEQUENCE { version, community, PDU }.
        /// </summary>
        internal static byte[] EncodeMessage(int version, string community, Pdu pdu)
        {
            return Ber.Tlv(Ber.Sequence, Ber.EncodeInteger(version), new OctetString(community).Encode(), pdu.Encode());
        }

        internal static Pdu DecodeMessage(byte[] buffer, int length, out int version, out string community)
        {
            BerReader message = OpenMessage(buffer, length);
            version = (int)message.ReadInteger();
            community = new OctetString(message.ReadContent(Ber.OctetString)).ToString();
            return Pdu.Decode(message);
        }
    }

    /// <summary>
    /// SNMPv1 trap: SEQUENCE { 0, community, Trap-PDU { enterprise, agent-addr, generic-trap,
    /// specific-trap, time-stamp, varbinds } }.
    /// </summary>
    public class SnmpV1TrapPacket : SnmpPacket
    {
        public void decode(byte[] buffer, int length)
        {
            BerReader message = OpenMessage(buffer, length);
            if (message.ReadInteger() != (int)SnmpVersion.Ver1)
                throw new FormatException("SNMP: not an SNMPv1 message.");
            message.ReadContent(Ber.OctetString);

            BerReader trap = message.ReadConstructed((byte)PduType.Trap);
            var pdu = new Pdu { Type = PduType.Trap };
            pdu.TrapObjectID = trap.ReadValue() as Oid;
            trap.ReadValue();   // agent-addr
            trap.ReadInteger(); // generic-trap
            trap.ReadInteger(); // specific-trap
            var timeStamp = trap.ReadValue() as UInteger32;
            pdu.TimeStamp = timeStamp != null ? timeStamp.Value : 0;
            pdu.ReadVbList(trap);
            Pdu = pdu;
        }
    }

    /// <summary>
    /// SNMPv2c message of any PDU type; also what a device stand-in builds and sends.
    /// </summary>
    public class SnmpV2Packet : SnmpPacket
    {
        public SnmpV2Packet()
            : this("public")
        {
        }

        public SnmpV2Packet(string community)
        {
            Community = community;
        }

        public string Community { get; set; }

        public void decode(byte[] buffer, int length)
        {
            int version;
            string community;
            Pdu pdu = DecodeMessage(buffer, length, out version, out community);
            if (version != (int)SnmpVersion.Ver2)
                throw new FormatException("SNMP: not an SNMPv2c message.");
            Community = community;
            Pdu = pdu;
        }

        public byte[] encode()
        {
            return EncodeMessage((int)SnmpVersion.Ver2, Community, Pdu);
        }

        /// <summary>
        /// The Response that acknowledges this inform: same community and request id, error status
        /// 0, and the inform's varbinds (sysUpTime.0 and snmpTrapOID.0 first).
        /// </summary>
        public SnmpV2Packet BuildInformResponse()
        {
            var response = new SnmpV2Packet(Community);
            response.Pdu.Type = PduType.Response;
            response.Pdu.RequestId = Pdu.RequestId;
            foreach (Vb vb in Pdu.TrapHeader())
                response.Pdu.VbList.Add(vb);
            foreach (Vb vb in Pdu.VbList)
                response.Pdu.VbList.Add(vb);
            return response;
        }
    }

    /// <summary>
    /// SNMPv3 message: SEQUENCE { 3, msgGlobalData, msgSecurityParameters, ScopedPDU }. Only a
    /// plain ScopedPDU { contextEngineID, contextName, PDU } can be read; an encrypted one throws.
    /// </summary>
    public class SnmpV3Packet : SnmpPacket
    {
        public void decode(byte[] buffer, int length)
        {
            BerReader message = OpenMessage(buffer, length);
            if (message.ReadInteger() != 3)
                throw new FormatException("SNMP: unsupported message version.");
            message.ReadConstructed(Ber.Sequence);      // msgGlobalData
            message.ReadContent(Ber.OctetString);       // msgSecurityParameters
            if (message.PeekTag() != Ber.Sequence)
                throw new NotSupportedException("SNMP: encrypted SNMPv3 messages are not supported.");

            BerReader scopedPdu = message.ReadConstructed(Ber.Sequence);
            scopedPdu.ReadContent(Ber.OctetString);     // contextEngineID
            scopedPdu.ReadContent(Ber.OctetString);     // contextName
            Pdu = Pdu.Decode(scopedPdu);
        }
    }
}
