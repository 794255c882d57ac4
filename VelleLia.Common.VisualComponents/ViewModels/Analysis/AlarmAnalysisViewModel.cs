/*
 * Shows alarm and system-error recordings for analysis, with the base class set to the alarm
 * recordings folder. Both kinds of received file from the FileHandler singleton are handed to the
 * base class's FileReceived. The class also listens to its own PropertyChanged, so whenever the
 * base changes SelectedRecordingFile it derives two display values: the time of the recording's
 * first alarm and a line label.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Quavono.MvvmLibrary.ViewModels;
using VelleLia.AdsDiagnostics.Core;
using VelleLia.Common.Communication.TFTP;
using VelleLia.Common.Configuration.Paths;
using VelleLia.Common.Model.Files.Recordings;

namespace VelleLia.Common.VisualComponents.ViewModels.Analysis
{
    public class AlarmAnalysisViewModel : AnalysisBaseViewModel
    {
        private DateTime _timeOfSelectedAlarm;
        private string _lineText;

        public AlarmAnalysisViewModel() : base(AdsSessionFolder.AlarmRecordings)
        {
            // In design mode nothing is subscribed, so the designer never touches the FileHandler
            // singleton.
            if (!IsInDesignMode)
            {
                // Alarm files and system error files share one handler, so both reach the same
                // list.
                FileHandler.Instance.AlarmFileReceived += OnFileReceived;
                FileHandler.Instance.SystemErrorFileReceived += OnFileReceived;

                // SelectedRecordingFile belongs to the base class, so watching our own
                // notifications is how this class learns of a new selection.
                PropertyChanged += BasePropertyChanged;
            }
        }

        private void BasePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SelectedRecordingFile"))
            {
                // TimeOfSelectedAlarm changes only for an ErrorRecording with at least one alarm;
                // in every other case it keeps the previous selection's time.
                if (SelectedRecordingFile != null && SelectedRecordingFile.Recording is ErrorRecording)
                {
                    if ((SelectedRecordingFile.Recording as ErrorRecording).Alarm.Count > 0)
                    {
                        TimeOfSelectedAlarm = (SelectedRecordingFile.Recording as ErrorRecording).Alarm.First().Time;
                    }
                }

                if (SelectedRecordingFile != null)
                {
                    // The label is the first space-separated word, so "Line2 Alarm" gives "Line2";
                    // a name without spaces is used whole.
                    string[] lineSplit = SelectedRecordingFile.FriendlyName.Split(' ');
                    LineText = lineSplit[0];
                    // This notification fires even when the setter saw no change, so bindings
                    // refresh on every selection.
                    RaisePropertyChanged("LineText");
                }
            }
        }

        private void OnFileReceived(object sender, FileReceivedEventArgs e)
        {
            FileReceived(e.File);
        }

        protected override void UpdateAlarmList()
        {
            // The selection is kept; refreshing only adds the files that are new.
            RefreshAvailableFiles();
        }

        public DateTime TimeOfSelectedAlarm
        {
            get { return _timeOfSelectedAlarm; }
            set
            {
                if (_timeOfSelectedAlarm != value)
                {
                    _timeOfSelectedAlarm = value;
                    RaisePropertyChanged("TimeOfSelectedAlarm");
                }
            }
        }

        public string LineText
        {
            get { return _lineText; }
            set
            {
                if (_lineText != value)
                {
                    _lineText = value;
                    RaisePropertyChanged("LineText");
                }
            }
        }
    }
}
