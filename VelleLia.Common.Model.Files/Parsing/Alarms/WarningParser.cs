/*
 * Warning files use the alarm file layout: WarningParser inherits AlarmParser and overrides none
 * of its virtual Format methods, so parsing and conversions are the same.
 */
using VelleLia.Common.Communication.ValueConversion;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model.Conversion;
using VelleLia.Common.Model.Helpers;
using VelleLia.Common.Model.Files.Recordings;
using VelleLia.Common.Model.Files.Recordings.Data;
using VelleLia.Common.Model.SignalValues;
using Quavono.General.FileHandling;

namespace VelleLia.Common.Model.Files.Parsing.Alarms
{
    public class WarningParser : AlarmParser
    {
        public WarningParser() : base()
        {
        }
    }
}
