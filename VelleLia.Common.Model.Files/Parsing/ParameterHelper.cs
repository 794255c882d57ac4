/*
 * Maps the Parameter enum to localized display names and unit strings, and maps a display name
 * back to the enum. The six name strings are read from resources once, when the class is first
 * used, and held in static fields that every lookup compares against. GetParameterNames builds its
 * array on the first call and returns that same array instance on every later call.
 */
using System;
using System.Linq;
using VelleLia.AdsDiagnostics.Language.Properties;

namespace VelleLia.Common.Model.Files.Parsing {
    public static class ParameterHelper {
        private static readonly string FREQUENCY_NAME = Resources.Frequency;
        private static readonly string LIGHTUNITCURRENT_NAME = Resources.LightUnitCurrent;
        private static readonly string SUPPLYVOLTAGE_NAME = Resources.SupplyVoltage;
        private static readonly string TEMPERATURE_NAME = Resources.Temperature;
        private static readonly string VIBRATION_NAME = Resources.Vibration;
        private static readonly string SHAFT_SPEED_NAME = Resources.ShaftSpeed;

        private static string[] _names;

        /// <summary>
        /// The order is Vibration, ShaftSpeed, Frequency, LightUnitCurrent, Temperature,
        /// SupplyVoltage. The array is shared, so a caller that writes into it changes what later
        /// callers get.
        /// </summary>
        public static string[] GetParameterNames() {
            if( _names == null )
                _names = new [] {
                    VIBRATION_NAME,
                    SHAFT_SPEED_NAME,
                    FREQUENCY_NAME,
                    LIGHTUNITCURRENT_NAME,
                    TEMPERATURE_NAME,
                    SUPPLYVOLTAGE_NAME
                };
            return _names;
        }

        /// <summary>
        /// Inverse of GetParameterFromName for the six known values. Any other value, such as an
        /// integer cast to Parameter, throws NotImplementedException with that value in the
        /// message.
        /// </summary>
        public static string GetParameterName(Parameter parameter) {
            switch( parameter ) {
            case Parameter.Frequency:
                return FREQUENCY_NAME;
            case Parameter.LightUnitCurrent:
                return LIGHTUNITCURRENT_NAME;
            case Parameter.SupplyVoltage:
                return SUPPLYVOLTAGE_NAME;
            case Parameter.Temperature:
                return TEMPERATURE_NAME;
            case Parameter.Vibration:
                return VIBRATION_NAME;
            case Parameter.ShaftSpeed:
                return SHAFT_SPEED_NAME;
            default:
                throw new NotImplementedException("Failed to get name for Parameter." + parameter);
            }
        }

        /// <summary>
        /// LightUnitCurrent has no case here, so it falls to default and yields an empty string,
        /// like any unknown value, instead of throwing.
        /// </summary>
        public static string GetParameterUnit(Parameter parameter) {
            switch( parameter ) {
            case Parameter.Frequency:
                return Resources.FrequencyUnit;
            case Parameter.SupplyVoltage:
                return Resources.VoltageUnit;
            case Parameter.Temperature:
                return Resources.TemperatureUnit;
            case Parameter.Vibration:
                return Resources.VibrationUnit;
            case Parameter.ShaftSpeed:
                return Resources.ShaftSpeedUnit;
            default:
                return String.Empty;
            }
        }

        /// <summary>
        /// Find matching Parameter from specified string
        /// </summary>
        /// <param name="parameterName">String to convert</param>
        /// <returns>Parameter which matches parameterName</returns>
        public static Parameter GetParameterFromName(string parameterName) {
            // Matching is an exact, case-sensitive string.Equals against the cached resource
            // names, checked in order. A null name throws NullReferenceException, and a name that
            // matches none throws FormatException.
            if( parameterName.Equals(FREQUENCY_NAME) ) {
                return Parameter.Frequency;
            }
            else if( parameterName.Equals(LIGHTUNITCURRENT_NAME) ) {
                return Parameter.LightUnitCurrent;
            }
            else if( parameterName.Equals(SUPPLYVOLTAGE_NAME) ) {
                return Parameter.SupplyVoltage;
            }
            else if( parameterName.Equals(TEMPERATURE_NAME) ) {
                return Parameter.Temperature;
            }
            else if( parameterName.Equals(VIBRATION_NAME) ) {
                return Parameter.Vibration;
            }
            else if( parameterName.Equals(SHAFT_SPEED_NAME) ) {
                return Parameter.ShaftSpeed;
            }
            else
                throw new FormatException("Failed to convert " + parameterName + " to Parameter");
        }
    }
}
