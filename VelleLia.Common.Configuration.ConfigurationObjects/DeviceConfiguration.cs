/*
 * Gathers every settings group for one connected device into a single object, which Config exposes
 * as DeviceConfiguration. The members are plain get/set pairs and no constructor fills them, so
 * each one stays null until loading or a setter supplies it. After loading, Config walks this
 * object by reflection. It fills the signal name and data type of each SignalConfiguration it
 * reaches, and it steps over null members.
 */
using System;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    [Serializable]
    public class DeviceConfiguration
    {
        DeviceDataConfiguration data;
        RecordingConfiguration recording;
        ManufacturerParametersConfiguration manufacturerParameters;
        RemoteUpdateConfiguration remoteUpdate;
        FileHandlingConfiguration fileHandling;
        CommunicationInterfaceConfiguration communicationInterface;

        /// <summary>
        /// A group of two signals rather than a single signal, so the reflection walk descends into
        /// it to fill the error code and function signals.
        /// </summary>
        ErrorCodeSignalConfiguration error;

        AlarmConfiguration alarmHandling;

        /// <summary>
        /// A single signal, not a group, so the reflection walk fills this one directly.
        /// </summary>
        SignalConfiguration writeAccessPassword;

        public DeviceDataConfiguration Data
        {
            get { return data; }
            set { data = value; }
        }

        public RecordingConfiguration Recording
        {
            get { return recording; }
            set { recording = value; }
        }

        public ManufacturerParametersConfiguration ManufacturerParameters
        {
            get { return manufacturerParameters; }
            set { manufacturerParameters = value; }
        }

        public RemoteUpdateConfiguration RemoteUpdate
        {
            get { return remoteUpdate; }
            set { remoteUpdate = value; }
        }

        public FileHandlingConfiguration FileHandling
        {
            get { return fileHandling; }
            set { fileHandling = value; }
        }

        public CommunicationInterfaceConfiguration CommunicationInterface
        {
            get { return communicationInterface; }
            set { communicationInterface = value; }
        }

        public ErrorCodeSignalConfiguration Error
        {
            get { return error; }
            set { error = value; }
        }

        public AlarmConfiguration AlarmHandling
        {
            get { return alarmHandling; }
            set { alarmHandling = value; }
        }

        public SignalConfiguration WriteAccessPassword
        {
            get { return writeAccessPassword; }
            set { writeAccessPassword = value; }
        }
    }
}
