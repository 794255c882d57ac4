/*
 * Collects by reflection every SignalConfiguration reachable through the public properties of an
 * object graph and appends each one to a list the caller supplies.
 */
using System.Reflection;
using System.Xml.Serialization;
using System.Collections.Generic;
using VelleLia.Common.Configuration.ConfigurationObjects;

namespace VelleLia.Common.Configuration.Helpers
{
    public class PropertyHelper
    {
        public static void GetSignalConfigurations(object obj, List<SignalConfiguration> signalConfigurations)
        {
            foreach (PropertyInfo property in obj.GetType().GetProperties())
            {
                // Get value of property
                object propertyValue = property.GetValue(obj, null);

                // A SignalConfiguration is added but not searched further. Any other non-null
                // value is recursed into, and null values are skipped. Results follow the order
                // GetProperties returns, and an instance reached through two properties is added
                // twice.
                if (propertyValue is SignalConfiguration)
                {
                    signalConfigurations.Add(propertyValue as SignalConfiguration);
                }
                else if (propertyValue != null)
                {
                    GetSignalConfigurations(propertyValue, signalConfigurations);
                }
            }
        }
    }
}
