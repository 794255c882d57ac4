/*
 * Describes the SNMP Counter32 type, accepting uint, DateTime or TimeSpan as compatible .NET types
 * for its values.
 */
using System;
using VelleLia.Common.Configuration.Signals;

namespace VelleLia.Common.Communication.Snmp.Mib
{
    public class Counter32 : NumericType<uint>, ISignalDataType
    {
        public bool IsCompatible(System.Type type)
        {
            return type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(uint);
        }
    }
}
