using System;
using System.Xml.Serialization;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    /// <summary>
    /// Defines the configuration data for a specific sensor value.
    /// </summary>
    [Serializable()]
    public class BasicValueGroupConfiguration
    {
        /// <summary>
        /// Configuration object for the initial value.
        /// </summary>
        SignalConfiguration initial;
        /// <summary>
        /// Configuration object for the actual value.
        /// </summary>
        SignalConfiguration actual;
        /// <summary>
        /// Configuration object for the customer alarm upper limit.
        /// </summary>
        SignalConfiguration customerAlarmLevelMax;
        /// <summary>
        /// Configuration object for the customer alarm lower limit.
        /// </summary>
        SignalConfiguration customerAlarmLevelMin;
        /// <summary>
        /// Configuration object for the manufacturer alarm upper limit.
        /// </summary>
        SignalConfiguration manufacturerAlarmLevelMax;
        /// <summary>
        /// Configuration object for the manufacturer alarm lower limit.
        /// </summary>
        SignalConfiguration manufacturerAlarmLevelMin;

        /// <summary>
        /// Initial is not created here and stays null unless it is set. Every other signal starts
        /// as an empty configuration.
        /// </summary>
        public BasicValueGroupConfiguration()
        {
            Actual = new SignalConfiguration();
            CustomerAlarmLevelMax = new SignalConfiguration();
            CustomerAlarmLevelMin = new SignalConfiguration();
            ManufacturerAlarmLevelMax = new SignalConfiguration();
            ManufacturerAlarmLevelMin = new SignalConfiguration();
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the initial value of the sensor.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration Initial
        {
            get { return initial; }
            set { initial = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the actual value of the sensor.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration Actual
        {
            get { return actual; }
            set { actual = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the customer alarm upper limit
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration CustomerAlarmLevelMax
        {
            get { return customerAlarmLevelMax; }
            set { customerAlarmLevelMax = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the customer alarm lower limit.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration CustomerAlarmLevelMin
        {
            get { return customerAlarmLevelMin; }
            set { customerAlarmLevelMin = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the manufacturer alarm upper limit
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration ManufacturerAlarmLevelMax
        {
            get { return manufacturerAlarmLevelMax; }
            set { manufacturerAlarmLevelMax = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the manufacturer alarm lower limit.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration ManufacturerAlarmLevelMin
        {
            get { return manufacturerAlarmLevelMin; }
            set { manufacturerAlarmLevelMin = value; }
        }

        /// <summary>
        /// Returns true when any signal of this group has the given MIB name. Null signals count as
        /// no match. The static string.Equals also treats two nulls as equal, so a null mibName
        /// matches any created signal whose MibName is still null. The comparison is ordinal and
        /// case sensitive.
        /// </summary>
        public virtual bool ContainsMib(string mibName)
        {
            return
                 ((this.Initial != null) ? string.Equals(this.Initial.MibName, mibName) : false) ||
                 ((this.Actual != null) ? string.Equals(this.Actual.MibName, mibName) : false) ||
                 ((this.CustomerAlarmLevelMax != null) ? string.Equals(this.CustomerAlarmLevelMax.MibName, mibName) : false) ||
                 ((this.CustomerAlarmLevelMin != null) ? string.Equals(this.CustomerAlarmLevelMin.MibName, mibName) : false) ||
                 ((this.ManufacturerAlarmLevelMax != null) ? string.Equals(this.ManufacturerAlarmLevelMax.MibName, mibName) : false) ||
                 ((this.ManufacturerAlarmLevelMin != null) ? string.Equals(this.ManufacturerAlarmLevelMin.MibName, mibName) : false);
        }
    }
}
