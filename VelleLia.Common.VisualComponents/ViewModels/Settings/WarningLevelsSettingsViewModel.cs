#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quavono.General.Events;
using Quavono.MvvmLibrary.Commands;
using Quavono.MvvmLibrary.ViewModels;
using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.AdsDiagnostics.Core.Sessions;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model;
using VelleLia.Common.VisualComponents.ViewModels.SignalValues;

#endregion

namespace VelleLia.Common.VisualComponents.ViewModels.Settings
{
  /// <summary>
  /// Settings view model for the customer alarm thresholds (warning levels) of the displayed
  /// device. Edit switches the levels into edit mode, Save writes the edited levels and the
  /// enabled-alarms flags to the connected device, Cancel drops the edits. The levels of a device
  /// shown from a saved session are read-only.
  /// </summary>
  public class WarningLevelsSettingsViewModel : ViewModelBase
  {
    #region Fields

    /// <summary>
    /// The levels that Edit, Save and Cancel act on; filled by RefreshViewModelList.
    /// </summary>
    protected List<IAlarmLevelSignalValueViewModel> _alarmLevelViewModels = new List<IAlarmLevelSignalValueViewModel>();

    private DelegateCommand _editCommand;
    private DelegateCommand _saveCommand;
    private DelegateCommand _cancelCommand;
    private bool _editMode;

    #endregion

    #region Construction

    public WarningLevelsSettingsViewModel()
    {
      if (!IsInDesignMode)
      {
        CreateValueGroupViewModels(ApplicationState.DisplayDevice);

        ApplicationState.DisplayDeviceChanged += OnDisplayDeviceChanged;
        ApplicationState.ConnectionStatusChanged += OnConnectionStatusChanged;
      }
    }

    #endregion

    #region Value groups

    public ExtendedValueGroupViewModel<int> Vibration { get; private set; }

    public ExtendedValueGroupViewModel<int> OperatingTemperature { get; private set; }

    public ExtendedValueGroupViewModel<uint> Frequency { get; private set; }

    public ExtendedValueGroupViewModel<uint> SupplyVoltage { get; private set; }

    public DefaultValueGroupViewModel<uint> ShaftSpeed { get; private set; }

    public RevolutionsValueGroupViewModel Revolutions { get; private set; }

    public DefaultValueGroupViewModel<TimeSpan> TimePowered { get; private set; }

    public DefaultValueGroupViewModel<TimeSpan> TimeInMotion { get; private set; }

    /// <summary>
    /// Builds the group view models from the live device or from the offline copy of a session
    /// device. Without a device, or with a session device that holds no levels, all are null.
    /// </summary>
    private void CreateValueGroupViewModels(IDetailedDeviceDescription device)
    {
      Device liveDevice = device as Device;
      DeviceState deviceState = device as DeviceState;

      if (liveDevice != null)
      {
        Vibration = new ExtendedValueGroupViewModel<int>(liveDevice.Data.Vibration);
        OperatingTemperature = new ExtendedValueGroupViewModel<int>(liveDevice.Data.OperatingTemperature);
        Frequency = new ExtendedValueGroupViewModel<uint>(liveDevice.Data.Frequency);
        SupplyVoltage = new ExtendedValueGroupViewModel<uint>(liveDevice.Data.MeasuredSupplyVoltage);
        ShaftSpeed = new DefaultValueGroupViewModel<uint>(liveDevice.Data.ShaftSpeed);
        Revolutions = new RevolutionsValueGroupViewModel(liveDevice.Data.Revolutions);
        TimePowered = new DefaultValueGroupViewModel<TimeSpan>(liveDevice.Data.TimePowered);
        TimeInMotion = new DefaultValueGroupViewModel<TimeSpan>(liveDevice.Data.TimeInMotion);
      }
      else if (deviceState != null && deviceState.Vibration != null)
      {
        // A session device holds its levels only after it was updated from a live device once.
        Vibration = new ExtendedValueGroupViewModel<int>(deviceState.Vibration);
        OperatingTemperature = new ExtendedValueGroupViewModel<int>(deviceState.OperatingTemperature);
        Frequency = new ExtendedValueGroupViewModel<uint>(deviceState.Frequency);
        SupplyVoltage = new ExtendedValueGroupViewModel<uint>(deviceState.MeasuredSupplyVoltage);
        ShaftSpeed = new DefaultValueGroupViewModel<uint>(deviceState.ShaftSpeed);
        Revolutions = RevolutionsValueGroupViewModel.OfflineRevolutions(deviceState.Revolutions);
        TimePowered = new DefaultValueGroupViewModel<TimeSpan>(deviceState.TimePowered.OfflineValueGroup);
        TimeInMotion = new DefaultValueGroupViewModel<TimeSpan>(deviceState.TimeInMotion.OfflineValueGroup);
      }
      else
      {
        Vibration = null;
        OperatingTemperature = null;
        Frequency = null;
        SupplyVoltage = null;
        ShaftSpeed = null;
        Revolutions = null;
        TimePowered = null;
        TimeInMotion = null;
      }

      if (Vibration != null)
        RefreshViewModelList();
      else
        _alarmLevelViewModels.Clear();

      foreach (var alarmLevelViewModel in _alarmLevelViewModels)
        alarmLevelViewModel.ValueEdited += OnValueEdited;

      RaisePropertyChanged("Vibration");
      RaisePropertyChanged("OperatingTemperature");
      RaisePropertyChanged("Frequency");
      RaisePropertyChanged("SupplyVoltage");
      RaisePropertyChanged("ShaftSpeed");
      RaisePropertyChanged("Revolutions");
      RaisePropertyChanged("TimePowered");
      RaisePropertyChanged("TimeInMotion");
    }

    #endregion

    #region Event handling

    private void OnDisplayDeviceChanged(object sender, ValueChangedEventArgs<IDetailedDeviceDescription> e)
    {
      // The new view models start outside edit mode.
      CreateValueGroupViewModels(e.NewValue);
      EditMode = false;
    }

    private void OnConnectionStatusChanged(object sender, ValueChangedEventArgs<bool> e)
    {
      RaiseCanExecuteChanged();
    }

    private void OnValueEdited(object sender, EventArgs e)
    {
      // An edit can add or clear an error, which decides whether Save is possible.
      if (_saveCommand != null)
        _saveCommand.RaiseCanExecuteChanged();
    }

    #endregion

    #region Edit mode

    public bool EditMode
    {
      get { return _editMode; }
      private set
      {
        if (_editMode == value)
          return;
        _editMode = value;
        RaisePropertyChanged("EditMode");
        RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// Called once the device accepts writing; switches all levels into edit mode. May run on a
    /// communication thread.
    /// </summary>
    protected void WritingEnabled()
    {
      foreach (var alarmLevelViewModel in _alarmLevelViewModels)
        alarmLevelViewModel.SetEditMode(true);
      EditMode = true;
    }

    private void LeaveEditMode()
    {
      foreach (var alarmLevelViewModel in _alarmLevelViewModels)
        alarmLevelViewModel.SetEditMode(false);
      EditMode = false;
    }

    private void RaiseCanExecuteChanged()
    {
      if (_editCommand != null)
        _editCommand.RaiseCanExecuteChanged();
      if (_saveCommand != null)
        _saveCommand.RaiseCanExecuteChanged();
      if (_cancelCommand != null)
        _cancelCommand.RaiseCanExecuteChanged();
    }

    #endregion

    #region Overridables

    /// <summary>
    /// Queues the customer enabled-alarms flags, which the Save send then includes.
    /// </summary>
    protected virtual void SendEnabledAlarms()
    {
      AsyncDeviceCommunicator.AddEditedSignal(ApplicationState.Device.Data.CustomerEnabledAlarms);
    }

    /// <summary>
    /// Fills the list with the customer levels, High then Low for each signal.
    /// </summary>
    protected virtual void RefreshViewModelList()
    {
      _alarmLevelViewModels.Clear();
      _alarmLevelViewModels.Add(Vibration.CustomerAlarmLevelHigh);
      _alarmLevelViewModels.Add(Vibration.CustomerAlarmLevelLow);
      _alarmLevelViewModels.Add(Frequency.CustomerAlarmLevelHigh);
      _alarmLevelViewModels.Add(Frequency.CustomerAlarmLevelLow);
      _alarmLevelViewModels.Add(OperatingTemperature.CustomerAlarmLevelHigh);
      _alarmLevelViewModels.Add(OperatingTemperature.CustomerAlarmLevelLow);
      _alarmLevelViewModels.Add(SupplyVoltage.CustomerAlarmLevelHigh);
      _alarmLevelViewModels.Add(SupplyVoltage.CustomerAlarmLevelLow);
      _alarmLevelViewModels.Add(Revolutions.CustomerAlarmLevelHigh);
      _alarmLevelViewModels.Add(Revolutions.CustomerAlarmLevelLow);
      _alarmLevelViewModels.Add(TimePowered.CustomerAlarmLevelHigh);
      _alarmLevelViewModels.Add(TimePowered.CustomerAlarmLevelLow);
      _alarmLevelViewModels.Add(TimeInMotion.CustomerAlarmLevelHigh);
      _alarmLevelViewModels.Add(TimeInMotion.CustomerAlarmLevelLow);
      _alarmLevelViewModels.Add(ShaftSpeed.CustomerAlarmLevelHigh);
      _alarmLevelViewModels.Add(ShaftSpeed.CustomerAlarmLevelLow);
    }

    /// <summary>
    /// Customer levels are written without the write-access password, so editing can start at
    /// once.
    /// </summary>
    protected virtual void EnableWriteAccess()
    {
      WritingEnabled();
    }

    /// <summary>
    /// Nothing to close for the customer levels.
    /// </summary>
    protected virtual void DisableWriteAccess()
    {
    }

    #endregion

    #region Commands

    public ICommand EditCommand
    {
      get
      {
        if (_editCommand == null)
          _editCommand = new DelegateCommand(Edit, CanEdit);
        return _editCommand;
      }
    }

    public ICommand SaveCommand
    {
      get
      {
        if (_saveCommand == null)
          _saveCommand = new DelegateCommand(Save, CanSave);
        return _saveCommand;
      }
    }

    public ICommand CancelCommand
    {
      get
      {
        if (_cancelCommand == null)
          _cancelCommand = new DelegateCommand(Cancel, CanCancel);
        return _cancelCommand;
      }
    }

    private void Edit(object notUsed)
    {
      EnableWriteAccess();
    }

    /// <summary>
    /// Only the levels of the connected device can be edited.
    /// </summary>
    private bool CanEdit()
    {
      return ApplicationState.IsConnected && !EditMode && ApplicationState.DisplayDevice is Device;
    }

    /// <summary>
    /// A level without value disables its alarm; a level with value enables its alarm and is
    /// queued for writing. The enabled-alarms flags follow, then everything is sent.
    /// </summary>
    private void Save(object notUsed)
    {
      if (_alarmLevelViewModels.Any(vm => vm.HasErrors))
        return;

      foreach (var alarmLevelViewModel in _alarmLevelViewModels)
      {
        if (alarmLevelViewModel.EditedValue == null)
        {
          alarmLevelViewModel.DisableAlarm();
        }
        else
        {
          alarmLevelViewModel.EnableAlarm();
          AsyncDeviceCommunicator.AddEditedSignal(alarmLevelViewModel.Signal, alarmLevelViewModel.EditedValue);
        }
      }

      SendEnabledAlarms();
      AsyncDeviceCommunicator.SendEditedSignals(OnEditedSignalsSent);
      LeaveEditMode();
    }

    private void OnEditedSignalsSent(bool result)
    {
      DisableWriteAccess();
      if (!result)
        ErrorHandler.HandleError("SaveWarningLevels", "Failed to write the warning levels to the device. Please try again.", true, true, false);
    }

    private bool CanSave()
    {
      return EditMode && ApplicationState.IsConnected && !_alarmLevelViewModels.Any(vm => vm.HasErrors);
    }

    private void Cancel(object notUsed)
    {
      LeaveEditMode();
      DisableWriteAccess();
    }

    private bool CanCancel()
    {
      return EditMode;
    }

    #endregion
  }
}
