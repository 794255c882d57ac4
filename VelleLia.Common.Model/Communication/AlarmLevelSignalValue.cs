/*
 * Ties a typed signal value to one or more bits of a shared unsigned mask signal, so each alarm
 * level can report and change whether it is enabled. The constructor subscribes to the mask's
 * ValueChanged event. Each change recomputes IsEnabled from the mask ANDed with EnabledFilter, and
 * EnabledChanged fires only when that result flips. EnableAlarm and DisableAlarm set or clear the
 * filter bits through UpdateValueSilently.
 */
namespace VelleLia.Common.Model.Communication
{
    using System;

    using VelleLia.Common.Configuration.ConfigurationObjects;
    using VelleLia.Common.Model.SignalValues;

    public class AlarmLevelSignalValue<T> : SignalValue<T>
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="AlarmLevelSignalValue{T}"/>.
        /// </summary>
        public AlarmLevelSignalValue()
        {
            // do nothing
        }

        public AlarmLevelSignalValue(
            SignalConfiguration config,
            SignalValue<uint> enabledAlarmsSignal,
            uint enabledFilter)
            : base(config)
        {
            this.EnabledFilter = enabledFilter;

            this.EnabledAlarmsSignal = enabledAlarmsSignal;
            // IsEnabled is computed only in this handler, so it keeps its default false until the
            // mask signal first raises ValueChanged.
            this.EnabledAlarmsSignal.ValueChanged += this.OnEnabledAlarmsSignalChanged;
        }

        #endregion // Constructors

        #region Event handling
        /// <summary>
        /// The empty delegate lets the IsEnabled setter raise the event without a null check.
        /// </summary>
        public event EventHandler EnabledChanged = delegate { };

        private void OnEnabledAlarmsSignalChanged(object sender, EventArgs e)
        {
            // Any shared bit enables the alarm. For example, mask 0b0110 with filter 0b0010 gives
            // 0b0010, which is true; with filter 0b1000 it gives 0, which is false.
            this.IsEnabled = (this.EnabledAlarmsSignal.Value & this.EnabledFilter) != 0;
        }
        #endregion // Event handling

        #region Public properties
        public SignalValue<uint> EnabledAlarmsSignal { get; private set; }

        public uint EnabledFilter { get; private set; }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }

            private set
            {
                // Returning early on an unchanged value keeps EnabledChanged from firing on mask
                // changes that do not touch this alarm's bits.
                if (this._isEnabled == value)
                {
                    return;
                }

                this._isEnabled = value;
                this.EnabledChanged(this, EventArgs.Empty);
            }
        }
        #endregion // Public properties

        #region Public methods
        public void EnableAlarm()
        {
            // Only the filter bits are set; other alarms' bits are kept. For example, mask 0b0101
            // with filter 0b0010 becomes 0b0111.
            this.EnabledAlarmsSignal.UpdateValueSilently(this.EnabledAlarmsSignal.Value | this.EnabledFilter);
        }

        public void DisableAlarm()
        {
            // ANDing with the inverted filter clears only this alarm's bits. For example, mask
            // 0b0111 with filter 0b0010 becomes 0b0101.
            this.EnabledAlarmsSignal.UpdateValueSilently(this.EnabledAlarmsSignal.Value & (~this.EnabledFilter));
        }
        #endregion // Public methods
    }
}
