using System;
using System.Windows;
using Quavono.General.Events;
using Quavono.MvvmLibrary.Commands;
using Quavono.MvvmLibrary.ViewModels;

using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model;
using VelleLia.Common.Model.SignalValues.Groups;

using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.AdsDiagnostics.States;

namespace VelleLia.Common.VisualComponents.ViewModels.Analysis
{
    /// <summary>
    /// Viewmodel for a single recording slot.
    /// </summary>
    public class RecordingSlotViewModel : ViewModelBase
    {
        #region Construction.
        private int _slotNumber;

        // Use this command to remove a recording
        // if it has not been started yet.
        private DelegateCommand _removeRecordingCommand;

        // The "universal" recording model.
        private RecordingSlotValueGroup _recordingSlot;
        // The "universal" time event.
        private Quavono.General.Events.TimeEvent _timeEvent = new TimeEvent();

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="slotNumber">The number of the
        /// recording slot.</param>
        /// <param name="recordingSlot">The recording slot
        /// model object.</param>
        public RecordingSlotViewModel(int slotNumber, 
            RecordingSlotValueGroup recordingSlot)
        {
            // In design mode no model is attached and no handlers are registered.
            if (!IsInDesignMode)
            {
                SlotNumber = slotNumber;

                _recordingSlot = recordingSlot;
                // Active is watched for silent updates. The handler re-reads every model-backed
                // property, not only Active.
                _recordingSlot.Active.SignalSilentlyUpdated +=
                    OnActiveChanged;
                _recordingSlot.StartTime.ValueChanged +=
                    OnStartTimeChanged;
                _timeEvent.TimeReached +=
                    OnTimeReached;

                ApplicationState.ConnectionStatusChanged +=
                    OnConnectionStatusChanged;
            }
        }
        #endregion

        /// <summary>
        /// Called when the time for the event has been reached.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Event data.</param>
        private void OnTimeReached(object sender, TimeEventArgs e)
        {
            // Both updates are invoked through the UI dispatcher. Once the start time has been
            // reached, the remove command and button are re-evaluated.
            ApplicationState.UIThreadDispatcher.Invoke(
                new Action(RefreshCommands));
            ApplicationState.UIThreadDispatcher.Invoke(
                new Action<string>(RaisePropertyChanged), "RemoveButtonVisibility");
        }

        /// <summary>
        /// Called when the start time changes.
        /// </summary>
        private void OnStartTimeChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("StartTime");
            RaisePropertyChanged("RemoveButtonVisibility");
        }

        /// <summary>
        /// Called when the active property changes.
        /// </summary>
        /// <param name="sender">The sender fo the event.</param>
        /// <param name="e">Event data.</param>
        private void OnActiveChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("Active");
            RaisePropertyChanged("Name");
            RaisePropertyChanged("SamplingInterval");
            RaisePropertyChanged("StartTime");
            RaisePropertyChanged("StopTime");

            // A time event is added only for an active slot whose start lies in the future by the
            // PC's UTC clock.
            if (Active == 1 && StartTime > DateTime.UtcNow)
            {
                // The offset stays zero unless the device reports a current time. Zero ticks means
                // that time is not known.
                TimeSpan deviceTimeDiff = TimeSpan.FromTicks(0);
                // Example: the PC reads 12:00:30 and the device 12:00:00, so the offset is +30 s.
                // A start at device time 12:05:00 then fires at PC time 12:05:30.
                if (0 != ApplicationState.Device.CurrentTime.Ticks)
                    deviceTimeDiff = DateTime.UtcNow - ApplicationState.Device.CurrentTime;

                // StartTime is converted to local time first, then shifted by the clock offset.
                var reachTime = StartTime.ToLocalTime() + deviceTimeDiff;
                _timeEvent.AddTime(reachTime);

                // The command refresh runs on the UI thread through the dispatcher.
                ApplicationState.UIThreadDispatcher.Invoke(new Action(RefreshCommands));
            }

            RaisePropertyChanged("RemoveButtonVisibility");
        }

        /// <summary>
        /// Refreshes the commands.
        /// </summary>
        private void RefreshCommands()
        {
            // The command is created lazily on the first read of RemoveRecordingCommand, so it may
            // not exist yet.
            if (_removeRecordingCommand != null)
                _removeRecordingCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Called when the connection status changes.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnConnectionStatusChanged(
            object sender,
            Quavono.General.Events.ValueChangedEventArgs<Boolean> e)
        {
            RaisePropertyChanged("IsConnected");
        }

        /// <summary>
        /// Gets the active state.
        /// </summary>
        public int Active
        {
            get { return _recordingSlot.Active.Value; }
        }

        /// <summary>
        /// Gets or sets the slot number.
        /// </summary>
        public int SlotNumber
        {
            get
            {
                return _slotNumber;
            }
            // Only the constructor sets this. The notification is raised only when the value
            // differs.
            private set
            {
                if (value != _slotNumber)
                {
                    _slotNumber = value;
                    RaisePropertyChanged("SlotNumber");
                }
            }
        }

        /// <summary>
        /// Gets the name of the recording slot.
        /// </summary>
        public String Name
        {
            get { return _recordingSlot.Name.Value; }
        }

        /// <summary>
        /// Gets the start time for the recording.
        /// </summary>
        public DateTime StartTime
        {
            get { return _recordingSlot.StartTime.Value; }
        }

        /// <summary>
        /// Gets the stop time for the recording.
        /// </summary>
        public DateTime StopTime
        {
            get { return _recordingSlot.StopTime.Value; }
        }

        /// <summary>
        /// Gets the sampling rate.
        /// </summary>
        public uint SamplingInterval
        {
            get { return _recordingSlot.SamplingInterval.Value; }
        }

        /// <summary>
        /// Gets the current connection status.
        /// </summary>
        public Boolean IsConnected
        {
            get { return ApplicationState.IsConnected; }
        }

        /// <summary>
        /// Gets the remove button visibility for the 
        /// recording slot.
        /// </summary>
        public Visibility RemoveButtonVisibility
        {
            get
            {
                // Device may be null if we don't know the time.
                if (ApplicationState.Device == null)
                {
                    // Hidden keeps the button's layout space, unlike Collapsed.
                    return Visibility.Hidden;
                }

                // Negative while the start is still ahead of the device clock. Example: device
                // 12:00:00 and start 12:00:04 give -4 s, so the button is hidden. The start must
                // be more than 5 s away.
                TimeSpan span = ApplicationState.Device.CurrentTime - StartTime;
                return (ApplicationState.IsConnected &&
                        span.TotalSeconds < -5 && 
                        Active == 1)
                    ? Visibility.Visible
                    : Visibility.Hidden;
            }
        }

        #region Commands.
        /// <summary>
        /// Gets the command to remove the recording.
        /// </summary>
        public DelegateCommand RemoveRecordingCommand
        {
            get
            {
                if (_removeRecordingCommand == null)
                    _removeRecordingCommand = new DelegateCommand(
                        RemoveRecording, CanRemoveRecording);
                return _removeRecordingCommand;
            }
        }

        /// <summary>
        /// Removes the current recording.
        /// </summary>
        /// <param name="notUsed">Not used.</param>
        private void RemoveRecording(object notUsed)
        {
            // A recording is cancelled by writing 0 to its Active signal and then sending the
            // edited signals.
            AsyncDeviceCommunicator.AddEditedSignal(
                _recordingSlot.Active, 0);
            AsyncDeviceCommunicator.SendEditedSignals(
                EditedSignalsSent);
        }

        /// <summary>
        /// Called when the signal transfer completion result
        /// has been retrieved.
        /// </summary>
        /// <param name="result">The result of the transfer.</param>
        private void EditedSignalsSent(bool result)
        {
            // Only a failed send is reported. A successful send does nothing here.
            if (!result)
                ErrorHandler.HandleError(
                    "Remove recording",
                    "Failed to send the remove request to the encoder", true);
        }

        /// <summary>
        /// Determines whether the remove recording command
        /// can be executed.
        /// </summary>
        /// <returns>True if the command can be executed.</returns>
        private bool CanRemoveRecording()
        {
            // Only the Active value is checked here. Timing and connection are checked in
            // RemoveButtonVisibility.
            return _recordingSlot.Active.Value == 1;
        }
        #endregion
    }
}
