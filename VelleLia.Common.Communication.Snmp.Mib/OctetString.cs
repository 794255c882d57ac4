/*
 * Describes an SNMP octet-string type with a maximum length, accepting string or IPAddress values
 * as compatible .NET types.
 */
using System;
using System.Net;
using VelleLia.Common.Configuration.Signals;

namespace VelleLia.Common.Communication.Snmp.Mib
{
    public class OctetString : ISignalDataType
    {
        public OctetString(int size)
        {
            this.Size = size;
        }
        /// <summary>
        /// Maximum number of octets, taken by the factory from the SIZE clause or set to 65535 when
        /// there is none.
        /// </summary>
        public int Size
        {
            get;
            private set;
        }

        #region ISignalDataType Members

        public bool IsCompatible(Type type)
        {
            return type == typeof(string) || type == typeof(IPAddress);
        }

        #endregion
    }
}
