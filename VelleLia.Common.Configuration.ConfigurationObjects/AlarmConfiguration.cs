/*
 * Holds a device's alarm settings as two sub-objects, one for alarm information and one for alarm
 * acknowledgement.
 */
using System;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    [Serializable]
    public class AlarmConfiguration
    {
        AlarmInformationConfiguration alarmInformation;
        AlarmAcknowledgementConfiguration alarmAcknowledgement;

        /// <summary>
        /// Creates both sub-objects up front, so a new instance has no null members until a setter
        /// replaces one.
        /// </summary>
        public AlarmConfiguration()
        {
            this.AlarmInformation = new AlarmInformationConfiguration();
            this.AlarmAcknowledgement = new AlarmAcknowledgementConfiguration();
        }

        public AlarmInformationConfiguration AlarmInformation
        {
            get { return alarmInformation; }
            set { alarmInformation = value; }
        }

        public AlarmAcknowledgementConfiguration AlarmAcknowledgement
        {
            get { return alarmAcknowledgement; }
            set { alarmAcknowledgement = value; }
        }
    }
}
