using System;
using System.Windows.Input;
using Quavono.General.Events;
using Quavono.MvvmLibrary.Commands;
using Quavono.MvvmLibrary.ViewModels;
using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.AdsDiagnostics.Language.Properties;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Model;
using VelleLia.Common.Model.Helpers;

namespace VelleLia.Common.VisualComponents.ViewModels
{
    /// <summary>
    /// A view model used for the Alarm control.
    /// </summary>
    public class AlarmViewModel : ViewModelBase
    {
        /// <summary>
        /// Gets/sets the Alarm.
        /// </summary>
        public Alarm Alarm { get; private set; }
        /// <summary>
        /// The associated button text.
        /// </summary>
        public string AcknowledgeButtonText
        {
            get
            {
                // Any other state, including Acknowledged and NotReadyForAcknowledge, shows the recording
                // text.
                if (Alarm.RecordingFileState == RecordingFileState.NotAcknowledged)
                {
                    if (IsAcking())
                        return Resources.Acknowledging;
                    else
                        return Resources.Acknowledge;
                }
                else
                    return Resources.RecordingData;

            }
        }
        /// <summary>
        /// Additional paramater
        /// </summary>
        public string AdditionalParameter
        {
            get
            {
                // AdditionalParameter, AdditionalUnit and AdditionalValue test the same three
                // codes, so label, unit and value appear together or not at all. Any other code
                // yields empty strings.
                if (Alarm.ErrorCode == 34 || Alarm.ErrorCode == 52 || Alarm.ErrorCode == 53)
                {
                    return Resources.Resolution;
                }
                else return "";
            }
        }
        /// <summary>
        /// Additional unit
        /// </summary>
        public string AdditionalUnit
        {
            get
            {
                if (Alarm.ErrorCode == 34 || Alarm.ErrorCode == 52 || Alarm.ErrorCode == 53)
                {
                    return Resources.LineCountUnit;
                }
                else return "";
            }
        }
        /// <summary>
        /// Additional value
        /// </summary>
        public string AdditionalValue
        {
            get
            {
                if (Alarm.ErrorCode == 34 || Alarm.ErrorCode == 52 || Alarm.ErrorCode == 53)
                {
                    return Alarm.MeasuredResolution.ToString();
                }
                else return "";
            }
        }

        private bool IsAcking()
        {
            return _acknowledgeInProgress && ApplicationState.AckingList.Contains(Alarm.IdentificationNumberFile);
        }

        /// <summary>
        /// The associated recording info text
        /// </summary>
        public string RecordingAlarmInfo
        {
            get
            {
                if (Alarm.RecordingFileState == RecordingFileState.NotReadyForAcknowledge)
                    return Resources.RecordingAlarmData;
                
                return Resources.ToReadDiagnostics;

            }
        }
        /// <summary>
        /// The device description
        /// </summary>
        public IDetailedDeviceDescription Device { get; private set; }

        /// <summary>
        /// The alarmindex.
        /// </summary>
        public uint AlarmIndex {
            get
            {
                // Keeps the last four decimal digits of the file identification number. For
                // example, 1230042 gives 42.
                return Alarm.IdentificationNumberFile%10000;
            }            
        }

        /// <summary>
        /// Whether the alarm is acknowledged
        /// </summary>
        public bool IsAcknowledged
        {
            get
            {
                return Alarm.RecordingFileState == RecordingFileState.Acknowledged;
            }
        }

        /// <summary>
        /// The rotation direction (right or left).
        /// </summary>
        public RotationDirection RotationDirection { get; private set; }
        /// <summary>
        /// The shaft speed in RPM (when rotation direction is none the Shaft Speed = 0)
        /// </summary>
        public int ShaftSpeed { get; private set; }

        private void OnElapsedTimeCheck(object sender, EventArgs e){
            // check if alarm is already ack from someone else, or recording file state is changed
            if (IsAcknowledged)
            {
                _timer.Stop();
                ApplicationState.AckingList.Remove(Alarm.IdentificationNumberFile);
                return;
            }
            _currentTime = DateTime.Now;
            // DateTime.Compare gives a positive result only once the current time is past the
            // limit. The timeout is therefore seen at the first check after two minutes. With a
            // 30000 ms interval, that is between 2:00 and 2:30 after the acknowledge was sent.
            _testIfTimeOut = DateTime.Compare(_currentTime, _acknowledgeLimitTime);

            // check if set ack has timed out
            if (_testIfTimeOut > 0)
            {
                _timer.Stop();
                // IsAcking needs both the flag and the AckingList entry, so clearing the flag
                // alone switches the text back to Acknowledge while the number stays listed.
                _acknowledgeInProgress = false;
                // Dropping the command makes the getter build a new DelegateCommand. Raising
                // AcknowledgeAlarmCommand makes bindings fetch it, so the button re-evaluates
                // CanAcknowledgeCommand with the flag cleared.
                _acknowledgeAlarmCommand = null;
                RaisePropertyChanged("AcknowledgeButtonText");
                RaisePropertyChanged("AcknowledgeAlarmCommand");
            }
        }

        /// <summary>
        /// Links to user changed event and updates the ack alarm status if its changed.
        /// </summary>
        public AlarmViewModel(Alarm alarm)
        {
            Alarm = alarm;
            Alarm.RecordingFileStateChanged += OnRecordingFileStateChanged;
            ApplicationState.ConnectionStatusChanged += OnConnectionStatusChanged;
            ApplicationState.LoggedInUserChanged += OnLoggedInUserChanged;
           
            _timer = new System.Timers.Timer();
            _timer.Interval = _timeCheckInterval;
            _timer.Elapsed += OnElapsedTimeCheck;


             // Without a display device ShaftSpeed stays 0. The RPM needs that device's line
             // count, while the direction depends only on the frequency.
             if (ApplicationState.DisplayDevice != null)
                 ShaftSpeed = (int)CalculationHelper.CalculateRPM(alarm.Frequency, ApplicationState.DisplayDevice.LineCount);

             RotationDirection = CalculationHelper.CalculateRotationDirection(alarm.Frequency);
        }

        private void OnLoggedInUserChanged(object sender, ValueChangedEventArgs<User> e)
        {
            // The command is created lazily by its getter and is null until first requested.
            if (_acknowledgeAlarmCommand != null)
                _acknowledgeAlarmCommand.RaiseCanExecuteChanged();
        }

        private void OnConnectionStatusChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            if (_acknowledgeAlarmCommand != null)
                _acknowledgeAlarmCommand.RaiseCanExecuteChanged();
        }

        private void OnRecordingFileStateChanged(object sender, EventArgs e)
        {
            if (_acknowledgeAlarmCommand != null)
                _acknowledgeAlarmCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged("AcknowledgeButtonText");
            RaisePropertyChanged("IsAcknowledged");
            RaisePropertyChanged("Alarm");
            RaisePropertyChanged("RecordingAlarmInfo");
        }


        private const double _acknowledgeTimeOutTimeInMinutes = 2;
        private const int _timeCheckInterval = 30000; 
        private DelegateCommand _acknowledgeAlarmCommand;
        private DateTime _acknowledgeLimitTime;
        private int _testIfTimeOut;
        private DateTime _currentTime;
        private System.Timers.Timer _timer;
        private bool  _acknowledgeInProgress  = false;

        /// <summary>
        /// Gets the acknowledge all alarms command.
        /// </summary>
        public ICommand AcknowledgeAlarmCommand
        {
            get
            {
                if (_acknowledgeAlarmCommand == null)
                {
                    _acknowledgeAlarmCommand = new DelegateCommand(AcknowledgeAlarm, CanAcknowledgeCommand);
                }
                return _acknowledgeAlarmCommand;
            }
        }

        private void AcknowledgeAlarm(object notUsed)
        {
            // The number is listed and the flag set before the request goes out.
            // CanAcknowledgeCommand then already returns false when the callback re-queries it, so
            // a second send is blocked.
            ApplicationState.AckingList.Add(Alarm.IdentificationNumberFile);
            _acknowledgeInProgress = true;
            // The limit is two minutes from now, and the timer compares against it every 30
            // seconds.
            _acknowledgeLimitTime = DateTime.Now;
            _acknowledgeLimitTime = _acknowledgeLimitTime.AddMinutes(_acknowledgeTimeOutTimeInMinutes);
            _timer.Start();
            AsyncDeviceCommunicator.AcknowledgeAlarm(Alarm, ApplicationState.LoggedInUser.Name,
                                                     AcknowledgeAlarmSent, 
                                                     ApplicationState.UIThreadDispatcher);
            
        }

        /// <summary>
        /// Runs through the UI dispatcher passed with the request. Flag and list entry are both set
        /// by now, so the text reads Acknowledging.
        /// </summary>
        private void AcknowledgeAlarmSent()
        {
            _acknowledgeAlarmCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged("AcknowledgeButtonText");
        }

        private bool CanAcknowledgeCommand()
        {
            // Requires a logged-in user with a non-empty name, a connection, no acknowledge in
            // progress and an alarm still NotAcknowledged. The user, connection and recording
            // state handlers re-query this when those inputs change.
            return ApplicationState.LoggedInUser != null && !String.IsNullOrEmpty(ApplicationState.LoggedInUser.Name) 
                && ApplicationState.IsConnected
                && !_acknowledgeInProgress
                && Alarm.RecordingFileState == RecordingFileState.NotAcknowledged;
        }
    }
}
