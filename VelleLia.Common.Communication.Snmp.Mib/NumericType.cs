/*
 * Base for numeric SNMP types, holding a map from values of type T to names; the constructor
 * creates the map empty.
 */
using System;
using System.Collections.Generic;

namespace VelleLia.Common.Communication.Snmp.Mib
{
    public abstract class NumericType<T>
    {
        public NumericType()
        {
            this.DefinedValues = new Dictionary<T, string>();
        }
        public Dictionary<T, String> DefinedValues
        {
            get;
            private set;
        }
    }
}
