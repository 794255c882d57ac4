/*
 * Describes the SNMP Integer32 type, which the factory also uses for plain INTEGER syntax; only
 * int is compatible.
 */
using System;
using VelleLia.Common.Configuration.Signals;

namespace VelleLia.Common.Communication.Snmp.Mib
{
    public class Integer32 : NumericType<int>, ISignalDataType
    {
        public bool IsCompatible(System.Type type)
        {
            return type == typeof(int);
        }
    }
}
