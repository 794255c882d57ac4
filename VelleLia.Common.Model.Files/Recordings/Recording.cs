using System;
using System.Collections.Generic;
using VelleLia.Common.Model.Files.Parsing;
using VelleLia.Common.Model.Files.Recordings.Data;

namespace VelleLia.Common.Model.Files.Recordings {
    public class Recording {

        /// <summary>
        /// MinValue serves as the "not set" marker for both times. Parameters starts empty, and its
        /// setter is private, so callers fill this dictionary instead of replacing it.
        /// </summary>
        public Recording() {
            StartTime = DateTime.MinValue;
            StopTime = DateTime.MinValue;
            // Keyed by Parameter, so each parameter appears at most once. Enumeration order of
            // this dictionary sets the column order in the exported file.
            Parameters = new Dictionary<Parameter, ParameterData>();
        }




         /// <summary>
        /// Device serial number
        /// </summary>
        public uint DeviceSerialNumber { get; set; }

        /// <summary>
        /// The recording's filename
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// The recording's identification number
        /// </summary>
        public uint IdentificationNumber { get; set; }

        /// <summary>
        /// The date and time for when the recording was taken
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// The time on the recording
        /// </summary>
        public DateTime StopTime { get; set; }


        /// <summary>
        /// Version of file format on disk
        /// </summary>
        public uint Version { get; set; }

        /// <summary>
        /// Number of samples in this recording.
        /// </summary>
        public uint NoOfSamples { get; set; }

        /// <summary>
        /// All available parameters
        /// </summary>
        public Dictionary<Parameter, ParameterData> Parameters { get; private set; }

        /// <summary>
        /// Length of time power on the device
        /// </summary>
        public uint HourPowered { get; set; }

        /// <summary>
        /// Recording status to be used when count of recordings vs LogFiles are used
        /// </summary>
        public RecordingFileState FileStatus { get; set; }

        /// <summary>
        /// Length of time between each sample
        /// </summary>
        public uint SampleInterval { get; set; }

        /// <summary>
        /// Name for the recording
        /// </summary>
        public string RecordingName { get; set; }
    }
}
