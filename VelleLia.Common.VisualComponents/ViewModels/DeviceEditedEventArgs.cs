/*
 * Carries an edited signal together with the new value given for it to event handlers. Both are
 * set once in the constructor, and their private setters keep them read-only afterwards.
 */
using System;
using VelleLia.Common.Model.SignalValues;

namespace VelleLia.Common.VisualComponents.ViewModels
{
    public class DeviceEditedEventArgs<T> : EventArgs
    {
        private SignalValue<T> _signal;
        private T _newValue;

        public DeviceEditedEventArgs(SignalValue<T> signal, T newValue)
        {
            this.Signal = signal;
            this.NewValue = newValue;
        }

        public SignalValue<T> Signal
        {
            get { return _signal; }
            private set { _signal = value; }
        }
        public T NewValue
        {
            get { return _newValue; }
            private set { _newValue = value; }
        }
    }
}
