// Part of a replacement for the SnmpSharpNet library, holding only what this project calls.
// The SNMP value types that requests, replies and traps carry.
using System.Globalization;
using System.Net;
using System.Text;

namespace SnmpSharpNet
{
    /// <summary>
    /// Base of every SNMP value; a value writes itself as one BER block.
    /// </summary>
    public abstract class AsnType
    {
        internal abstract byte[] Encode();
    }

    /// <summary>
    /// INTEGER / Integer32.
    /// </summary>
    public class Integer32 : AsnType
    {
        public Integer32(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }

        internal override byte[] Encode()
        {
            return Ber.EncodeInteger(Value);
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Unsigned32 / Gauge32 (one wire type); Counter32 and TimeTicks are unsigned 32-bit values too.
    /// </summary>
    public class UInteger32 : AsnType
    {
        public UInteger32(uint value)
        {
            Value = value;
        }

        public uint Value { get; private set; }

        internal virtual byte Tag
        {
            get { return Ber.Gauge32; }
        }

        internal override byte[] Encode()
        {
            return Ber.Tlv(Tag, Ber.Unsigned(Value));
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    public class Counter32 : UInteger32
    {
        public Counter32(uint value)
            : base(value)
        {
        }

        internal override byte Tag
        {
            get { return Ber.Counter32; }
        }
    }

    /// <summary>
    /// Hundredths of a second, e.g. sysUpTime.
    /// </summary>
    public class TimeTicks : UInteger32
    {
        public TimeTicks(uint value)
            : base(value)
        {
        }

        internal override byte Tag
        {
            get { return Ber.TimeTicks; }
        }
    }

    public class Counter64 : AsnType
    {
        public Counter64(ulong value)
        {
            Value = value;
        }

        public ulong Value { get; private set; }

        internal override byte[] Encode()
        {
            return Ber.Tlv(Ber.Counter64, Ber.Unsigned(Value));
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// OCTET STRING; text goes on the wire as UTF-8 and is read back the same way (null as empty).
    /// </summary>
    public class OctetString : AsnType
    {
        readonly byte[] _data;

        public OctetString(string value)
        {
            _data = Encoding.UTF8.GetBytes(value ?? string.Empty);
        }

        internal OctetString(byte[] data)
        {
            _data = data;
        }

        internal override byte[] Encode()
        {
            return Ber.Tlv(Ber.OctetString, _data);
        }

        public override string ToString()
        {
            return Encoding.UTF8.GetString(_data);
        }
    }

    /// <summary>
    /// NULL; a reply's noSuchObject, noSuchInstance and endOfMibView are read as Null as well.
    /// </summary>
    public class Null : AsnType
    {
        internal override byte[] Encode()
        {
            return Ber.Tlv(Ber.Null);
        }

        public override string ToString()
        {
            return "Null";
        }
    }

    /// <summary>
    /// IpAddress (4 bytes), e.g. the agent address of a v1 trap.
    /// </summary>
    public class IpAddress : AsnType
    {
        readonly byte[] _data;

        internal IpAddress(byte[] data)
        {
            _data = data;
        }

        internal override byte[] Encode()
        {
            return Ber.Tlv(Ber.IpAddress, _data);
        }

        public override string ToString()
        {
            return _data.Length == 4 ? new IPAddress(_data).ToString() : string.Empty;
        }
    }
}
