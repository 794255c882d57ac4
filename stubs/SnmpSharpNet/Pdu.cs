// Part of a replacement for the SnmpSharpNet library, holding only what this project calls.
// The protocol data unit of a message: request, response or trap.
using System;
using System.Collections.Generic;

namespace SnmpSharpNet
{
    /// <summary>
    /// The values are the BER tags of the PDUs.
    /// </summary>
    public enum PduType
    {
        Get = 0xA0,
        Response = 0xA2,
        Set = 0xA3,
        /// <summary>SNMPv1 Trap-PDU.</summary>
        Trap = 0xA4,
        Inform = 0xA6,
        V2Trap = 0xA7
    }

    public class Pdu
    {
        // sysUpTime.0 and snmpTrapOID.0, the first two varbinds of every v2 trap and inform.
        static readonly Oid SysUpTime = new Oid("1.3.6.1.2.1.1.3.0");
        static readonly Oid SnmpTrapOid = new Oid("1.3.6.1.6.3.1.1.4.1.0");

        public Pdu()
            : this(new VbCollection())
        {
        }

        public Pdu(VbCollection vbs)
        {
            Type = PduType.Get;
            VbList = vbs;
        }

        public PduType Type { get; set; }

        public int RequestId { get; set; }

        public int ErrorStatus { get; set; }

        public int ErrorIndex { get; set; }

        /// <summary>
        /// The payload varbinds; for a v2 trap or inform without sysUpTime.0 and snmpTrapOID.0
        /// (those are TimeStamp and TrapObjectID).
        /// </summary>
        public VbCollection VbList { get; private set; }

        /// <summary>
        /// snmpTrapOID.0 of a v2 trap or inform (the enterprise of a v1 trap).
        /// </summary>
        public Oid TrapObjectID { get; set; }

        /// <summary>
        /// sysUpTime.0 of a v2 trap or inform (the time-stamp of a v1 trap), in hundredths of a second.
        /// </summary>
        public uint TimeStamp { get; set; }

        bool IsV2Trap
        {
            get { return Type == PduType.V2Trap || Type == PduType.Inform; }
        }

        /// <summary>
        /// sysUpTime.0 and snmpTrapOID.0 of this trap or inform.
        /// </summary>
        internal Vb[] TrapHeader()
        {
            return new[] { new Vb(SysUpTime, new TimeTicks(TimeStamp)), new Vb(SnmpTrapOid, (AsnType)TrapObjectID ?? new Null()) };
        }

        /// <summary>
        /// [type] { request-id, error-status, error-index, varbinds }; a v2 trap or inform gets
        /// sysUpTime.0 and snmpTrapOID.0 in front of the payload.
        /// </summary>
        internal byte[] Encode()
        {
            var vbs = new List<byte[]>();
            if (IsV2Trap)
                foreach (Vb vb in TrapHeader())
                    vbs.Add(vb.Encode());
            foreach (Vb vb in VbList)
                vbs.Add(vb.Encode());

            return Ber.Tlv((byte)Type,
                Ber.EncodeInteger(RequestId),
                Ber.EncodeInteger(ErrorStatus),
                Ber.EncodeInteger(ErrorIndex),
                Ber.Tlv(Ber.Sequence, vbs.ToArray()));
        }

        /// <summary>
        /// Reads a Get, Response, Set, Inform or V2Trap PDU.
        /// </summary>
        internal static Pdu Decode(BerReader reader)
        {
            byte tag = reader.PeekTag();
            if (tag == (byte)PduType.Trap || !Enum.IsDefined(typeof(PduType), (int)tag))
                throw new FormatException(string.Format("SNMP: unsupported PDU type 0x{0:X2}.", tag));

            BerReader content = reader.ReadConstructed(tag);
            var pdu = new Pdu
            {
                Type = (PduType)tag,
                RequestId = (int)content.ReadInteger(),
                ErrorStatus = (int)content.ReadInteger(),
                ErrorIndex = (int)content.ReadInteger()
            };
            pdu.ReadVbList(content);
            return pdu;
        }

        /// <summary>
        /// SEQUENCE OF SEQUENCE { name, value }; for a v2 trap or inform sysUpTime.0 and
        /// snmpTrapOID.0 go to TimeStamp and TrapObjectID instead of VbList.
        /// </summary>
        internal void ReadVbList(BerReader reader)
        {
            BerReader list = reader.ReadConstructed(Ber.Sequence);
            while (!list.AtEnd)
            {
                BerReader vb = list.ReadConstructed(Ber.Sequence);
                var oid = vb.ReadValue() as Oid;
                if (oid == null)
                    throw new FormatException("SNMP: varbind without object identifier.");
                AsnType value = vb.ReadValue();

                if (IsV2Trap && oid.Equals(SysUpTime))
                    TimeStamp = value is UInteger32 ? ((UInteger32)value).Value : 0;
                else if (IsV2Trap && oid.Equals(SnmpTrapOid))
                    TrapObjectID = value as Oid;
                else
                    VbList.Add(new Vb(oid, value));
            }
        }
    }
}
