using System;
using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Configuration.ConfigurationObjects;
using System.Xml.Serialization;

namespace VelleLia.Common.Model.SignalValues
{
    /// <summary>
    /// Base class for signals
    /// </summary>
    public abstract class Signal : ISignal
    {
        private string m_MibName;
        private string m_Unit;
        private string m_SignalNameWithoutIndex;
        private uint m_Index;
        private bool m_isEditable;

        int m_LowerBound;
        int m_UpperBound;

        /// <summary>
        /// Gets the string representation of the signal's value.
        /// </summary>
        /// <value>The string representation of the value.</value>
        public abstract string StringValue { get; }

        /// <summary>
        /// Broadcasts an update to the observers of the ValueChanged event.
        /// </summary>
        /// <remarks>
        /// Usually, broadcasting will take place whenever the Value property
        /// is set. There are some cases, however when this is not 
        /// desirable, in such a case the Value property is set using UpdateValueSilently,
        /// which will not broadcast the change.
        /// </remarks>
        public abstract void BroadcastUpdate();


        /// <summary>
        /// Default constructor, should not be used through program code.
        /// It is primarily meant to be used for serialization.
        /// </summary>
        public Signal() { }

        /// <summary>
        /// Constructs a Signal with the contents of the given SignalConfiguration
        /// </summary>
        /// <param name="config">The signal configuration to use while configuring the signal object.</param>
        public Signal(SignalConfiguration config)
        {
            // A null configuration gives empty names, not editable and zero bounds. Such a signal
            // reports IsDefined as false and is skipped by the configured-only searches.
            m_MibName = (config != null) ? config.MibName : string.Empty;
            m_SignalNameWithoutIndex = (config != null) ? config.SignalName : string.Empty;
            m_isEditable = (config != null) ? config.IsEditable : false;
            m_Unit = (config != null) ? config.Unit : string.Empty;
            // The index is never taken from the configuration. It starts at 0, so SignalName reads
            // like "Actual.0" until SignalName or Index is set.
            m_Index = 0;
            UpperBound = (config != null) ? config.UpperBound : 0;
            LowerBound = (config != null) ? config.LowerBound : 0;

        }

        /// <summary>
        /// With includeIndex the full name, like "Actual.3", is compared with case sensitivity.
        /// Without it, the text after the last dot of the argument is cut off first, so "Actual.3"
        /// matches "Actual". An argument without a dot throws, because LastIndexOf returns -1.
        /// </summary>
        public bool Matches(string signal, bool includeIndex)
        {
            if (includeIndex)
                return (string.Compare(SignalName, signal, false) == 0);
            else
                return (string.Compare(SignalNameWithoutIndex, signal.Substring(0, signal.LastIndexOf("."))) == 0);
        }

        #region ISignal Members

        /// <summary>
        /// Gets or sets the name of the mib.
        /// </summary>
        /// <value>The name of the mib.</value>
        public string MibName
        {
            get { return m_MibName; }
            set { m_MibName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the signal, including the index, e.g. 'Actual.0'.
        /// </summary>
        [XmlIgnoreAttribute]
        public string SignalName
        {
            // Always joins the base name and the index with a dot. A signal with an empty base
            // name therefore still yields ".0", which is never an empty string.
            get { return String.Format("{0}.{1}", SignalNameWithoutIndex, Index); }
            set
            {
                // The index is parsed before anything is assigned. A name whose last part is not a
                // number throws and leaves both the base name and the index unchanged.
                uint idx = GetIndex(value);
                string name = StripIndex(value);
                if (string.Compare(SignalNameWithoutIndex, name, false) != 0) SignalNameWithoutIndex = name;
                if (Index != idx) Index = idx;
            }
        }

        /// <summary>
        /// Gets the unit of the signal. Returns string.Empty if this is not defined.
        /// </summary>
        /// <example>"m, m/s, "kHz", "ms" etc</example>
        /// <value>The unit.</value>
        public string Unit
        {
            get { return m_Unit; }
            set { m_Unit = value; }
        }


        /// <summary>
        /// Strips the index from the signal name.
        /// </summary>
        /// <param name="signalWithIndex">The signal name with index.</param>
        /// <returns></returns>
        public static string StripIndex(string signalWithIndex)
        {
            // Only the last dot splits the name, so "A.B.2" gives "A.B". A name without a dot
            // throws ArgumentOutOfRangeException.
            return signalWithIndex.Substring(0, signalWithIndex.LastIndexOf('.'));
        }

        /// <summary>
        /// Gets the index of a signal.
        /// </summary>
        /// <param name="signalWithIndex">The signal name with index.</param>
        /// <returns></returns>
        public static uint GetIndex(string signalWithIndex)
        {
            // "A.B.2" gives 2. A name without a dot is parsed whole, so "Actual" throws
            // FormatException. A negative or too large suffix throws as well.
            return uint.Parse(signalWithIndex.Substring(signalWithIndex.LastIndexOf('.') + 1));
        }


        /// <summary>
        /// Gets or sets the name of the signal (without index), e.g. 'Actual'.
        /// </summary>
        public string SignalNameWithoutIndex
        {
            get { return m_SignalNameWithoutIndex; }
            set { m_SignalNameWithoutIndex = value; }
        }

        /// <summary>
        /// Gets the index of the signal. Returns 0 if there is no index.
        /// </summary>
        /// <value>The index.</value>
        public uint Index
        {
            get { return m_Index; }
            set { m_Index = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this signal is defined in the underlying MIB.
        /// </summary>
        /// <value><c>true</c> if this signal is defined; otherwise, <c>false</c>.</value>
        public bool IsDefined { get { return (!string.IsNullOrEmpty(m_MibName) &&
            !string.IsNullOrEmpty(m_SignalNameWithoutIndex)); } }


        /// <summary>
        /// Event that is broadcasted whenever the signalvalue is changed
        /// </summary>
        public event EventHandler ValueChanged = delegate { };

        /// <summary>
        /// Raises the ValueChanged event and broadcasts the change to all subscribers.
        /// </summary>
        protected void RaiseValueChanged()
        {
            // The handler field starts as an empty delegate, so raising the event needs no null
            // check.
            ValueChanged(this,EventArgs.Empty);
        }

        /// <summary>
        /// Event that is broadcats whenever the signal value is silently updated, that is,
        /// the underlying new value is not announced through the normal ValueChanged event.
        ///
        /// This event is supposed to be use were performance is critical, and no observation
        /// of certain signals is desirable.
        /// </summary>
        public event EventHandler SignalSilentlyUpdated = delegate { };

        /// <summary>
        /// Raises the SignalSilentyUpdated event and broadcasts the change to all subscribers.
        /// </summary>
        protected void RaiseSignalSilentlyUpdated()
        {
            SignalSilentlyUpdated(this,EventArgs.Empty);
        }

        /// <summary>
        /// Determines whether the signal value can be altered through (ARA-) communication.
        /// </summary>
        /// <value><c>true</c> if the signal can be edited, otherwise, <c>false</c>.</value>
        public bool IsEditable
        {
            get { return m_isEditable; }
            set { m_isEditable = value; }
        }

        #endregion

        /// <summary>
        /// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </returns>
        public override string ToString()
        {
            // The format is "MibName [value]", where the value comes from StringValue of the
            // subclass.
            return string.Format("{0} [{1}]", MibName, StringValue);
        }


        /// <summary>
        /// An absolute upper bound for the signalvalue.
        /// If not set (will be 0), it will not affect anything and has no boundary.
        /// Is used to limit signals can be edited regardless of the devices value, it is used for GUIs extensions (such as number of characters).
        /// The practical implementation should not differ from the devices value range.
        /// </summary>
        public int UpperBound
        {
            get { return m_UpperBound; }
            set { m_UpperBound = value; }
        }

        public int LowerBound
        {
            get { return m_LowerBound; }
            set { m_LowerBound = value; }
        }

        /// <summary>
        /// Only the upper bound decides. A zero upper bound means no bounds, even when LowerBound
        /// is not zero.
        /// </summary>
        public bool HasBounds()
        {
            return !(UpperBound == 0);
        }
    }
}
