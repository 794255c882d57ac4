// Part of a replacement for the SnmpSharpNet library, holding only what this project calls.
// BER (basic encoding rules) writing and reading as SNMP v1/v2c messages use them.
using System;
using System.Collections.Generic;

namespace SnmpSharpNet
{
    /// <summary>
    /// BER tags and the writing half: every value is written as one tag-length-content block.
    /// </summary>
    internal static class Ber
    {
        internal const byte Integer = 0x02;
        internal const byte OctetString = 0x04;
        internal const byte Null = 0x05;
        internal const byte ObjectIdentifier = 0x06;
        internal const byte Sequence = 0x30;
        internal const byte IpAddress = 0x40;
        internal const byte Counter32 = 0x41;
        internal const byte Gauge32 = 0x42;
        internal const byte TimeTicks = 0x43;
        internal const byte Counter64 = 0x46;
        // v2c exceptions in a response varbind; they carry no content.
        internal const byte NoSuchObject = 0x80;
        internal const byte NoSuchInstance = 0x81;
        internal const byte EndOfMibView = 0x82;

        /// <summary>
        /// One block: tag, length (short form below 128, else 0x8n and n bytes), then the parts in order.
        /// </summary>
        internal static byte[] Tlv(byte tag, params byte[][] parts)
        {
            int length = 0;
            foreach (byte[] part in parts)
                length += part.Length;

            var block = new List<byte>(length + 6) { tag };
            if (length < 0x80)
            {
                block.Add((byte)length);
            }
            else
            {
                var lengthBytes = new List<byte>();
                for (int l = length; l > 0; l >>= 8)
                    lengthBytes.Insert(0, (byte)l);
                block.Add((byte)(0x80 | lengthBytes.Count));
                block.AddRange(lengthBytes);
            }
            foreach (byte[] part in parts)
                block.AddRange(part);
            return block.ToArray();
        }

        /// <summary>
        /// Shortest two's complement form, e.g. 127 gives 7F, 128 gives 00 80, -1 gives FF.
        /// </summary>
        internal static byte[] Signed(long value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)value);
                value >>= 8;
            }
            while (!((value == 0 && (bytes[0] & 0x80) == 0) || (value == -1 && (bytes[0] & 0x80) != 0)));
            return bytes.ToArray();
        }

        /// <summary>
        /// Unsigned value as a non-negative integer: a leading 00 when the top bit is set,
        /// e.g. 0xFFFFFFFF gives 00 FF FF FF FF.
        /// </summary>
        internal static byte[] Unsigned(ulong value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)value);
                value >>= 8;
            }
            while (value != 0);
            if ((bytes[0] & 0x80) != 0)
                bytes.Insert(0, 0);
            return bytes.ToArray();
        }

        internal static byte[] EncodeInteger(long value)
        {
            return Tlv(Integer, Signed(value));
        }
    }

    /// <summary>
    /// The reading half: reads blocks from buffer[position..end); every read checks that the block
    /// lies inside that range, so a reader never looks past the end of its enclosing sequence.
    /// </summary>
    internal class BerReader
    {
        readonly byte[] _buffer;
        int _position;
        readonly int _end;

        internal BerReader(byte[] buffer, int position, int end)
        {
            _buffer = buffer;
            _position = position;
            _end = end;
        }

        internal bool AtEnd
        {
            get { return _position >= _end; }
        }

        internal byte PeekTag()
        {
            if (_position >= _end)
                throw new FormatException("SNMP: unexpected end of data.");
            return _buffer[_position];
        }

        /// <summary>
        /// Reads one block's tag and length and returns its tag; start is where its content begins.
        /// </summary>
        internal byte ReadHeader(out int start, out int length)
        {
            byte tag = PeekTag();
            int position = _position + 1;
            if (position >= _end)
                throw new FormatException("SNMP: truncated length.");

            int first = _buffer[position++];
            if (first < 0x80)
            {
                length = first;
            }
            else
            {
                int count = first & 0x7F;
                if (count == 0 || count > 4 || position + count > _end)
                    throw new FormatException("SNMP: unsupported length encoding.");
                length = 0;
                for (int i = 0; i < count; i++)
                    length = (length << 8) | _buffer[position++];
                if (length < 0)
                    throw new FormatException("SNMP: length out of range.");
            }

            if (length > _end - position)
                throw new FormatException("SNMP: block runs past the end of its sequence.");

            start = position;
            _position = position + length;
            return tag;
        }

        /// <summary>
        /// Reads a block with the given tag and returns a reader over its content.
        /// </summary>
        internal BerReader ReadConstructed(byte expectedTag)
        {
            int start, length;
            byte tag = ReadHeader(out start, out length);
            if (tag != expectedTag)
                throw new FormatException(string.Format("SNMP: expected tag 0x{0:X2}, found 0x{1:X2}.", expectedTag, tag));
            return new BerReader(_buffer, start, start + length);
        }

        internal byte[] ReadContent(byte expectedTag)
        {
            int start, length;
            byte tag = ReadHeader(out start, out length);
            if (tag != expectedTag)
                throw new FormatException(string.Format("SNMP: expected tag 0x{0:X2}, found 0x{1:X2}.", expectedTag, tag));
            return Copy(start, length);
        }

        internal long ReadInteger()
        {
            return ToSigned(ReadContent(Ber.Integer));
        }

        /// <summary>
        /// Reads any value a varbind (or a v1 trap header) can hold.
        /// </summary>
        internal AsnType ReadValue()
        {
            int start, length;
            byte tag = ReadHeader(out start, out length);
            byte[] content = Copy(start, length);
            switch (tag)
            {
                case Ber.Integer:
                    return new Integer32((int)ToSigned(content));
                case Ber.OctetString:
                    return new OctetString(content);
                case Ber.Null:
                case Ber.NoSuchObject:
                case Ber.NoSuchInstance:
                case Ber.EndOfMibView:
                    return new Null();
                case Ber.ObjectIdentifier:
                    return new Oid(content);
                case Ber.IpAddress:
                    return new IpAddress(content);
                case Ber.Counter32:
                    return new Counter32((uint)ToUnsigned(content));
                case Ber.Gauge32:
                    return new UInteger32((uint)ToUnsigned(content));
                case Ber.TimeTicks:
                    return new TimeTicks((uint)ToUnsigned(content));
                case Ber.Counter64:
                    return new Counter64(ToUnsigned(content));
                default:
                    throw new FormatException(string.Format("SNMP: unsupported value type 0x{0:X2}.", tag));
            }
        }

        byte[] Copy(int start, int length)
        {
            var content = new byte[length];
            Array.Copy(_buffer, start, content, 0, length);
            return content;
        }

        static long ToSigned(byte[] content)
        {
            if (content.Length == 0 || content.Length > 8)
                throw new FormatException("SNMP: bad integer length.");
            long value = (sbyte)content[0];
            for (int i = 1; i < content.Length; i++)
                value = (value << 8) | content[i];
            return value;
        }

        /// <summary>
        /// Unsigned types read as plain big-endian numbers (a leading 00 adds nothing); agents
        /// that drop the leading 00 of a value with the top bit set still read right.
        /// </summary>
        static ulong ToUnsigned(byte[] content)
        {
            if (content.Length == 0 || content.Length > 9)
                throw new FormatException("SNMP: bad unsigned integer length.");
            ulong value = 0;
            foreach (byte b in content)
                value = (value << 8) | b;
            return value;
        }
    }
}
