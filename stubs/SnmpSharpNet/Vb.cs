// Part of a replacement for the SnmpSharpNet library, holding only what this project calls.
// Variable bindings: an OID with its value, and the list of them a PDU carries.
using System.Collections;
using System.Collections.Generic;

namespace SnmpSharpNet
{
    public class Vb
    {
        public Vb(Oid oid, AsnType value)
        {
            Oid = oid;
            Value = value;
        }

        public Oid Oid { get; private set; }

        public AsnType Value { get; private set; }

        /// <summary>
        /// SEQUENCE { name OBJECT IDENTIFIER, value }.
        /// </summary>
        internal byte[] Encode()
        {
            return Ber.Tlv(Ber.Sequence, Oid.Encode(), Value.Encode());
        }
    }

    /// <summary>
    /// The varbinds of a PDU, in order.
    /// </summary>
    public class VbCollection : IEnumerable<Vb>
    {
        readonly List<Vb> _vbs = new List<Vb>();

        public void Add(Vb vb)
        {
            _vbs.Add(vb);
        }

        public int Count
        {
            get { return _vbs.Count; }
        }

        public IEnumerator<Vb> GetEnumerator()
        {
            return _vbs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
