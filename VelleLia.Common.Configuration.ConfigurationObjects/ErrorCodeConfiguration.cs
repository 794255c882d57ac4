/*
 * Pairs a numeric error ID with its description text and exposes the same ID as an ErrorCode
 * value.
 */
using System.Xml.Serialization;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    public class ErrorCodeConfiguration
    {
        uint id;
        string description;

        public uint ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Err is computed from ID by a cast on each read and has no setter, so it is kept out of
        /// the XML.
        /// </summary>
        [XmlIgnore()]
        public ErrorCode Err
        {
            get { return (ErrorCode)ID; }
        }
    }
}
