using System;
using System.Xml.Serialization;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    /// <summary>
    /// Defines the configuration data for a specific sensor value
    /// with additional min and max value.
    /// </summary>
    [Serializable()]
    public class ExtendedValueGroupConfiguration : BasicValueGroupConfiguration
    {
        /// <summary>
        /// Configuration object allowing access to
        /// the maximum logged value.
        /// </summary>
        SignalConfiguration max;
        /// <summary>
        /// Configuration object allowing access to
        /// the minimum logged value.
        /// </summary>
        SignalConfiguration min;
        /// <summary>
        /// Configuration object allowing access to
        /// the mean value.
        /// </summary>
        SignalConfiguration mean;

        /// <summary>
        /// The base constructor runs first, so an extended group has every signal created except
        /// Initial.
        /// </summary>
        public ExtendedValueGroupConfiguration()
        {
            Max = new SignalConfiguration();
            Min = new SignalConfiguration();
            Mean = new SignalConfiguration();
        }

        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the maximum logged value.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration Max
        {
            get { return max; }
            set { max = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the minimum logged value.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration Min
        {
            get { return min; }
            set { min = value; }
        }
        /// <summary>
        /// Gets or sets the configuration data allowing access
        /// to the mean value.
        /// </summary>
        /// <value>The configuration data.</value>
        public SignalConfiguration Mean
        {
            get { return mean; }
            set { mean = value; }
        }

        /// <summary>
        /// Adds the logged Max, Min and Mean signals to the base check. These three objects are
        /// read without a null check of their own, so they must stay assigned while this method is
        /// used. A null MibName on them never matches here, even for a null mibName.
        /// </summary>
        public override bool ContainsMib(string mibName)
        {
            return
                 base.ContainsMib(mibName) ||
                 ((this.Max.MibName != null) ? string.Equals(this.Max.MibName, mibName) : false) ||
                 ((this.Min.MibName != null) ? string.Equals(this.Min.MibName, mibName) : false) ||
                 ((this.Mean.MibName != null) ? string.Equals(this.Mean.MibName, mibName) : false);
        }

    }
}
