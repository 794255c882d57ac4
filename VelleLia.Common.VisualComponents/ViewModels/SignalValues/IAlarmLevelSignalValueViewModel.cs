/*
 * Editable signal view model that can also switch its alarm on and off.
 */
namespace VelleLia.Common.VisualComponents.ViewModels.SignalValues
{
    public interface IAlarmLevelSignalValueViewModel: IEditableSignalViewModel
    {
        void EnableAlarm();
        void DisableAlarm();
    }
}
