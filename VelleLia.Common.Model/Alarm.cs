using System;
using System.Linq;
using System.Text;
using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.ConfigurationObjects;
using VelleLia.Common.Model.Helpers;
using System.Xml.Serialization;
using VelleLia.Common.Configuration.Helpers;
using VelleLia.Common.Model.SignalValues;

namespace VelleLia.Common.Model
{
    /// <summary>
    /// A system alarm
    /// </summary>
    [Serializable]    
    public class Alarm : ICloneable
    {
        #region Fields

        private RecordingFileState _recordingFileState;
        private uint _errorCode;
        private uint _systemErrorCode;
      
        #endregion

        #region Properties
        /// <summary>
        /// Time the alarm occurred
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Alarm error code
        /// </summary>
        public uint ErrorCode
        {
            get { return _errorCode; }
            set
            {
                _errorCode = value;
                // Setting the code also looks up its description every time, so Config.Instance
                // must be loaded before an alarm is filled or deserialized.
                Description = Config.Instance.GetAlarmDescription(_errorCode);
            }
        }
        /// <summary>
        /// System error code
        /// </summary>
        public uint SystemErrorCode
        {
            get { return _systemErrorCode; }
            set
            {
                _systemErrorCode = value;
                // Same lookup rule as ErrorCode, using the system error table.
                SystemErrorDescription = Config.Instance.GetSystemErrorDescription(_systemErrorCode);
            }
        }
        /// <summary>
        /// Frequency at the time the alarm occurred in Hertz
        /// </summary>
        public uint Frequency { get; set; }

        /// <summary>
        /// Operating temperature at the time the alarm occurred in °C
        /// </summary>
        public int OperatingTemperature { get; set; }

        /// <summary>
        /// Light unit current at the time the alarm occurred in mA
        /// </summary>
        public uint LightUnitCurrent { get; set; }

        /// <summary>
        /// Supply voltage at the time of the alarm occurred in Volts
        /// </summary>
        public uint SupplyVoltage { get; set; }

        /// <summary>
        /// Number of machine rotations
        /// </summary>
        public ulong NumberOfRevolutions { get; set; }

        /// <summary>
        /// The run time of the device
        /// </summary>
        public TimeSpan TimeInMotion { get; set; }

        /// <summary>
        /// Total powered time
        /// </summary>
        public TimeSpan TimePowered { get; set; }

        /// <summary>
        /// Encoder status
        /// </summary>
        public uint EncoderStatus { get; set; }

        /// <summary>
        /// A vibration amplitude value for vibration alarms (mg).
        /// </summary>
        public int VibrationAmplitude { get; set; }               


        /// <summary>
        /// Time the alarm was acknowledged.
        /// </summary>
        public DateTime AcknowledgeTime { get; set; }

        /// <summary>
        /// Acknowledge signature.
        /// </summary>
        public string AcknowledgeSignature { get; set; }

        /// <summary>
        /// Description of this alarm.
        /// </summary>
        [XmlIgnore]
        public AlarmDescription Description { get; set; }

        /// <summary>
        /// Description of the system error.
        /// </summary>
        public SystemErrorDescription SystemErrorDescription { get; set; }

        /// <summary>
        /// Gets or sets the identification number of the alarm.
        /// </summary>
        public uint IdentificationNumberFile { get; set; }

        /// <summary>
        /// The alarm id read from the device.
        /// </summary>
        public uint ID { get { return IdentificationNumberFile % 10000u; } }

        /// <summary>
        /// Gets the device serial number
        /// </summary>
        public uint SerialNumber { get; set; }
        /// <summary>
        /// Gets or sets the sample interval of the ring buffer
        /// </summary>
        public uint RingBufferSampleInterval { get; set; }
        /// <summary>
        /// The resolution
        /// </summary>
        public uint MeasuredResolution { get; set; }
        /// <summary>
        /// The position of an error
        /// </summary>
        public uint PositionOfError { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Acknowledges an alarm.
        /// </summary>
        /// <param name="signature">Personnel signature.</param>
        /// <param name="time">Time when the alarm was acknowledged</param>
        public void AcknowledgeAlarm(string signature, DateTime time)
        {
            // Overwrites any earlier acknowledgement. No check is made on the signature or time.
            AcknowledgeSignature = signature;
            AcknowledgeTime = time;
        }

        #endregion

        /// <summary>
        /// Gets the direction of rotation
        /// </summary>
        public RotationDirection RotationDirection { get; set; }

        /// <summary>
        /// Gets or sets the system report.
        /// </summary>
        public string SystemReport { get; set; }

        #region ICloneable Members
        /// <summary>
        /// Clones the object
        /// </summary>
        /// <returns>Cloned object</returns>
        public object Clone()
        {
            // This is a shallow copy, so reference members such as descriptions are shared with
            // the original.
            var retVal = (Alarm)MemberwiseClone();
            // The clone gets its own empty handler so that changes to it do not notify the
            // original's subscribers.
            retVal.RecordingFileStateChanged = delegate { };

            return retVal;
        }
        #endregion

        /// <summary>
        /// Shows the full IdentificationNumberFile, not the shorter ID.
        /// </summary>
        public override string ToString()
        {
            return String.Format("Alarm {0}, {1}", IdentificationNumberFile, Time);
        }


        /// <summary>
        /// Raised when the recording file state changes
        /// </summary>
        public event EventHandler RecordingFileStateChanged = delegate { };

        /// <summary>
        /// The state of the recording file
        /// </summary>
        public RecordingFileState RecordingFileState
        {
            get { return _recordingFileState; }
            set
            {
                // The event fires only on an actual change, so setting the same state again raises
                // nothing.
                if (_recordingFileState != value)
                {
                    _recordingFileState = value;
                    // No null check is needed because the event starts with an empty delegate and
                    // Clone resets it the same way.
                    RecordingFileStateChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
