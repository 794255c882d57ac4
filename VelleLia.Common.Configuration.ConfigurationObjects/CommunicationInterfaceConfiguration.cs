namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    /// <summary>
    /// This class provides a wrapper for the definition
    /// of the signal to use for a specified communication
    /// value.
    /// </summary>
    public class CommunicationInterfaceConfiguration
    {
        /// <summary>
        /// Configuration object allowing access to the
        /// master IP address.
        /// </summary>
        SignalConfiguration masterIp;
        /// <summary>
        /// Configuration object allowing access to the
        /// encoder IP address.
        /// </summary>
        SignalConfiguration encoderIp;
        /// <summary>
        /// Configuration object allowing access to the
        /// encoders MAC address.
        /// </summary>
        SignalConfiguration macAddress;
        /// <summary>
        /// Configuration object allowing access to the
        /// port of the encoder.
        /// </summary>
        SignalConfiguration devicePort;
        /// <summary>
        /// Configuration object allowing access to the
        /// master port.
        /// </summary>
        SignalConfiguration masterPort;
        /// <summary>
        /// Configuration object allowing access to the
        /// gateway IP address.
        /// </summary>
        SignalConfiguration gatewayIp;
        /// <summary>
        /// Configuration object allowing access to the
        /// subnet width.
        /// </summary>
        SignalConfiguration subnetMask;
        /// <summary>
        /// Configuration object allowing access to the
        /// tftp server IP address.
        /// </summary>
        SignalConfiguration tftpServerIp;
        /// <summary>
        /// Configuration object allowing access to the
        /// tftp server port.
        /// </summary>
        SignalConfiguration tftpServerPort;
        /// <summary>
        /// Configuration object allowing access to the
        /// use of the dynamic host configuration protocol.
        /// </summary>
        SignalConfiguration useDhcp;
        /// <summary>
        /// Configuration object allowing access to the
        /// password.
        /// </summary>
        SignalConfiguration writeAccessPassword;
        /// <summary>
        /// Configuration object allowing access to whether web interface should be enabled or disabled.
        /// </summary>
        SignalConfiguration webInterfaceEnabled;

        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the master IP address.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration MasterIP
        {
            // No signal in this class is created by default. Each one is null until it is set or
            // loaded.
            get { return masterIp; }
            set { masterIp = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the encoder IP address.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration EncoderIP
        {
            get { return encoderIp; }
            set { encoderIp = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the encoders MAC address.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration MacAddress
        {
            get { return macAddress; }
            set { macAddress = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the device port.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration DevicePort
        {
            get { return devicePort; }
            set { devicePort = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the master port.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration MasterPort
        {
            get { return masterPort; }
            set { masterPort = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the gateway IP address.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration GatewayIP
        {
            get { return gatewayIp; }
            set { gatewayIp = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the subnetwork mask.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration SubnetMask
        {
            get { return subnetMask; }
            set { subnetMask = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the tftp server IP address.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration TftpServerIP
        {
            get { return tftpServerIp; }
            set { tftpServerIp = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the tftp server port.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration TftpServerPort
        {
            get { return tftpServerPort; }
            set { tftpServerPort = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the udse of dynamic host configuration protocol.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration UseDHCP
        {
            get { return useDhcp; }
            set { useDhcp = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the write access password.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration WriteAccessPassword
        {
            get { return writeAccessPassword; }
            set { writeAccessPassword = value; }
        }
        /// <summary>
        /// Configuration object allowing access to whether web interface should be enabled or disabled.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration WebInterfaceEnabled
        {
            get { return webInterfaceEnabled; }
            set { webInterfaceEnabled = value; }
        }
    }
}
