using System;
using VelleLia.Common.Model.SignalValues;

namespace VelleLia.Common.VisualComponents.ViewModels
{
    /// <summary>
    /// Carries the edited signal and the new value for it. Both are set only once, in the
    /// constructor, and are read-only to receivers.
    /// </summary>
    public class DeviceEditedEventArgs<T> : EventArgs
    {
        private SignalValue<T> _s;
        private T _newValue;

        public DeviceEditedEventArgs(SignalValue<T> s, T newValue)
        {
            this.Signal = s;
            this.NewValue = newValue;
        }

        public SignalValue<T> Signal
        {
            get { return _s; }
            private set { _s = value; }
        }
        public T NewValue
        {
            get { return _newValue; }
            private set { _newValue = value; }
        }
    }
}
