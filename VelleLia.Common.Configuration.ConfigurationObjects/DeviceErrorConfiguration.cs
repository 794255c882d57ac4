/*
 * Pairs a list of function-code entries with a list of error-code entries. No constructor creates
 * the lists, so both stay null until they are assigned.
 */
using System.Collections.Generic;

namespace VelleLia.Common.Configuration.ConfigurationObjects
{
    public class DeviceErrorConfiguration
    {
        List<FunctionCodeConfiguration> functions;
        List<ErrorCodeConfiguration> errors;

        public List<FunctionCodeConfiguration> Functions
        {
            get { return functions; }
            set { functions = value; }
        }

        public List<ErrorCodeConfiguration> Errors
        {
            get { return errors; }
            set { errors = value; }
        }
    }
}
