/*
 * Mirrors the shared application alarm list into an observable list of alarm wrappers for the
 * alarm overview, and keeps selection, connection text and panel visibility in step with the
 * application state. The constructor subscribes to three static application events, and every
 * later change arrives through their handlers. Each alarm change rebuilds the counts of
 * unacknowledged warning and system-error files, which drive the cache-full indicator. When
 * automatic acknowledgement is configured, an Add can also acknowledge one unacknowledged file on
 * the device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using Quavono.MvvmLibrary.ViewModels;

using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Model;
using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.Common.Model.Files;
using VelleLia.Common.Configuration;


namespace VelleLia.Common.VisualComponents.ViewModels
{
    /// <summary>
    /// Class representing the ViewModel for alarm overview view model
    /// </summary>

    public class AlarmOverviewViewModel : ViewModelBase
    {
        #region Private Fields
        //------------------------------------------------------------------------------
        private AlarmViewModel m_selectedAlarm;
        private static readonly string OFFLINE_TEXT = VelleLia.AdsDiagnostics.Language.Properties.Resources.OfflineText;
        private static readonly string ONLINE_TEXT = VelleLia.AdsDiagnostics.Language.Properties.Resources.OnlineText;
		private string _connectionStatusText;
        private Visibility _alarmListVisibility;
        private Visibility _warningCacheFullVisibility;
        private Visibility _offlineVisibility;
        private static readonly int MAX_WARNINGS = 15;
        private static readonly int MAX_UNACKNOWLEDGED = 5;
        #endregion

        #region Constructors
        //------------------------------------------------------------------------------
		public AlarmOverviewViewModel()
		{
            // The collection must exist before the handlers below are attached, since they read
            // and change it.
            Alarms = new ObservableCollection<AlarmViewModel>();
            // Starts as offline until the first connection status change arrives.
            ConnectionStatusText = OFFLINE_TEXT;
            AlarmListVisibility = Visibility.Hidden;
            WarningCacheFullVisibility = Visibility.Collapsed;


			// These are static events, so this instance receives every change made through the
			// shared application state from now on.
			VelleLia.AdsDiagnostics.States.ApplicationState.ConnectionStatusChanged += OnConnectionStatusChanged;
			VelleLia.AdsDiagnostics.States.ApplicationState.Alarms.CollectionChanged += OnAlarmCollectionChanged;
            VelleLia.AdsDiagnostics.States.ApplicationState.DisplayDeviceChanged += OnDisplayDeviceChanged;

            // This overrides the Hidden value set above whenever a display device is already
            // present.
            UpdateAlarmListVisibility();
        }
        #endregion
        
        #region Properties
        //------------------------------------------------------------------------------
		public string ConnectionStatusText
		{
			get
			{
				return _connectionStatusText;
			}
			private set 
			{
				_connectionStatusText = value;
				RaisePropertyChanged("ConnectionStatusText");
			}
		}
        //------------------------------------------------------------------------------
        public bool AlarmSelected
        {
            get
            {
                // Derived from SelectedAlarm, so it carries no field of its own and is re-raised
                // by the SelectedAlarm setter.
                return SelectedAlarm != null;
            }
        }
        //------------------------------------------------------------------------------
        public Visibility AlarmListVisibility
        {
            get
            {
                return _alarmListVisibility;
            }
            set
            {
                _alarmListVisibility = value;
                RaisePropertyChanged("AlarmListVisibility");
            }
        }
        //------------------------------------------------------------------------------
        public ObservableCollection<AlarmViewModel> Alarms {get; private set;}
        //------------------------------------------------------------------------------        
        public bool ShowCloseButton
        {
            get
            {
                // True only for an acknowledged selection; it is re-raised on selection changes
                // and when an alarm's recording file state changes.
                return AlarmSelected && SelectedAlarm.IsAcknowledged;
            }
        }
        //------------------------------------------------------------------------------
        public AlarmViewModel SelectedAlarm
        {
            get { return m_selectedAlarm; }
            set 
            { 
                // The two derived properties below depend on the selection, so their notifications
                // follow each assignment.
                m_selectedAlarm = value;
                RaisePropertyChanged("SelectedAlarm");
                RaisePropertyChanged("AlarmSelected");
                RaisePropertyChanged("ShowCloseButton");
            }
        }
        //------------------------------------------------------------------------------
        public Visibility WarningCacheFullVisibility
        {
            get
            {
                return _warningCacheFullVisibility;
            }
            set
            {
                // Equal values return early, so bindings see no redundant change notifications.
                if (_warningCacheFullVisibility == value) return;
                _warningCacheFullVisibility = value;
                RaisePropertyChanged("WarningCacheFullVisibility");
            }
        }
        //------------------------------------------------------------------------------
        public Visibility OfflineVisibility
        {
            get
            {
                return _offlineVisibility;
            }
            set
            {
                if (_offlineVisibility == value) return;
                _offlineVisibility = value;
                RaisePropertyChanged("OfflineVisibility");
            }
        }
        #endregion

        #region Event Handler
        //------------------------------------------------------------------------------
        void OnAlarmCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The selection before the change is kept so it can be restored once the list has been
            // updated.
            AlarmViewModel vm = SelectedAlarm;
            // Holds the ID of the previous system error in this batch; it resets to 0 for each
            // event.
            UInt32 id = 0;

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Alarm alarm in e.NewItems)
                {
                    AlarmViewModel newAlarm = new AlarmViewModel(alarm);

                    // Alarms without a system error code always go to the top of the list.
                    if (alarm.SystemErrorCode == 0)
                        Alarms.Insert(0, newAlarm);
                    else
                    {
                        // The index counts back from the end by the previous system error's ID.
                        // Example: with 10 items, the first error lands at 10 - 0 - 1 = 9; a next
                        // error with a larger ID, after ID 3, lands at 11 - 3 - 1 = 7. An index
                        // before the start inserts at the top.
                        if (alarm.ID > id)
                            Alarms.Insert(Math.Max(Alarms.Count - (int)id - 1, 0), newAlarm);
                        else
                            Alarms.Add(newAlarm);

                        // Only system errors update the tracked ID; plain alarms leave it
                        // unchanged.
                        id = alarm.ID;
                    }
                        
                    // Recording file state changes re-evaluate the cache-full indicator and the
                    // close button; the handler is detached again on Remove and Reset.
                    alarm.RecordingFileStateChanged += OnAcknowledgedChanged;

                    // A newer alarm takes the selection only if something was selected. Updating
                    // vm means the next alarm in the batch is compared with the newest selected
                    // one.
                    if (vm != null)
                    {
                        if (alarm.Time > vm.Alarm.Time)
                        {
                            SelectedAlarm = newAlarm;
                            vm = newAlarm;
                        }
                    }
                }
                // Runs once per Add batch, after all new alarms are in the list.
                AutoAcknowledge();
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (Alarm alarm in e.OldItems)
                {
                    // Wrappers are matched by reference to their Alarm; an alarm with no wrapper
                    // is skipped.
                    AlarmViewModel removedAlarm = Alarms.Where(ea => ea.Alarm == alarm).FirstOrDefault();

                    if(removedAlarm != null)
                    {
                        removedAlarm.Alarm.RecordingFileStateChanged -= OnAcknowledgedChanged;
                        Alarms.Remove(removedAlarm);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A Reset gives no OldItems, so handlers are detached from the current wrappers
                // before clearing.
                foreach (AlarmViewModel avm in Alarms)
                    avm.Alarm.RecordingFileStateChanged -= OnAcknowledgedChanged;

                Alarms.Clear();
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // After the loop this holds the wrapper found for the last moved alarm, or null if
                // none was found.
                AlarmViewModel avm = null;

                foreach (Alarm alarm in e.OldItems)
                {
                    avm = Alarms.Where(ea => ea.Alarm == alarm).FirstOrDefault();

                    if(avm != null)
                        Alarms.Move(Alarms.IndexOf(avm), ApplicationState.Alarms.IndexOf(alarm));
                }

                // This selection lasts only if nothing was selected before, because a non-null
                // earlier selection is still in the list and is restored below.
                SelectedAlarm = avm;
            }

            // Restores the earlier selection when it is still present, undoing any reassignment
            // made above.
            if (Alarms.Contains(vm))
                SelectedAlarm = vm;

            // Recomputed after every kind of change, including Remove and Reset.
            UpdateWarningCacheFullVisibility();
        }

		private void OnAcknowledgedChanged(object sender, EventArgs e)
		{
			UpdateWarningCacheFullVisibility();
			RaisePropertyChanged("ShowCloseButton");
		}

		private void UpdateWarningCacheFullVisibility()
		{
			List<UInt32> warnings = UnacknowledgedAlarmFiles();
			List<UInt32> errors = UnacknowledgedSystemErrorFiles();

			// Visible once either count reaches 15. Example: 14 warning files and 14 error files
			// stay Collapsed; 14 and 15 show the indicator.
			WarningCacheFullVisibility = warnings.Count < MAX_WARNINGS && errors.Count < MAX_WARNINGS ? Visibility.Collapsed : Visibility.Visible;
		}

        private void AutoAcknowledge()
        {
            // Without this configuration flag nothing is acknowledged automatically.
            if (Config.Instance.AutomaticAcknowledge)
            {
                List<UInt32> alarms = UnacknowledgedAlarmFiles();
                List<UInt32> errors = UnacknowledgedSystemErrorFiles();

                // Counts distinct files, not alarms. Example: 3 warning files plus 2 error files
                // give 5, which reaches the threshold.
                int unacknowledgedCount = alarms.Count + errors.Count;

                // At most one file is acknowledged per call, because each match returns at once;
                // later Add events continue the process.
                if (unacknowledgedCount >= MAX_UNACKNOWLEDGED)
                {
                    // Alarm files (type 20000) take precedence over error files (type 60000),
                    // taken in list order, and only files whose recording is complete (NotAcknowledged) qualify.
                    foreach (AlarmViewModel alarm in Alarms)
                    {
                        if (!alarm.IsAcknowledged)
                        {
                            if (FileDefinitions.GetFileTypeFromID(alarm.Alarm.IdentificationNumberFile) == FileType.LogWarning
                             && alarm.Alarm.RecordingFileState == RecordingFileState.NotAcknowledged)
                            {
                                // Sends the acknowledgement through the device communicator and
                                // returns at once, so no error file is acknowledged in the same
                                // call.
                                AsyncDeviceCommunicator.AcknowledgeAlarm(alarm.Alarm, "Auto", null, null);
                                return;
                            }
                        }
                    }
                    foreach (AlarmViewModel alarm in Alarms)
                    {
                        if (!alarm.IsAcknowledged)
                        {
                            if (FileDefinitions.GetFileTypeFromID(alarm.Alarm.IdentificationNumberFile) == FileType.SystemErrorFile
                             && alarm.Alarm.RecordingFileState == RecordingFileState.NotAcknowledged)
                            {
                                AsyncDeviceCommunicator.AcknowledgeAlarm(alarm.Alarm, "Auto", null, null);
                                return;
                            }
                        }
                    }                            
                }
            }
        }

        /// <summary>
        /// Collects distinct file IDs of unacknowledged warning files, so several alarms that share
        /// one file count once.
        /// </summary>
        private List<UInt32> UnacknowledgedAlarmFiles()
        {
            List<UInt32> result = new List<UInt32>();

            foreach (AlarmViewModel alarm in Alarms)
            {
                // Skips a file ID already collected before evaluating the type check again.
                if (result.Contains(alarm.Alarm.IdentificationNumberFile))
                    continue;

                if (!alarm.IsAcknowledged && FileDefinitions.GetFileTypeFromID(alarm.Alarm.IdentificationNumberFile) == FileType.LogWarning)
                    result.Add(alarm.Alarm.IdentificationNumberFile);
            }

            return result;
        }

        /// <summary>
        /// Same as the warning file list, but for unacknowledged system-error files.
        /// </summary>
        private List<UInt32> UnacknowledgedSystemErrorFiles()
        {
            List<UInt32> result = new List<UInt32>();

            foreach (AlarmViewModel alarm in Alarms)
            {
                if (result.Contains(alarm.Alarm.IdentificationNumberFile))
                    continue;

                if (!alarm.IsAcknowledged && FileDefinitions.GetFileTypeFromID(alarm.Alarm.IdentificationNumberFile) == FileType.SystemErrorFile)
                    result.Add(alarm.Alarm.IdentificationNumberFile);
            }

            return result;
        }

		private void OnConnectionStatusChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<bool> e)
        {
			// The text always follows the new connection state.
			ConnectionStatusText = e.NewValue ? ONLINE_TEXT : OFFLINE_TEXT;

            if (e.NewValue)
            {
                OfflineVisibility = Visibility.Hidden;
                AlarmListVisibility = Visibility.Visible;
            }
            else
            {
                OfflineVisibility = Visibility.Visible;

                // While offline, the list stays visible as long as a display device is set, so its
                // alarms can still be viewed.
                if(ApplicationState.DisplayDevice != null)
                    AlarmListVisibility = Visibility.Visible;
                else
                    AlarmListVisibility = Visibility.Hidden;
            }
		}

        private void OnDisplayDeviceChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<IDetailedDeviceDescription> e)
        {
            UpdateAlarmListVisibility();
        }

        /// <summary>
        /// Shows the alarm list only when a display device is set; both the constructor and device
        /// changes use this.
        /// </summary>
        private void UpdateAlarmListVisibility()
        {
            if (ApplicationState.DisplayDevice != null )
                AlarmListVisibility = Visibility.Visible;
            else
                AlarmListVisibility = Visibility.Hidden;
        }

		#endregion


    }
}
