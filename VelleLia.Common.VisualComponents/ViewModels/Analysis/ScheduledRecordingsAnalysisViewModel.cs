/*
 * Lets the user schedule a device recording into one of five recording slots by choosing a start
 * time, stop time and name. The constructor fills default times, subscribes to device, connection
 * and file-received events, and builds one RecordingSlotViewModel per slot. Setting either time
 * revalidates the pair, recomputes SamplingInterval and raises change notifications for both. The
 * schedule command is enabled only while connected, free of errors, named and with a free slot.
 * Running it first refreshes the schedule from the device, then on the UI dispatcher writes start,
 * stop, interval and name to the first inactive slot and, after that send succeeds, sets the slot
 * Active.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using Quavono.General.Events;

using Quavono.MvvmLibrary.Behaviors.TabControls;
using Quavono.MvvmLibrary.Commands;
using Quavono.MvvmLibrary.ViewModels;

using VelleLia.AdsDiagnostics.Core;
using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.AdsDiagnostics.Core.Sessions;
using VelleLia.AdsDiagnostics.Language.Properties;
using VelleLia.AdsDiagnostics.States;

using VelleLia.Common.Communication.TFTP;
using VelleLia.Common.Configuration.Paths;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model;

using VelleLia.Common.Model.Files;
using VelleLia.Common.Model.Helpers;
using VelleLia.Common.Model.SignalValues.Groups;

namespace VelleLia.Common.VisualComponents.ViewModels.Analysis
{
    public class ScheduledRecordingsAnalysisViewModel : AnalysisBaseViewModel, IDataErrorInfo, IActive
    {
        /// <summary>
        /// Read once from the localized resources; used as the initial name and again by ClearInput
        /// after each scheduling attempt.
        /// </summary>
        private static readonly string DEFAULT_RECORDING_NAME = VelleLia.AdsDiagnostics.Language.Properties.Resources.CustomRecording;

        private ObservableCollection<RecordingSlotViewModel> _recordingSlots;

        /// <summary>
        /// The slot chosen by OnRecordingScheduleUpdated, read again in OnNewScheduledRecordingSent
        /// to set its Active value; null when no slot was free.
        /// </summary>
        private RecordingSlotValueGroup _scheduledSlot = null;
        /// <summary>
        /// Used by the Name setter to turn the text into UTF-8 bytes for the validity check.
        /// </summary>
        Encoding enc = new UTF8Encoding();
        private DelegateCommand _scheduleRecordingCommand;
        private DateTime _startTime;
        private DateTime _stopTime;
        private string _name;
        private uint _samplingInterval;

        /// <summary>
        /// Cleared on the first activation that shows the Recordings tab, so Activate resets the
        /// times only once.
        /// </summary>
        private bool _isFirstActivation;
        private bool _isExpandedCheck;
        private string _scheduledRecordingsHeader;

        public ScheduledRecordingsAnalysisViewModel()
            : base(AdsSessionFolder.ManualRecordings)
        {
            // Skipped in the designer, so device state and event subscriptions are only touched at
            // run time.
            if (!ViewModelBase.IsInDesignMode)
            {
                // StartTime is set while _stopTime still holds its default, so its validation adds
                // a start/stop order error; setting StopTime next removes it, because
                // ValidateRecordingDuration clears both keys first.
                StartTime = DateTime.Now;
                StopTime = DateTime.Now + TimeSpan.FromHours(1);
                Name = DEFAULT_RECORDING_NAME;
                
                RecordingSlots = new ObservableCollection<RecordingSlotViewModel>();

                FileHandler.Instance.RecordingFileReceived += OnFileReceived;

                ApplicationState.ConnectionStatusChanged += OnConnectionStatusChanged;
                ApplicationState.DeviceChanged += OnDeviceChanged;
                // Fills the slots now if a device is already present; otherwise the list stays
                // empty and Slot1 to Slot5 return null until a device or connection event arrives.
                UpdateRecordingSlots();

                ScheduledRecordingsHeader = VelleLia.AdsDiagnostics.Language.Properties.Resources.HideScheduledRecordings;

                _isExpandedCheck = true;
                _isFirstActivation = true;
            }
        }

        private void OnDeviceChanged(object sender, ValueChangedEventArgs<Device> e)
        {
            if (e.NewValue != null)
            {
                UpdateRecordingSlots();
            }
        }

        /// <summary>
        /// Rebuilds the five slot view models from the current device; does nothing while no device
        /// is set, leaving any previous list in place.
        /// </summary>
        private void UpdateRecordingSlots()
        {
            if (ApplicationState.Device != null)
            {
                RecordingSlots.Clear();
                RecordingSlots.Add(new RecordingSlotViewModel(1, ApplicationState.Device.Recording.Slot1));
                RecordingSlots.Add(new RecordingSlotViewModel(2, ApplicationState.Device.Recording.Slot2));
                RecordingSlots.Add(new RecordingSlotViewModel(3, ApplicationState.Device.Recording.Slot3));
                RecordingSlots.Add(new RecordingSlotViewModel(4, ApplicationState.Device.Recording.Slot4));
                RecordingSlots.Add(new RecordingSlotViewModel(5, ApplicationState.Device.Recording.Slot5));

                // Removed first, so rebuilding on every connection change subscribes each once.
                ApplicationState.Device.Recording.Slot1.Active.ValueChanged -= OnActiveChanged;
                ApplicationState.Device.Recording.Slot2.Active.ValueChanged -= OnActiveChanged;
                ApplicationState.Device.Recording.Slot3.Active.ValueChanged -= OnActiveChanged;
                ApplicationState.Device.Recording.Slot4.Active.ValueChanged -= OnActiveChanged;
                ApplicationState.Device.Recording.Slot5.Active.ValueChanged -= OnActiveChanged;
                ApplicationState.Device.Recording.Slot1.Active.ValueChanged += OnActiveChanged;
                ApplicationState.Device.Recording.Slot2.Active.ValueChanged += OnActiveChanged;
                ApplicationState.Device.Recording.Slot3.Active.ValueChanged += OnActiveChanged;
                ApplicationState.Device.Recording.Slot4.Active.ValueChanged += OnActiveChanged;
                ApplicationState.Device.Recording.Slot5.Active.ValueChanged += OnActiveChanged;

                // Slot1 to Slot5 are computed wrappers over the list, so bindings are told to
                // re-read them after the rebuild.
                for (int i = 0; i < 5; i++)
                    RaisePropertyChanged("Slot" + (i + 1));
            }
        }

        /// <summary>
        /// The command is created on the first read of ScheduleRecordingCommand, so before that
        /// there is nothing to notify.
        /// </summary>
        private void UpdateCanExecute()
        {
            if (_scheduleRecordingCommand != null)
                _scheduleRecordingCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A change to any slot's Active value can alter the free-slot count used by
        /// CanScheduleRecording; the refresh is marshalled through the UI thread dispatcher.
        /// </summary>
        private void OnActiveChanged(object sender, EventArgs e)
        {
            ApplicationState.UIThreadDispatcher.Invoke(new Action(UpdateCanExecute), null);
        }

        public ObservableCollection<RecordingSlotViewModel> RecordingSlots
        {
            get { return _recordingSlots; }
            private set { _recordingSlots = value; }
        }

        /// <summary>
        /// Wrapper getter so that the UI can bind to the slot properties 
        /// of the RecordingSlotViewModel item in the RecordingSlots list
        /// </summary>
        public RecordingSlotViewModel Slot1 { get { return RecordingSlots.Count > 0 ? RecordingSlots[0] : null; } }
        public RecordingSlotViewModel Slot2 { get { return RecordingSlots.Count > 1 ? RecordingSlots[1] : null; } }
        public RecordingSlotViewModel Slot3 { get { return RecordingSlots.Count > 2 ? RecordingSlots[2] : null; } }
        public RecordingSlotViewModel Slot4 { get { return RecordingSlots.Count > 3 ? RecordingSlots[3] : null; } }
        public RecordingSlotViewModel Slot5 { get { return RecordingSlots.Count > 4 ? RecordingSlots[4] : null; } }

        /// <summary>
        /// Rebuilds the slots and re-evaluates the command, since CanScheduleRecording also checks
        /// ApplicationState.IsConnected.
        /// </summary>
        private void OnConnectionStatusChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            UpdateRecordingSlots();
            UpdateCanExecute();
        }

        /// <summary>
        /// Hands the received recording file to the base class, then requests a fresh recording
        /// schedule from the device without a callback.
        /// </summary>
        private void OnFileReceived(object sender, FileReceivedEventArgs e)
        {
            FileReceived(e.File);

            AsyncDeviceCommunicator.UpdateRecordingSchedule(null, null);
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            // Raises both StartTime and StopTime because validation may add or clear errors on
            // either key.
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;

                    ValidateRecordingDuration();
                    CalculateSamplingInterval();

                    RaisePropertyChanged("StartTime");
                    RaisePropertyChanged("StopTime");
                }
            }
        }

        /// <summary>
        /// Rebuilds the errors for both time keys from scratch. Start may lie up to 2 seconds in
        /// the past, so a start set to now a moment earlier still passes. With start before stop,
        /// the limit is 50 hours (180000 seconds): a stop exactly 50 hours after the start passes,
        /// and one second more fails. When start is not before stop, including equal times, both
        /// keys get an error.
        /// </summary>
        private void ValidateRecordingDuration()
        {
            ClearError("StartTime");
            ClearError("StopTime");

            if (StartTime < StopTime)
            {
                if (StartTime < DateTime.Now - TimeSpan.FromSeconds(2))
                {
                    AddError("StartTime", "Start time needs to be in the future");
                }

                if (StopTime < DateTime.Now)
                    AddError("StopTime", "Stop time needs to be in the future");

                if (StopTime > StartTime + TimeSpan.FromSeconds(50 * 3600))
                    AddError("StopTime", "Maximum recording length is 50 hours");
            }
            else
            {
                AddError("StartTime", "Start time needs to be earlier than stop time");
                AddError("StopTime", "Stop time needs to be after start time");
            }
        }

        /// <summary>
        /// HasErrors feeds CanScheduleRecording, so each change of error state re-evaluates the
        /// command.
        /// </summary>
        protected override void ErrorStateChanged()
        {
            base.ErrorStateChanged();

            UpdateCanExecute();
        }

        public DateTime StopTime
        {
            get { return _stopTime; }
            set
            {
                if (_stopTime != value)
                {
                    _stopTime = value;

                    ValidateRecordingDuration();
                    CalculateSamplingInterval();

                    RaisePropertyChanged("StopTime");
                    RaisePropertyChanged("StartTime");
                }
            }
        }

        /// <summary>
        /// Spreads 18000 samples over the duration, so tenSecondIntervalFrequency works out to
        /// duration seconds times 10000 / 18000. The smallest of 100, 1000, 10000 or 100000 at or
        /// above that value is chosen. One hour (3600 s) gives 5 Hz and 2000, so 10000; ten minutes
        /// gives 333.3, so 1000; 50 hours gives exactly 100000. Longer durations get 0 and an
        /// error. A zero duration divides to infinity and ends at 0, and a negative one gives a
        /// negative value; both select 100.
        /// </summary>
        private void CalculateSamplingInterval()
        {
            TimeSpan recordingDuration = StopTime - StartTime;

            // Sample frequency in Hz
            double frequency = 18000 / recordingDuration.TotalSeconds;

            double tenSecondIntervalFrequency = 10000.0 / frequency;

            

            if (tenSecondIntervalFrequency <= 100)
            {
                SamplingInterval = 100;
            }
            else if (tenSecondIntervalFrequency <= 1000)
            {
                SamplingInterval = 1000;
            }
            else if (tenSecondIntervalFrequency <= 10000)
            {
                SamplingInterval = 10000;
            }
            else if (tenSecondIntervalFrequency <= 100000)
            {
                SamplingInterval = 100000;
            }
            else
            {
                // This cut-off falls at the same 50 hours as the check in
                // ValidateRecordingDuration, which runs just before and has already cleared the
                // StopTime key.
                SamplingInterval = 0;

                AddError("StopTime", "Maximum recording length is 50 hours");
            }
        }

        public uint SamplingInterval
        {
            get { return _samplingInterval; }
            // Raises a change notification on every set, even when the value is unchanged.
            set
            {
                _samplingInterval = value;
                RaisePropertyChanged("SamplingInterval");
            }
        }

        public string Name
        {
            get { return _name; }
            // Clears the previous Name error, then checks the UTF-8 bytes of the new text. Valid
            // text is stored even when empty, with an error added; text that fails the check adds
            // an error and leaves the old name in place. The command is re-evaluated either way.
            set
            {
                ClearError("Name");
                byte[] nameAsBytes = null;
                if (value != null)
                    nameAsBytes = enc.GetBytes(value);

                if (StringHandlerUTF8.IsValidString(nameAsBytes))
                {
                    if (string.IsNullOrEmpty(value))
                        AddError("Name", "The name cannot be empty!");

                    _name = value;
                    RaisePropertyChanged("Name");
                }
                else
                    AddError("Name", "The text has some invalid letters.");
                UpdateCanExecute();
            }
        }

        public string ScheduledRecordingsHeader
        {
            get { return _scheduledRecordingsHeader; }
            private set { _scheduledRecordingsHeader = value; RaisePropertyChanged("ScheduledRecordingsHeader"); }
        }

        public bool IsExpandedCheck
        {
            get { return _isExpandedCheck; }
            // The header flips between the hide and show texts on every set, whatever value is
            // assigned; it starts on the hide text, matching the initial true.
            set
            {
                _isExpandedCheck = value;
                RaisePropertyChanged("IsExpandedCheck");
                if (ScheduledRecordingsHeader == VelleLia.AdsDiagnostics.Language.Properties.Resources.HideScheduledRecordings)
                    ScheduledRecordingsHeader = VelleLia.AdsDiagnostics.Language.Properties.Resources.ShowScheduledRecordings;
                else
                    ScheduledRecordingsHeader = VelleLia.AdsDiagnostics.Language.Properties.Resources.HideScheduledRecordings;                
                
            }
        }

        /// <summary>
        /// Created on first read and cached, so every binding gets the same command instance that
        /// UpdateCanExecute notifies.
        /// </summary>
        public System.Windows.Input.ICommand ScheduleRecordingCommand
        {
            get
            {
                if (_scheduleRecordingCommand == null)
                {
                    _scheduleRecordingCommand = new DelegateCommand(ScheduleRecordingAsync, CanScheduleRecording);
                }

                return _scheduleRecordingCommand;
            }
        }

        private void ScheduleRecordingAsync(object notUsed)
        {
            ScheduleRecording();
        }

        /// <summary>
        /// Refreshes the slot states from the device first, so the free-slot choice in the callback
        /// uses current data; the callback runs through the UI thread dispatcher.
        /// </summary>
        private void ScheduleRecording()
        {
            AsyncDeviceCommunicator.UpdateRecordingSchedule(OnRecordingScheduleUpdated, ApplicationState.UIThreadDispatcher);
        }

        /// <summary>
        /// Picks the first slot, in order 1 to 5, whose Active value is not 1. When all five are
        /// active it returns without sending anything and without clearing the input. Times are
        /// sent as UTC; the interval and name are sent as currently shown.
        /// </summary>
        private void OnRecordingScheduleUpdated()
        {
            _scheduledSlot = null;
            if (ApplicationState.Device.Recording.Slot1.Active.Value != 1)
                _scheduledSlot = ApplicationState.Device.Recording.Slot1;
            else if (ApplicationState.Device.Recording.Slot2.Active.Value != 1)
                _scheduledSlot = ApplicationState.Device.Recording.Slot2;
            else if (ApplicationState.Device.Recording.Slot3.Active.Value != 1)
                _scheduledSlot = ApplicationState.Device.Recording.Slot3;
            else if (ApplicationState.Device.Recording.Slot4.Active.Value != 1)
                _scheduledSlot = ApplicationState.Device.Recording.Slot4;
            else if (ApplicationState.Device.Recording.Slot5.Active.Value != 1)
                _scheduledSlot = ApplicationState.Device.Recording.Slot5;
            else
                return;

            AsyncDeviceCommunicator.AddEditedSignal(_scheduledSlot.StartTime, StartTime.ToUniversalTime());
            AsyncDeviceCommunicator.AddEditedSignal(_scheduledSlot.StopTime, StopTime.ToUniversalTime());
            AsyncDeviceCommunicator.AddEditedSignal(_scheduledSlot.SamplingInterval, SamplingInterval);
            AsyncDeviceCommunicator.AddEditedSignal(_scheduledSlot.Name, Name);

            AsyncDeviceCommunicator.SendEditedSignals(OnNewScheduledRecordingSent, ApplicationState.UIThreadDispatcher);
        }

        /// <summary>
        /// Active is written in a separate send only after the slot's times, interval and name went
        /// through, so a failed data send leaves the slot inactive. The input is reset whether or
        /// not sending succeeded.
        /// </summary>
        private void OnNewScheduledRecordingSent(bool result)
        {
            if (!result)
                ErrorHandler.HandleError("Schedule recording", "Failed to send recording data to the encoder", true, true, false);
            else
            {
                AsyncDeviceCommunicator.AddEditedSignal(_scheduledSlot.Active, 1);

                AsyncDeviceCommunicator.SendEditedSignals();
            }

            ClearInput();
        }

        /// <summary>
        /// StopTime is derived from the freshly set StartTime, so both times and the interval are
        /// recomputed and revalidated.
        /// </summary>
        private void ClearInput()
        {
            StartTime = DateTime.Now;
            StopTime = StartTime + TimeSpan.FromHours(1);
            Name = DEFAULT_RECORDING_NAME;
        }

        /// <summary>
        /// All four conditions must hold; Name is checked here too because the setter stores an
        /// empty name.
        /// </summary>
        private bool CanScheduleRecording()
        {
            return ApplicationState.IsConnected && !HasErrors &&
                   GetNumberOfAvailableSlots() > 0 &&
                   !string.IsNullOrEmpty(Name);
        }

        /// <summary>
        /// Counts slot view models whose Active equals 0; with no device loaded the list is empty,
        /// the count is 0 and the command stays disabled.
        /// </summary>
        private int GetNumberOfAvailableSlots()
        {
            int numberOfAvailableSlots = 0;

            foreach (var recordingSlot in RecordingSlots)
                if (recordingSlot.Active == 0)
                    numberOfAvailableSlots++;

            return numberOfAvailableSlots;
        }
       
        #region IActive Members

        /// <summary>
        /// Only the first activation whose sender is a TabControl with a selected TabItem whose
        /// header text is "Recordings" resets the times to now and one hour later, so the defaults
        /// from construction time are current when the tab first appears. Later activations and
        /// other tabs change nothing.
        /// </summary>
        public void Activate(object sender)
        {
            if (_isFirstActivation)
            {
                if (sender is TabControl)
                {
                    if ((sender as TabControl).SelectedItem is TabItem)
                    {
                        TabItem selectedTab = (sender as TabControl).SelectedItem as TabItem;
                       
                        if (selectedTab.Header.ToString() == "Recordings")
                        {
                            _isFirstActivation = false;
                            StartTime = DateTime.Now;
                            StopTime = StartTime.AddHours(1);
                        }
                    }
                }
            }
        }
    
        #endregion

        #region IAlarmListViewModel Members
        /// <summary>
        /// The body is empty, so alarm list updates from the base class do nothing here.
        /// </summary>
        protected override void UpdateAlarmList()
        {

        }
    }
    #endregion
}
