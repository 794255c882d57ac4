using VelleLia.AdsDiagnostics.Language.Properties;

namespace VelleLia.AdsDiagnostics.States
{
    /// <summary>
    /// The errors that can occur when connecting to the device.
    /// </summary>
    public enum ConnectionError
    {
        /// <summary>
        /// The SNMP port is unavailable.
        /// </summary>
        SnmpPortUnavailable,

        /// <summary>
        /// The SNMP Trap port is unavailable.
        /// </summary>
        SnmpTrapPortUnavailable,

        /// <summary>
        /// The TFTP port is unavailable.
        /// </summary>
        TFTPPortUnavailable,

        /// <summary>
        /// The subnet doesn't match.
        /// </summary>
        SubnetMismatch,

        /// <summary>
        /// File transfers are not working.
        /// </summary>
        FileTransfersNotWorking,

        /// <summary>
        /// SNMP Trap messages are not working.
        /// </summary>
        SnmpTrapMessagesNotWorking,

        /// <summary>
        /// The MIB file on the device and the local MIB file don't match.
        /// </summary>
        MibFileMismatch,

        /// <summary>
        /// The version of the device doesn't match the expected version.
        /// </summary>
        VersionMismatch
    }

    /// <summary>
    /// Provides a description of a <see cref="ConnectionError"/> value.
    /// </summary>
    public class ConnectionErrorDescription
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionErrorDescription"/> class.
        /// </summary>
        /// <param name="error"> The connection error. </param>
        public ConnectionErrorDescription(ConnectionError error)
        {
            ConnectionError = error;
        }

        #endregion

        #region ConnectionError

        /// <summary>
        /// Set only by the constructor through the private setter, so an instance keeps one error
        /// for life.
        /// </summary>
        private ConnectionError connectionError;

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        public ConnectionError ConnectionError
        {
            get { return connectionError; }
            private set { connectionError = value; }
        }

        #endregion

        #region Description

        /// <summary>
        /// Gets a description string of the error.
        /// </summary>
        public string Description
        {
            get
            {
                // Cases are not in the enum's declared order. A member added to the enum without a
                // case here falls through to an empty string.
                switch (ConnectionError)
                {
                    case ConnectionError.SnmpPortUnavailable:
                        return Language.Properties.Resources.ConnectionErrorSnmpPort;
                    case ConnectionError.SnmpTrapPortUnavailable:
                        return Language.Properties.Resources.ConnectionErrorSnmpTrapPort;
                    case ConnectionError.SubnetMismatch:
                        return Language.Properties.Resources.ConnectionErrorSubnet;
                    case ConnectionError.TFTPPortUnavailable:
                        return Language.Properties.Resources.ConnectionErrorTftpPort;
                    case ConnectionError.FileTransfersNotWorking:
                        return Language.Properties.Resources.FileTransfersNotWorking;
                    case ConnectionError.SnmpTrapMessagesNotWorking:
                        return Language.Properties.Resources.SnmpTrapMessagesNotWorking;
                    case ConnectionError.MibFileMismatch:
                        return Language.Properties.Resources.MibFileMismatch;
                    case ConnectionError.VersionMismatch:
                        return Language.Properties.Resources.VersionMismatch;
                }

                // Also reached for any integer cast to ConnectionError that is not a named member.
                return string.Empty;
            }
        }

        #endregion

        #region OnlyRelevantOnline

        /// <summary>
        /// Gets a value indicating if the error is relevant only when the application is online.
        /// </summary>
        public bool OnlyRelevantOnline
        {
            // Only SubnetMismatch counts as online-only; every other error is treated as relevant
            // at all times.
            get { return ConnectionError == ConnectionError.SubnetMismatch; }
        }

        #endregion
    }
}
