/*
 * Describes the SNMP Counter64 type, for which only ulong is accepted as a compatible .NET type.
 */
using System;
using VelleLia.Common.Configuration.Signals;

namespace VelleLia.Common.Communication.Snmp.Mib
{
    public class Counter64 :NumericType<ulong>, ISignalDataType
    {
        public bool IsCompatible(System.Type type)
        {
            return type == typeof(ulong);
        }
    }
}
