using System;
using Quavono.General.Events;
using VelleLia.Common.Configuration.ConfigurationObjects;
using VelleLia.Common.Configuration.Signals;
using VelleLia.Common.Communication.Interfaces;
using System.Xml.Serialization;

namespace VelleLia.Common.Model.SignalValues
{

    /// <summary>
    /// Use this class to model plain signal values
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class SignalValue<T> : Signal, ISignalValue<T>
    {
        private T m_value;
        private ISignalDataType m_type;

        public SignalValue()
            : base()
        {
        }

        /// <summary>
        /// A null configuration, or one without a data type, leaves DataType null and skips the
        /// type check.
        /// </summary>
        public SignalValue(SignalConfiguration config)
            : base(config)
        {
            if (config == null) return;
            if (config.DataType == null) return;

            DataType = config.DataType;

            // Fails as soon as the configured data type cannot hold T, so a mismatched signal is
            // never constructed.
            if (!DataType.IsCompatible(typeof(T)))
                throw new InvalidCastException(string.Format("Can't create a signal value of type {0} using a signal datatype {1} ({2})!", typeof(T).Name, DataType.GetType().Name, MibName));
        }

        /// <summary>
        /// Gets the value that the signal is holding. Setting the Value will implicitly broadcast a "value changed" event
        /// to all subscribers.
        /// </summary>
        /// <value>The value.</value>
        public T Value
        {
            get
            {
                return m_value;
            }
            // The value is stored through the overridable UpdateValue first, so listeners see the
            // new value. ValueChanged is raised even when the value is unchanged.
            set
            {
                UpdateValue(value);
                RaiseValueChanged();
            }
        }

        /// <summary>
        /// Edits the value (Note the difference between setting the value and editing the value. When setting the value, the value is updated
        /// without considering any edit restrictions that may be present. To honor the edit restrictions, this method should be used when editing values.
        /// </summary>
        /// <remarks>In terms of altering the underlying value, the method is equivalent to setting the value, the difference is that a listener
        /// can be registered to notify when an edit is requested - irrespectively of if the actual value was changed</remarks>
        /// <param name="newValue">The new value.</param>
        public void EditValue(T newValue)
        {
            // Nothing is stored here. The event carries the current value and the requested one,
            // and any change is left to the subscribers.
            ValueEdited(this, new ValueChangedEventArgs<T>(Value, newValue));
        }

        /// <summary>
        /// Fired when the value has been edited - even if the value was not alterered!
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<T>> ValueEdited = delegate { };

        /// <summary>
        /// Gets the string representation of the value.
        /// </summary>
        /// <value>The string representation of the value.</value>
        public override string StringValue
        {
            // A null value shows as "null". For a value type this is never the case.
            get { return Value != null ? Value.ToString() : "null"; }
        }

        /// <summary>
        /// Subclasses may override this method in order to modify how the value
        /// update is handled.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        protected virtual void UpdateValue(T newValue)
        {
            m_value = newValue;
        }

        /// <summary>
        /// Updates the value silently, that is, does not raise the ValueChanged event.
        /// </summary>
        /// <remarks>
        /// This is primarily meant as facility to update the value silently,
        /// in certain circumstances when you don't want constant event updates.
        /// For a configuration perspective this should be rare usage.
        /// </remarks>
        /// <param name="value">The value.</param>
        public void UpdateValueSilently(T value)
        {
            // Writes the field directly and bypasses UpdateValue, so overrides in subclasses do
            // not run on silent updates.
            m_value = value;
            RaiseSignalSilentlyUpdated();
        }

        /// <summary>
        /// Broadcasts an update to the observers of the ValueChanged event.
        /// </summary>
        /// <remarks>
        /// Usually, broadcasting will take place whenever the Value property
        /// is set. There are some cases, however when this is not 
        /// desirable, in such a case the Value property is set using UpdateValueSilently,
        /// which will not broadcast the change.
        /// </remarks>
        public override void BroadcastUpdate()
        {
            RaiseValueChanged();
        }

        public ISignalDataType DataType
        {
            get { return m_type; }
            private set { m_type = value; }
        }
    }
}
