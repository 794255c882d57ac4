/*
 * Wraps the network settings of a communication interface as typed signal values, each built from
 * the matching entry of a CommunicationInterfaceConfiguration. Addresses are held as IPAddress and
 * ports as uint, while on/off switches such as UseDHCP and WebInterfaceEnabled are int rather than
 * bool.
 */
using VelleLia.Common.Configuration.ConfigurationObjects;

namespace VelleLia.Common.Model.SignalValues.Groups
{
    public class CommunicationInterfaceValueGroup : ValueGroupBase
    {
        #region Constructor
        /// <summary>
        /// Every property is set here from config, and a null config throws NullReferenceException
        /// on the first member access.
        /// </summary>
        public CommunicationInterfaceValueGroup(CommunicationInterfaceConfiguration config)
        {
            MasterIP = new SignalValue<System.Net.IPAddress>(config.MasterIP);
            EncoderIP = new SignalValue<System.Net.IPAddress>(config.EncoderIP);
            MacAddress = new SignalValue<string>(config.MacAddress);
            DevicePort = new SignalValue<uint>(config.DevicePort);
            MasterPort = new SignalValue<uint>(config.MasterPort);
            GatewayIP = new SignalValue<System.Net.IPAddress>(config.GatewayIP);
            SubnetMask = new SignalValue<System.Net.IPAddress>(config.SubnetMask);
            TftpServerIP = new SignalValue<System.Net.IPAddress>(config.TftpServerIP);
            TftpServerPort = new SignalValue<uint>(config.TftpServerPort);

            UseDHCP = new SignalValue<int>(config.UseDHCP);
            WriteAccessPassword = new SignalValue<string>(config.WriteAccessPassword);
            WebInterfaceEnabled = new SignalValue<int>(config.WebInterfaceEnabled);
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// The properties have public setters, so any signal can be replaced after construction,
        /// and none of them is read from config again afterwards.
        /// </summary>
        public SignalValue<System.Net.IPAddress> MasterIP { get; set; }

        public SignalValue<System.Net.IPAddress> EncoderIP { get; set; }

        public SignalValue<string> MacAddress { get; set; }

        public SignalValue<uint> DevicePort { get; set; }

        public SignalValue<uint> MasterPort { get; set; }

        public SignalValue<System.Net.IPAddress> GatewayIP { get; set; }

        public SignalValue<System.Net.IPAddress> SubnetMask { get; set; }
        /// <summary>
        /// TftpServerIP and TftpServerPort together give the endpoint of the TFTP server.
        /// </summary>
        public SignalValue<System.Net.IPAddress> TftpServerIP { get; set; }

        public SignalValue<uint> TftpServerPort { get; set; }
    
        public SignalValue<int> UseDHCP { get; set; }

        public SignalValue<string> WriteAccessPassword { get; set; }

        public SignalValue<int> WebInterfaceEnabled { get; set; }
        #endregion
    }
}
