using System;
using System.Collections.Generic;
using VelleLia.Common.Model;

namespace VelleLia.AdsDiagnostics.Core.Communication
{
    /// <summary>
    /// Provides information about the <see cref="Alarm"/>s received.
    /// </summary>
    public class AlarmReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="alarms">The alarms.</param>
        public AlarmReceivedEventArgs(List<Alarm> alarms)
        {
            // The list reference is stored as passed, not copied, and null is not rejected.
            // Handlers share the caller's instance and see any later changes to it.
            Alarms = alarms;
        }

        /// <summary>
        /// Gets the alarms.
        /// </summary>
        /// <value>
        /// The alarms.
        /// </value>
        public List<Alarm> Alarms
        {
            get;
            private set;
        }
    }
}
