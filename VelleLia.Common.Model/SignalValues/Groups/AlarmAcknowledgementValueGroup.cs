/*
 * Groups the values of an alarm acknowledgement: the Execute signal inherited from
 * ExecutableValueGroup, plus a time, a signature and a file-name signal, each built from the
 * matching member of the acknowledgement configuration.
 */
using System;
using VelleLia.Common.Configuration.ConfigurationObjects;

namespace VelleLia.Common.Model.SignalValues.Groups
{
    public class AlarmAcknowledgementValueGroup : ExecutableValueGroup
    {
        public AlarmAcknowledgementValueGroup(AlarmAcknowledgementConfiguration config) : base(config)
        {
            Time = new SignalValue<DateTime>(config.Time);
            Signature = new SignalValue<string>(config.Signature);
            FileName = new SignalValue<string>(config.FileName);
        }

        #region Properties

        public SignalValue<DateTime> Time { get; set; }
        public SignalValue<string> Signature { get; set; }
        public SignalValue<string> FileName { get; set; }

        #endregion
    }
}
