using System.ComponentModel;
using System.Xml.Serialization;
using VelleLia.Common.Configuration.Signals;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    /// <summary>
    /// Describes how one device signal is named, typed, bounded and shown. MibName, SignalType,
    /// Unit, the flags and the bounds are serialized. SignalName and DataType are marked XmlIgnore,
    /// so they must be set after loading.
    /// </summary>
    public class SignalConfiguration
    {
        /// <summary>
        /// Name of the mib in the initial configuration file.
        /// </summary>
        string mibName;
        /// <summary>
        /// Specifies the signal can be written if
        /// set to true.
        /// </summary>
        bool isEditable;
        /// <summary>
        /// Name of the signal assigned by MibLib.
        /// </summary>
        string signalName;
        /// <summary>
        /// Name of the signal including an index 
        /// which will always be 0.
        /// </summary>
        [DefaultValue("")]
        [XmlIgnore]
        public string SignalNameWithIndex
        {
            get
            {
                // The index is always 0. For example, SignalName "Speed" gives "Speed.0". A null
                // SignalName gives ".0".
                return SignalName + ".0";
            }
        }
        /// <summary>
        /// Name of the type used by MibLib to identify
        /// the exact data type of the signal.
        /// </summary>
        string signalType;
        /// <summary>
        /// Specifies if this signal will be updated in a
        /// routine after login in all circumstances.
        /// </summary>
        bool isDynamic;
        /// <summary>
        /// Unit which is to be displayed with the configured signal.
        /// </summary>
        string unit;
        /// <summary>
        /// Data type used for interpreting the configured signal and compare
        /// the signal with the configured boundaries if any available.
        /// </summary>
        ISignalDataType dataType;
        /// <summary>
        /// Upper bound for the value which can be passed.
        /// </summary>
        int upperBound;
        /// <summary>
        /// Lower bound for the value which can be passed.
        /// </summary>
        int lowerBound;

        /// <summary>
        /// Gets or sets the name of the mib in the initial configuration file.
        /// </summary>
        /// <value>The name of the mib.</value>
        [DefaultValue("")]
        public string MibName
        {
            get { return mibName; }
            set { mibName = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the signal can
        /// be written to the encoder.
        /// </summary>
        /// <value><c>true</c> if signal is editable; otherwise, <c>false</c>.</value>
        [DefaultValue(false)]
        public bool IsEditable
        {
            get { return isEditable; }
            set { isEditable = value; }
        }

        /// <summary>
        /// Gets or sets the name assigned by <see cref="MibLib"/>
        /// which identifies the signal..
        /// </summary>
        /// <value>The name of the signal.</value>
        [DefaultValue("")]
        [XmlIgnore]
        public string SignalName
        {
            get { return signalName; }
            set { signalName = value; }
        }

        /// <summary>
        /// Gets or sets the type of the signal according to <see cref="MibLib"/>.
        /// </summary>
        /// <value>The type of the signal.</value>
        [DefaultValue("")]
        public string SignalType
        {
            get { return signalType; }
            set { signalType = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the signal changes
        /// its value on it's own.
        /// </summary>
        /// <value><c>true</c> if dynamic; otherwise, <c>false</c>.</value>
        [DefaultValue(false)]
        public bool IsDynamic
        {
            get { return isDynamic; }
            set { isDynamic = value; }
        }

        /// <summary>
        /// Gets or sets the unit to be displayed with the
        /// actual signal value.
        /// </summary>
        /// <value>The unit.</value>
        [DefaultValue("")]
        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        /// <summary>
        /// Gets or sets the type with which to interpret
        /// the actual signal value.
        /// </summary>
        /// <value>The type.</value>
        [XmlIgnore()]
        public ISignalDataType DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }

        /// <summary>
        /// Gets or sets the upper bound for the value which can be passed
        /// to set the signal.
        /// </summary>
        /// <value>The upper bound.</value>
        [DefaultValue(0)]
        public int UpperBound
        {
            // When neither bound is set, both stay 0, which is also the default that XmlSerializer
            // leaves out of the file.
            get { return upperBound; }
            set { upperBound = value; }
        }

        /// <summary>
        /// Gets or sets the lower bound for the value which can be passsed
        /// to set the signal.
        /// </summary>
        /// <value>The lower bound.</value>
        [DefaultValue(0)]
        public int LowerBound
        {
            get { return lowerBound; }
            set { lowerBound = value; }
        }
    }
}
