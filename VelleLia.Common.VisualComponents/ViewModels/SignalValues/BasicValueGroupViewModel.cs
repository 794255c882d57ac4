using Quavono.MvvmLibrary.ViewModels;
using VelleLia.AdsDiagnostics.Core.Sessions;
using VelleLia.Common.Model.SignalValues.Groups;

namespace VelleLia.Common.VisualComponents.ViewModels.SignalValues
{
    /// <summary>
    /// View model of a value group's four alarm levels, built either from the live device group or
    /// from the offline copy saved in a session.
    /// </summary>
    public class BasicValueGroupViewModel<T, TAlarmLevel> : ViewModelBase
    {
        /// <summary>
        /// Wraps the live alarm level signals of the group.
        /// </summary>
        public BasicValueGroupViewModel(BasicValueGroup<T, TAlarmLevel> valueGroup)
        {
            CustomerAlarmLevelHigh = new AlarmLevelSignalValueViewModel<TAlarmLevel>(valueGroup.CustomerAlarmLevelHigh);
            CustomerAlarmLevelLow = new AlarmLevelSignalValueViewModel<TAlarmLevel>(valueGroup.CustomerAlarmLevelLow);
            ManufacturerAlarmLevelHigh = new AlarmLevelSignalValueViewModel<TAlarmLevel>(valueGroup.ManufacturerAlarmLevelHigh);
            ManufacturerAlarmLevelLow = new AlarmLevelSignalValueViewModel<TAlarmLevel>(valueGroup.ManufacturerAlarmLevelLow);
        }

        /// <summary>
        /// Wraps the saved values; their visibility is fixed by the offline copy.
        /// </summary>
        public BasicValueGroupViewModel(OfflineValueGroup<TAlarmLevel> offlineValueGroup)
        {
            CustomerAlarmLevelHigh = new AlarmLevelSignalValueViewModel<TAlarmLevel>(offlineValueGroup.CustomerAlarmLevelHigh);
            CustomerAlarmLevelLow = new AlarmLevelSignalValueViewModel<TAlarmLevel>(offlineValueGroup.CustomerAlarmLevelLow);
            ManufacturerAlarmLevelHigh = new AlarmLevelSignalValueViewModel<TAlarmLevel>(offlineValueGroup.ManufacturerAlarmLevelHigh);
            ManufacturerAlarmLevelLow = new AlarmLevelSignalValueViewModel<TAlarmLevel>(offlineValueGroup.ManufacturerAlarmLevelLow);
        }

        public AlarmLevelSignalValueViewModel<TAlarmLevel> CustomerAlarmLevelHigh { get; private set; }

        public AlarmLevelSignalValueViewModel<TAlarmLevel> CustomerAlarmLevelLow { get; private set; }

        public AlarmLevelSignalValueViewModel<TAlarmLevel> ManufacturerAlarmLevelHigh { get; private set; }

        public AlarmLevelSignalValueViewModel<TAlarmLevel> ManufacturerAlarmLevelLow { get; private set; }
    }
}
