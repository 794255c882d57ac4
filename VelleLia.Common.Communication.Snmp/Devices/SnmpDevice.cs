/*
 * Wraps one SNMP agent so that signals can be read and written as Get and Set PDUs. Each read or
 * write turns the signals into a variable binding collection through AsnConverter. It then sends
 * that collection under a per-device lock, using the communicator's current SNMP version, and
 * writes the response back into the signals. A null reply from the agent call is returned as
 * false. Updates queued with AddUpdatedSignal are delivered as one MessageReceived batch by
 * SendSignalUpdatedEvent, which then starts a new batch.
 */
using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Communication.Snmp.Helpers;
using SnmpSharpNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace VelleLia.Common.Communication.Snmp.Devices
{
    internal class SnmpDevice
    {
        /// <summary>
        /// Every request reads SelectedSnmpVersion from here, so a version change takes effect on
        /// the next call.
        /// </summary>
        readonly SnmpCommunicator m_communicator;

        SimpleSnmp m_agent;
        /// <summary>
        /// Serializes all Get and Set requests made through these methods, so only one PDU per
        /// device is in flight from them.
        /// </summary>
        readonly object m_lock = new object();
        /// <summary>
        /// Pending batch of updates. Null means nothing is queued; the list is created on the first
        /// AddUpdatedSignal.
        /// </summary>
        List<ISignalUpdate> m_updatedValues;

        public SnmpDevice(SnmpCommunicator snmpCommunicator, SimpleSnmp simpleSnmp)
        {
            m_communicator = snmpCommunicator;
            m_agent = simpleSnmp;
            // The endpoint is taken once from the agent's peer address and port and is not
            // refreshed afterwards.
            IPEndPoint = new IPEndPoint(m_agent.PeerIP, m_agent.PeerPort);
        }

        public IPEndPoint IPEndPoint { get; private set; }
        /// <summary>
        /// The setter is public and the getter private, so callers can attach a handler but cannot
        /// read or raise it.
        /// </summary>
        public EventHandler<MessageReceivedEventArgs> MessageReceived { private get; set; }

        internal void SendSignalUpdatedEvent()
        {
            // With no handler the queued batch is kept rather than dropped, so it keeps growing
            // until a handler is set and the event fires.
            if (MessageReceived == null)
                return;

            MessageReceived(this, new MessageReceivedEventArgs(m_updatedValues));
            // Clearing after delivery hands the list to the handler, and the next AddUpdatedSignal
            // starts a fresh batch.
            m_updatedValues = null;
        }

        internal void AddUpdatedSignal(ISignalUpdate data)
        {
            if (m_updatedValues == null)
                m_updatedValues = new List<ISignalUpdate>();

            m_updatedValues.Add(data);
        }

        internal bool GetValue(ISignal signal)
        {
            lock (m_lock)
            {
                var pdu = new Pdu(AsnConverter.GetVbCollectionFromSignal(signal)) { Type = PduType.Get };
                Dictionary<Oid, AsnType> result = null;

                result = m_agent.Get(m_communicator.SelectedSnmpVersion, pdu);

                if (result != null)
                {
                    // Only the first entry of the response is applied, matching the single binding
                    // built from one signal.
                    AsnConverter.UpdateSignalFromResult(signal, result.FirstOrDefault());
                    return true;
                }

                return false;
            }
        }

        internal bool GetValues(List<ISignal> signals)
        {
            lock (m_lock)
            {
                var pdu = new Pdu(AsnConverter.GetVbCollectionFromSignals(signals)) { Type = PduType.Get };
                Dictionary<Oid, AsnType> result = null;

                result = m_agent.Get(m_communicator.SelectedSnmpVersion, pdu);

                if (result != null)
                {
                    // The whole response is passed at once, and AsnConverter matches its entries
                    // to the signals.
                    AsnConverter.UpdateSignalsFromResult(signals, result);
                    return true;
                }

                return false;
            }
        }

        internal bool SetValues(List<ISignal> signals)
        {
            lock (m_lock)
            {
                // The same conversion as for reads is used; only the PDU type differs.
                var pdu = new Pdu(AsnConverter.GetVbCollectionFromSignals(signals)) { Type = PduType.Set };

                Dictionary<Oid, AsnType> result = null;

                result = m_agent.Set(m_communicator.SelectedSnmpVersion, pdu);

                if (result != null)
                {
                    // The agent's Set response is written back into the signals, so they hold what
                    // the agent reports rather than only what was sent.
                    AsnConverter.UpdateSignalsFromResult(signals, result);
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Typed form of the single-signal read, following the same request and update path.
        /// </summary>
        internal bool GetValue<T>(ISignalValue<T> signal)
        {
            lock (m_lock)
            {
                var pdu = new Pdu(AsnConverter.GetVbCollectionFromSignal(signal)) { Type = PduType.Get };
                Dictionary<Oid, AsnType> result = null;

                result = m_agent.Get(m_communicator.SelectedSnmpVersion, pdu);

                if (result != null)
                {
                    AsnConverter.UpdateSignalFromResult(signal, result.FirstOrDefault());
                    return true;
                }

                return false;
            }
        }


        internal bool SetValues(Dictionary<ISignal, object> newValues)
        {
            lock (m_lock)
            {
                VbCollection vbs = AsnConverter.GetVbCollectionFromNewValues(newValues);
                // A value that could not be converted sends nothing and reports the set as failed.
                if (vbs == null)
                    return false;
                var pdu = new Pdu(vbs) { Type = PduType.Set };

                Dictionary<Oid, AsnType> result = null;

                result = m_agent.Set(m_communicator.SelectedSnmpVersion, pdu);

                if (result != null)
                {
                    AsnConverter.UpdateSignalsFromResult(newValues, result);
                    return true;
                }

                return false;
            }
        }
        internal bool SetValue<T>(ISignalValue<T> signal, T newValue)
        {
            lock (m_lock)
            {
                // The binding is built from the signal together with newValue. The signal itself
                // changes only afterwards, from the agent's response, not directly from newValue.
                var pdu = new Pdu(AsnConverter.GetVbCollectionFromSignal(signal, newValue)) { Type = PduType.Set };
                Dictionary<Oid, AsnType> result = null;

                result = m_agent.Set(m_communicator.SelectedSnmpVersion, pdu);

                if (result != null)
                {
                    AsnConverter.UpdateSignalFromResult(signal, result.FirstOrDefault());
                    return true;
                }

                return false;
            }
        }


        internal bool SetValues<T>(Dictionary<ISignalValue<T>, T> newValues)
        {
            lock (m_lock)
            {
                // Every entry of the dictionary goes out in one Set PDU, so the agent receives
                // them as a single request.
                var pdu = new Pdu(AsnConverter.GetVbCollectionFromNewValues<T>(newValues)) { Type = PduType.Set };

                Dictionary<Oid, AsnType> result = null;

                result = m_agent.Set(m_communicator.SelectedSnmpVersion, pdu);

                if (result != null)
                {
                    AsnConverter.UpdateSignalsFromResult<T>(newValues, result);
                    return true;
                }

                return false;
            }
        }

        internal bool SetValue(ISignal signal, object newValue)
        {
            lock (m_lock)
            {
                // The cast to dynamic picks the GetVbCollectionFromSignal overload at run time
                // from newValue's actual type. A null result means the value was not converted,
                // and no request is sent.
                VbCollection vbs = AsnConverter.GetVbCollectionFromSignal(signal, (dynamic)newValue);
                if (vbs == null)
                    return false;
                var pdu = new Pdu(vbs) { Type = PduType.Set };
                Dictionary<Oid, AsnType> result = null;

                result = m_agent.Set(m_communicator.SelectedSnmpVersion, pdu);

                if (result != null)
                {
                    AsnConverter.UpdateSignalFromResult(signal, result.FirstOrDefault());
                    return true;
                }

                return false;
            }
        }
    }
}
