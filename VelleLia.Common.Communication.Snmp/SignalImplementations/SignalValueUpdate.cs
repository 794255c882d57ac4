/*
 * Records one change of a typed signal: its name, the value before the change, when it changed and
 * the new value. OldValue and TimeStamp can be set only by the three-argument constructor, while
 * Value and SignalName stay writable afterwards.
 */
using System;
using System.Runtime.CompilerServices;
using VelleLia.Common.Communication.Interfaces;

namespace VelleLia.Common.Communication.Snmp.SignalImplementations {
    internal class SignalValueUpdate<T> : ISignalValueUpdate<T> {

        private T _oldValue;
        private T _value;
        private string _signalName;
        private DateTime _timeStamp;

        /// <summary>
        /// Leaves OldValue at default(T) and TimeStamp at DateTime.MinValue, since their private
        /// setters are only reached through the other constructor.
        /// </summary>
        public SignalValueUpdate() {}

        public SignalValueUpdate(T oldValue, DateTime timeStamp, string signal)
        {
            OldValue = oldValue;
            TimeStamp = timeStamp;
            SignalName = signal;
        }
        public T OldValue {
            get { return _oldValue;}
            private set { _oldValue = value;}
        }
        public T Value {
            get { return _value; }
            set { _value = value;}
        }

        public string SignalName {
            get { return _signalName; }
            set { _signalName = value; }
        }

        public DateTime TimeStamp {
            get { return _timeStamp; }
            private set { _timeStamp = value; }
        }

        public void UpdateValueSilently(T value) {
            throw new NotSupportedException();
        }

        public string StringValue
        {
            get
            {
                // No constructor sets Value, so for a reference-typed T this throws until Value is
                // assigned.
                return Value.ToString();
            }
        }

        public event EventHandler ValueChanged = (s, ar) => { };
    }
}
