using System.Xml.Serialization;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    /// <summary>
    /// Defines the configuration data for a vibration.
    /// </summary>
    public class VibrationValueConfiguration
    {
        /// <summary>
        /// Configuration data allowing access to the x-direction
        /// of the vibration.
        /// </summary>
        ExtendedValueGroupConfiguration x;
        /// <summary>
        /// Configuration data allowing access to the y-direction
        /// of the vibration.
        /// </summary>
        ExtendedValueGroupConfiguration y;
        /// <summary>
        /// Configuration data allowing access to the z-direction
        /// of the vibration.
        /// </summary>
        ExtendedValueGroupConfiguration z;

        /// <summary>
        /// Initializes a new instance of the <see cref="VibrationValueConfiguration"/> class.
        /// </summary>
        public VibrationValueConfiguration()
        {
            // Each axis starts with its own value group, so callers can read the axis signals
            // without null checks until a setter replaces one.
            VibrationX = new ExtendedValueGroupConfiguration();
            VibrationY = new ExtendedValueGroupConfiguration();
            VibrationZ = new ExtendedValueGroupConfiguration();
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the x-direction of the vibration.
        /// </summary>
        /// <value>The configuration data.</value>
        public ExtendedValueGroupConfiguration VibrationX
        {
            get { return x; }
            set { x = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the y-direction of the vibration.
        /// </summary>
        /// <value>The configuration data.</value>
        public ExtendedValueGroupConfiguration VibrationY
        {
            get { return y; }
            set { y = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the z-direction of the vibration.
        /// </summary>
        /// <value>The configuration data.</value>
        public ExtendedValueGroupConfiguration VibrationZ
        {
            get { return z; }
            set { z = value; }
        }
    }
}
