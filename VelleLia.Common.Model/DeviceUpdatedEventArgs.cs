/*
 * Event arguments carrying a list of updated signals. The list reference is stored as given, so
 * later changes to that list are visible to handlers, and null is accepted.
 */
namespace VelleLia.Common.Model
{
    using System;
    using System.Collections.Generic;

    using VelleLia.Common.Model.SignalValues;

    public class DeviceUpdatedEventArgs : EventArgs
    {
        #region Constructors
        public DeviceUpdatedEventArgs(List<Signal> updatedSignals)
        {
            this.UpdatedSignals = updatedSignals;
        }
        #endregion // Constructors

        #region Public properties
        public List<Signal> UpdatedSignals { get; private set; }
        #endregion // Public properties
    }
}
