/*
 * Hands callers an ICommunicator; both paths return the shared SnmpCommunicator.Instance.
 */
using System;
using VelleLia.Common.Communication;
using VelleLia.Common.Communication.Snmp;

namespace VelleLia.Common.Communication.Suppliers
{
    public static class CommunicationProvider
    {
        private static ICommunicator GetCommunicator(CommunicatorType communicatorType = CommunicatorType.SNMP)
        {
            switch (communicatorType) {
                case CommunicatorType.SNMP:
                    return SnmpCommunicator.Instance;
            }

            // Only a value cast from an integer outside the enum, such as (CommunicatorType)5,
            // reaches this throw.
            throw new NotImplementedException("Unknown communicator type: " + communicatorType);
        }

        public static ICommunicator Communicator
        {
            // Returns the SNMP instance directly rather than going through GetCommunicator.
            get { return SnmpCommunicator.Instance; }
        }
    }

    public enum CommunicatorType
    {
        SNMP
    }
}
