/*
 * Reuses every AlarmDescription member for system errors and adds none.
 */
using System;
using System.Xml.Serialization;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    [Serializable()]
    public class SystemErrorDescription : AlarmDescription
    {
    }
}
