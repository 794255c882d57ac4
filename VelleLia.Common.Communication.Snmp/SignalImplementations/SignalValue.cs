/*
 * Holds one named signal value of type T and raises ValueChanged each time the value is assigned
 * through the Value property, while UpdateValueSilently stores a value without any notification.
 */
using System;
using VelleLia.Common.Communication.Interfaces;

namespace VelleLia.Common.Communication.Snmp.SignalImplementations
{
    class SignalValue<T> : ISignalValue<T>
    {
        private T _value;

        #region ctors

        public SignalValue()
        {
        }

        public SignalValue(string signal, T value)
        {
            SignalName = signal;
            Value = value;
        }
        #endregion

        #region ISignalValue Implementierung

        public string SignalName { get; set; }
        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // The event fires on every assignment, even when the new value equals the old one,
                // and also when the constructor sets the initial value.
                ValueChanged(this, EventArgs.Empty);
            }
        }

        public void UpdateValueSilently(T value)
        {
            _value = value;
        }

        #region LoggerStuff

        public string StringValue
        {
            // For a reference type T this throws when Value is null, because ToString is called on
            // it directly.
            get { return Value.ToString(); }
        }

        #endregion

        #region ISignal Implementierung

        /// <summary>
        /// Starting with an empty handler keeps the event from ever being null, so the Value setter
        /// can raise it without a null check.
        /// </summary>
        public event EventHandler ValueChanged = new EventHandler((s, e) => { });
        
        #endregion
        
        #endregion
    }
}
