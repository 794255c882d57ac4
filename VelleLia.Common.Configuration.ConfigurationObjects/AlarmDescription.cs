/*
 * Holds the text for one alarm, keyed by a numeric error code: its alarm level, a short text, a
 * detailed text and a recommended action.
 */
using System;
using System.Xml.Serialization;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    [Serializable()]
    public class AlarmDescription
    {
        private uint error;
        /// <summary>
        /// The level is kept as free text rather than a number, so any string is accepted.
        /// </summary>
        private string alarmLevel;
        /// <summary>
        /// Exposed through the Short property.
        /// </summary>
        private string shrt;
        private string detailed;
        /// <summary>
        /// Exposed through RecommendedAction, not a property named Action.
        /// </summary>
        private string action;

        public uint Error
        {
            get { return error; }
            set { error = value; }
        }
        public string AlarmLevel
        {
            get { return alarmLevel; }
            set { alarmLevel = value; }
        }
        public string Short
        {
            get { return shrt; }
            set { shrt = value; }
        }
        public string Detailed
        {
            get { return detailed; }
            set { detailed = value; }
        }
        public string RecommendedAction
        {
            get { return action; }
            set { action = value; }
        }
    }
}
