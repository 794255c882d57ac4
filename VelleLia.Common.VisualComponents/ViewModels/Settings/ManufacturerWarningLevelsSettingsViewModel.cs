/*
 * Specializes the warning level settings view model for the manufacturer alarm levels. It fills
 * the base class's list with the high and low manufacturer levels of eight signals. It sends the
 * manufacturer alarm enable flags through the asynchronous device communicator and turns device
 * write access on and off. Once writing is enabled, it reports back to the base class through
 * WritingEnabled.
 */
#region Using directives

using System.Windows.Threading;
using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.VisualComponents.ViewModels.SignalValues;

#endregion

namespace VelleLia.Common.VisualComponents.ViewModels.Settings
{
  public class ManufacturerWarningLevelsSettingsViewModel : WarningLevelsSettingsViewModel
  {
    protected override void SendEnabledAlarms()
    {
      // The enabled alarms signal is queued first, then everything queued as edited is sent. Null
      // is passed for both callbacks, so no completion is reported.
      AsyncDeviceCommunicator.AddEditedSignal(ApplicationState.Device.Data.ManufacturerEnabledAlarms);
      AsyncDeviceCommunicator.SendEditedSignals(null, null);
    }

    protected override void RefreshViewModelList()
    {
      // Clearing first keeps repeated refreshes from duplicating entries. Each signal contributes
      // its high level, then its low level.
      _alarmLevelViewModels.Clear();
      _alarmLevelViewModels.Add(Vibration.ManufacturerAlarmLevelHigh);
      _alarmLevelViewModels.Add(Vibration.ManufacturerAlarmLevelLow);
      _alarmLevelViewModels.Add(Frequency.ManufacturerAlarmLevelHigh);
      _alarmLevelViewModels.Add(Frequency.ManufacturerAlarmLevelLow);
      _alarmLevelViewModels.Add(OperatingTemperature.ManufacturerAlarmLevelHigh);
      _alarmLevelViewModels.Add(OperatingTemperature.ManufacturerAlarmLevelLow);
      _alarmLevelViewModels.Add(SupplyVoltage.ManufacturerAlarmLevelHigh);
      _alarmLevelViewModels.Add(SupplyVoltage.ManufacturerAlarmLevelLow);
      _alarmLevelViewModels.Add(Revolutions.ManufacturerAlarmLevelHigh);
      _alarmLevelViewModels.Add(Revolutions.ManufacturerAlarmLevelLow);
      _alarmLevelViewModels.Add(TimePowered.ManufacturerAlarmLevelHigh);
      _alarmLevelViewModels.Add(TimePowered.ManufacturerAlarmLevelLow);
      _alarmLevelViewModels.Add(TimeInMotion.ManufacturerAlarmLevelHigh);
      _alarmLevelViewModels.Add(TimeInMotion.ManufacturerAlarmLevelLow);
      _alarmLevelViewModels.Add(ShaftSpeed.ManufacturerAlarmLevelHigh);
      _alarmLevelViewModels.Add(ShaftSpeed.ManufacturerAlarmLevelLow);
    }

    protected override void EnableWriteAccess()
    {
      // The base class's WritingEnabled runs only through this callback, after the communicator
      // reports that writing is enabled.
      AsyncDeviceCommunicator.EnableWriting(OnWritingEnabled, null);
    }

    protected override void DisableWriteAccess()
    {
      // No callbacks are given, so nothing is notified when disabling completes.
      AsyncDeviceCommunicator.DisableWriting(null, null);
    }

    private void OnWritingEnabled()
    {
      WritingEnabled();
    }
  }
}
