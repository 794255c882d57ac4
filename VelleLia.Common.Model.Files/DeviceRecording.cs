/*
 * Holds a recording's file name and last-changed time as plain settable properties, filled either
 * by the two-argument constructor or one by one after the parameterless one.
 */
using System;

namespace VelleLia.Common.Model.Files {
    public class DeviceRecording {
        private string _Name;
        private DateTime _LastChanged;

        public DeviceRecording() { }

        public DeviceRecording(string filename, DateTime lastChanged) {
            this.Name = filename;
            this.LastChanged = lastChanged;
        }

        public string Name { get { return _Name; } set { _Name = value; } }

        public DateTime LastChanged { get { return _LastChanged; } set { _LastChanged = value; } }
    }
}
