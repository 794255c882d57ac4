/*
 * Describes the SNMP Gauge32 type, for which only uint is accepted as a compatible .NET type.
 */
using System;
using VelleLia.Common.Configuration.Signals;

namespace VelleLia.Common.Communication.Snmp.Mib
{
    public class Gauge32 : NumericType<uint>, ISignalDataType
    {
        public bool IsCompatible(System.Type type)
        {
            return type == typeof(uint);
        }
    }
}
