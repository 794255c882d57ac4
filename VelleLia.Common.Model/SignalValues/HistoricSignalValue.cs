/*
 * Keeps a timestamped record of the values a signal receives, keyed by DateTime.Now at each
 * update.
 */
namespace VelleLia.Common.Model.SignalValues
{
    using System;
    using System.Collections.Generic;

    using VelleLia.Common.Configuration.ConfigurationObjects;

    [Serializable]
    public class HistoricSignalValue<T> : SignalValue<T>
    {
        #region Constructors
        public HistoricSignalValue()
        {
            // do nothing
        }

        public HistoricSignalValue(SignalConfiguration config)
            : base(config)
        {
            this.HistoricValues = new Dictionary<DateTime, T>();
        }
        #endregion // Constructors

        #region Protected methods
        protected override void UpdateValue(T newValue)
        {
            // The base class stores the current value first, and only then is the value recorded
            // in the history.
            base.UpdateValue(newValue);

            var now = DateTime.Now;
            // The dictionary allows one entry per key, so if two updates read the same
            // DateTime.Now, only the first value is kept.
            if (!this.HistoricValues.ContainsKey(now))
            {
                this.HistoricValues.Add(now, newValue);
            }
        }
        #endregion // Protected methods

        #region Properties
        public Dictionary<DateTime, T> HistoricValues { get; private set; }
        #endregion // Properties
    }
}
