using System;
using System.Xml.Serialization;
using VelleLia.Common.Configuration.ConfigurationObjects;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    /// <summary>
    /// The function codes as stored in the Config.xml file.
    /// </summary>
    public class FunctionCodeConfiguration
    {
        /// <summary>
        /// Kept as a plain number so the XML holds the raw code; Func gives the enum view.
        /// </summary>
        uint id;
        string name;

        public uint ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// The Function Code equivalent of the ID.
        /// </summary>
        [XmlIgnore]
        public FunctionCode Func { get { return (FunctionCode)ID; } }
    }
}
