// Part of a replacement for the SnmpSharpNet library, holding only what this project calls.
// Object identifier: the name of a variable, and also a value (e.g. snmpTrapOID.0).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SnmpSharpNet
{
    /// <summary>
    /// Equal by value, so it serves as a Dictionary key.
    /// </summary>
    public class Oid : AsnType
    {
        readonly uint[] _arcs;

        /// <summary>
        /// From dotted text, e.g. "1.3.6.1.2.1.1.3.0"; a leading dot is allowed (".0" is the single arc 0).
        /// Text that is not dotted numbers throws FormatException.
        /// </summary>
        public Oid(string oid)
        {
            string text = oid.Trim();
            if (text.StartsWith("."))
                text = text.Substring(1);
            _arcs = text.Length == 0
                ? new uint[0]
                : text.Split('.').Select(a => uint.Parse(a, NumberStyles.None, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// From BER content: the first byte(s) hold 40 * first arc + second arc, every arc in base 128.
        /// </summary>
        internal Oid(byte[] content)
        {
            var arcs = new List<uint>();
            ulong value = 0;
            int bits = 0;
            foreach (byte b in content)
            {
                value = (value << 7) | (uint)(b & 0x7F);
                bits += 7;
                if (bits > 63)
                    throw new FormatException("SNMP: object identifier arc too large.");
                if ((b & 0x80) != 0)
                    continue;

                if (arcs.Count == 0)
                {
                    uint first = value < 40 ? 0u : (value < 80 ? 1u : 2u);
                    arcs.Add(first);
                    arcs.Add((uint)(value - 40 * first));
                }
                else
                {
                    arcs.Add((uint)value);
                }
                value = 0;
                bits = 0;
            }
            if (bits != 0)
                throw new FormatException("SNMP: truncated object identifier.");
            _arcs = arcs.ToArray();
        }

        /// <summary>
        /// A single arc is written as that arc followed by 0, no arc as 0.0.
        /// </summary>
        internal override byte[] Encode()
        {
            var content = new List<byte>();
            ulong first = (_arcs.Length > 0 ? _arcs[0] * 40UL : 0UL) + (_arcs.Length > 1 ? _arcs[1] : 0UL);
            AddArc(content, first);
            for (int i = 2; i < _arcs.Length; i++)
                AddArc(content, _arcs[i]);
            return Ber.Tlv(Ber.ObjectIdentifier, content.ToArray());
        }

        static void AddArc(List<byte> content, ulong arc)
        {
            int start = content.Count;
            content.Add((byte)(arc & 0x7F));
            for (arc >>= 7; arc != 0; arc >>= 7)
                content.Insert(start, (byte)(0x80 | (arc & 0x7F)));
        }

        /// <summary>
        /// Dotted decimal without a leading dot, e.g. "1.3.6.1.2.1.1.3.0".
        /// </summary>
        public override string ToString()
        {
            return string.Join(".", _arcs.Select(a => a.ToString(CultureInfo.InvariantCulture)));
        }

        public override bool Equals(object obj)
        {
            var other = obj as Oid;
            return other != null && _arcs.SequenceEqual(other._arcs);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (uint arc in _arcs)
                hash = hash * 31 + (int)arc;
            return hash;
        }
    }
}
