using System;

namespace VelleLia.AdsDiagnostics.Core.Communication
{
    /// <summary>
    /// Provides information about changes in the connection status to the equipment.
    /// </summary>
    public class ConnectionStatusChangedEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionStatusChangedEventArgs"/> class.
        /// </summary>
        /// <param name="connectionStatus">if set to <c>true</c> if the system is connected, otherwise <c>false</c>.</param>
        public ConnectionStatusChangedEventArgs(Boolean connectionStatus)
        {
            // The flag is fixed at construction, so each status change is reported by raising a
            // new instance rather than by changing an existing one.
            IsConnected = connectionStatus;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether the system has a connection to the equipment.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the system has a connection; otherwise <c>false</c>.
        /// </value>
        public Boolean IsConnected
        {
            get;
            // The private setter makes the value read-only to handlers, so one handler cannot
            // alter what later handlers on the same event see.
            private set;
        }
        #endregion
    }
}
