using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Data;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Quavono.General.Events;
using Quavono.MvvmLibrary.ViewModels;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Model.Conversion;
using VelleLia.Common.Model.Files;
using VelleLia.Common.Model.Files.Parsing;
using VelleLia.Common.Model.Files.Recordings;
using VelleLia.Common.Model.Files.Recordings.Data;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Configuration.Paths;
using VelleLia.AdsDiagnostics.Language.Properties;
using System.Windows.Forms;
using System.IO;
using Quavono.MvvmLibrary.Commands;
using Quavono.MvvmLibrary.Behaviors.Charts.DevExpress.Zoom;
using VelleLia.Common.VisualComponents.ViewModels.Accessories;
using VelleLia.Common.Model.Files.Parsing.Alarms;
using DevExpress.Xpf.Charts;

namespace VelleLia.Common.VisualComponents.ViewModels.Analysis
{
    /// <summary>
    /// Base view model for the analysis views.
    /// </summary>
    public abstract class AnalysisBaseViewModel : ViewModelBase, IZoomController
    {
        #region Private Fields

        private ParameterData _selectedParameter;
        private RecordingFile _selectedRecordingFile;
        private readonly AdsSessionFolder _folder;
        private readonly Dispatcher _uiThreadDispatcher;
        private DataTable _chartData;
        private ChartBuilder _chartBuilder = new ChartBuilder();
        private Axis2D _chartAxis;
        private string _parameterCaption;
        private DelegateCommand _exportSelectedFileCommand;
        private bool _navigationControlsVisible;
        private bool _zoomEnabled;
        private bool _panEnabled;

        #endregion

        #region Public Properties

        /// <summary>
        /// Holds the serial number of the display device; zero until it is set.
        /// </summary>
        protected uint _serialNumber = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalysisBaseViewModel"/> class.
        /// </summary>
        /// <param name="folder">The folder.</param>
        public AnalysisBaseViewModel(AdsSessionFolder folder)
        {
            if (!ViewModelBase.IsInDesignMode)
            {
                ApplicationState.DisplayDeviceChanged += OnDeviceChanged;

                this.RecordingFiles = new ObservableCollection<RecordingFile>();
                this.Parameters = new ObservableCollection<ParameterData>();

                FileRequestState.RequestingFilesChanged += OnRequestingFilesChanged;
                _folder = folder;
                _uiThreadDispatcher = Dispatcher.CurrentDispatcher;

                // The serial number is pulled once here instead of waiting for the first device
                // update event.
                OnDeviceUpdated(null, null); // workaround by calling manually because of a known bug when subscribing to events in constructors ID 2683

                // The current device is subscribed with no previous device, so nothing is
                // unsubscribed.
                UpdateDisplayDevice(ApplicationState.DisplayDevice, null);
            }
        }

        #endregion

        #region Event Handlers

        private void OnRequestingFilesChanged(object sender, EventArgs e)
        {
            RefreshAvailableFiles();
        }

        /// <summary>
        /// Handler of device changed event from the application state.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ValueChangedEventArgs{IDetailedDeviceDescription}"/> instance containing the event data.</param>
        private void OnDeviceChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<Model.IDetailedDeviceDescription> e)
        {
            UpdateDisplayDevice(e.NewValue, e.OldValue);
        }

        #endregion

        #region Display Device Communication

        /// <summary>
        /// Subscribes a new display device and unsubscribes its old value. Also resets the 
        /// serial number.
        /// This method should be called exactly once per recalulation of display device.
        /// </summary>
        /// <param name="newDevice">The new display device.</param>
        /// <param name="oldDevice">The old display device.</param>
        private void UpdateDisplayDevice(Model.IDetailedDeviceDescription newDevice, Model.IDetailedDeviceDescription oldDevice)
        {
            // unsubscribe old device update event.
            if (oldDevice != null)
                oldDevice.Updated -= new EventHandler(OnDeviceUpdated);

            if (newDevice != null)
            {
                // subscribe to the device update event so that we only ask for files when updated 
                // software version is present to the display device.
                newDevice.Updated += new EventHandler(OnDeviceUpdated);

                // A zero serial number is not applied. OnDeviceUpdated sets it later, once the
                // device reports it.
                if (newDevice.SerialNumber != 0)
                    SetSerialNumber(newDevice.SerialNumber);
            }
            else
                SetSerialNumber(00);
        }

        /// <summary>
        /// Handles display device updates.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnDeviceUpdated(object sender, EventArgs e)
        {
            // Only a changed serial number clears and reloads the file list.
            if (ApplicationState.DisplayDevice != null &&
                this._serialNumber != ApplicationState.DisplayDevice.SerialNumber)
                SetSerialNumber(ApplicationState.DisplayDevice.SerialNumber);
        }

        /// <summary>
        /// Sets the serial number from which to get recordings.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        public void SetSerialNumber(uint serialNumber)
        {
            _serialNumber = serialNumber;

            // Make sure to update the available files beginning from the gui thread.
            _uiThreadDispatcher.BeginInvoke(new Action(ClearAndRefreshAvailableFiles));
        }

        /// <summary>
        /// Updates the visibility of the Update button. Used by deviations.
        /// </summary>
        protected virtual void UpdateUpdateVisibility()
        {
        }		

        #endregion		

        #region Files and Recordings Handling

        /// <summary>
        /// Refreshes the available files. Updates the RecodingFiles collection with available files in the file folder.
        /// </summary>
        protected virtual void RefreshAvailableFiles()
        {
            // A serial number of zero means no device is known, so there is no session folder to
            // read.
            if (_serialNumber == 0) return;

            DirectoryInfo directory = new DirectoryInfo(PathSettings.GetSessionFolder(_serialNumber, _folder));
            // The folder exists only once a file of this kind has arrived.
            if (!directory.Exists) return;
            bool lifetimeFileAdded = false;
            FileType fileType;
            uint serialNumber;
            foreach (FileInfo file in directory.GetFiles())
            {
                FileDefinitions.GetFileTypeFromFileName(file.Name, out serialNumber, out fileType);
                if (fileType == FileType.Unknown)
                    continue;

                // Check if file already exists in the recording file list.
                var existingRecordingFile = RecordingFiles.Where(f => string.Compare(f.File.Name, file.Name, true) == 0).FirstOrDefault();
                if (existingRecordingFile == null)
                {
                    // Ensure files are sorted when inserted
                    if ((fileType == FileType.HistoryLastHour) || (fileType == FileType.HistoryLast24Hours))
                        RecordingFiles.Add(new RecordingFile(file));
                    else if (fileType == FileType.HistoryLifetime)
                    { 
                        RecordingFiles.Add(new RecordingFile(file));
                        lifetimeFileAdded = true;
                    }
                    else if (fileType == FileType.HistoryLastMonth)
                    {
                        // Insert before the lifetime file, which was added at the end in
                        // this pass.
                        if(lifetimeFileAdded)
                            RecordingFiles.Insert(RecordingFiles.Count - 1, new RecordingFile(file));
                        else
                            RecordingFiles.Add(new RecordingFile(file));
                    }
                    else
                        RecordingFiles.Insert(0, new RecordingFile(file));
                }
            }

            
            // Update information of recordings.
            foreach(RecordingFile recordingFile in this.RecordingFiles)
            {
                // If no file is selected, set the first file as the selected.
                if(this.SelectedRecordingFile == null)
                {
                    if(string.IsNullOrEmpty(recordingFile.FriendlyInfo))
                        recordingFile.UpdateFriendlyInfo();

                    this.SelectedRecordingFile = recordingFile;
                }
                else if(string.IsNullOrEmpty(recordingFile.FriendlyInfo))
                {
                    recordingFile.PropertyChanged -= RecordingFriendlyInfoChanged;
                    recordingFile.PropertyChanged += RecordingFriendlyInfoChanged;
                    recordingFile.UpdateFriendlyInfoAsync();
                }
            }
        }

        private void RecordingFriendlyInfoChanged(object sender, EventArgs e)
        {
            base.RaisePropertyChanged("SelectedRecordingFile");
        }

        /// <summary>
        /// Clears the available files and refreshes the available files.
        /// </summary>
        private void ClearAndRefreshAvailableFiles()
        {
            this.RecordingFiles.Clear();
            this.RefreshAvailableFiles();
        }

        /// <summary>
        /// Recieves a file notification from extender of the class.
        /// </summary>
        /// <param name="file">The received file.</param>
        public virtual void FileReceived(FileInfo file)
        {
            // Save old chart range.
            object savedMax = null;
            object savedMin = null;
            // The visible range is saved before refreshing, because re-parsing resets the axis. A
            // MaxValue equal to the parameter's stop time means the view was following the end of
            // the recording.
            if (_chartAxis != null && _chartAxis.Range != null)
            {
                savedMax = _chartAxis.Range.MaxValue;
                savedMin = _chartAxis.Range.MinValue;
            }

            VelleLia.Common.Model.Files.Parsing.Parameter? oldParameter = SelectedParameter != null ? (Common.Model.Files.Parsing.Parameter?)SelectedParameter.ParameterType : null;
            bool endedAtStopTime = (SelectedParameter != null && 0 != SelectedParameter.Samples.Count && SelectedParameter.StopTime.Equals(savedMax));

            RefreshAvailableFiles();

            // Check if the added file is new, required in some view models.            
            int id = FileDefinitions.GetIDFromFileName(file.Name);
            var receivedFile = RecordingFiles.Where(x => x.ID == id).FirstOrDefault();

            if (null == receivedFile)
                return;

            // Only an ID match with the same file name counts as an update of the shown list
            // entry. Its stale recording is dropped so that it gets parsed again.
            if (file.Name == receivedFile.File.Name)
            {
                // Reset the selection and the received file's recording, then restore the previous selection.
                RecordingFile oldFile = this.SelectedRecordingFile;
                // Going through null and then writing the field directly keeps the previous
                // selection, without the setter starting an asynchronous parse.
                this.SelectedRecordingFile = null;
                receivedFile.Recording = null;
                _selectedRecordingFile = oldFile;

                // Parse the selected recording again.
                this._selectedRecordingFile.Recording = DeviceFileParser.ParseRecording(SelectedRecordingFile.File);
                this.RefreshParameters();

                base.RaisePropertyChanged("SelectedRecordingFile");
                this.ResetAxisRange();

                if (_exportSelectedFileCommand != null) _exportSelectedFileCommand.RaiseCanExecuteChanged();
            }

            if (_selectedRecordingFile.Recording != null)
            {
                // Update selected parameter if the updated recording is the selected, keeping the selected parameter.
                if (oldParameter.HasValue &&
                    _selectedRecordingFile.Recording.Parameters.ContainsKey(oldParameter.Value))
                    SelectedParameter = _selectedRecordingFile.Recording.Parameters[oldParameter.Value];

                // Refresh alarms for all views.
                this.UpdateAlarmList();
            }

            // Restore old chart range.
            if (savedMax != null && savedMax is DateTime && null != SelectedParameter)
            {
                // When the view ended at the old stop time, it follows the new stop time, so
                // freshly received data stays visible.
                if (endedAtStopTime) 
                    savedMax = SelectedParameter.StopTime;
                  
                // Raising AxisRangeChanged lets the restored range be bounded and the data be
                // rebuilt.
                SetRange((DateTime)savedMin, (DateTime)savedMax);
                AxisRangeChanged(null);
            }
        }

        /// <summary>
        /// Updates the alarm list for the current recording file.
        /// </summary>
        protected abstract void UpdateAlarmList();

        #endregion

        #region Recording File Handling

        /// <summary>
        /// Gets or sets the data structure of the selected recording file.
        /// </summary>
        /// <value>The selected recording file.</value>
        public RecordingFile SelectedRecordingFile
        {
            get { return _selectedRecordingFile; }
            set
            {
                if (_selectedRecordingFile == value) return;
                _selectedRecordingFile = value;

                if (_selectedRecordingFile != null)
                {
                    // An unparsed recording is parsed in the background. Parameters and range are
                    // refreshed in OnSelectedRecordingParsed.
                    if (_selectedRecordingFile.Recording == null)
                        AsyncDeviceFileParser.ParseRecording(_selectedRecordingFile.File, recording => OnSelectedRecordingParsed(value, recording), ApplicationState.UIThreadDispatcher);
                    else
                    {
                        this.RefreshParameters();
                        this.ResetAxisRange();
                    }
                }
                else
                {
                    this.RefreshParameters();
                    this.ResetAxisRange();
                    if (_exportSelectedFileCommand != null) _exportSelectedFileCommand.RaiseCanExecuteChanged();
                }

                base.RaisePropertyChanged("SelectedRecordingFile");

                if (_exportSelectedFileCommand != null) _exportSelectedFileCommand.RaiseCanExecuteChanged();

                if (_selectedRecordingFile != null)
                    this.UpdateUpdateVisibility();
            }
        }

        /// <summary>
        /// Called when the a selected recording file has been parsed.
        /// </summary>
        /// <param name="file">The file that was parsed.</param>
        /// <param name="recording">The recording.</param>
        private void OnSelectedRecordingParsed(RecordingFile file, Recording recording)
        {
            // The selection may have been changed or cleared while parsing ran, so the result is
            // stored only when the parsed file is still selected.
            if (_selectedRecordingFile == file)
            {
                _selectedRecordingFile.Recording = recording;
                base.RaisePropertyChanged("SelectedRecordingFile");
            }

            this.RefreshParameters();
            this.ResetAxisRange();
        }

        #endregion

        #region Recording Parameters Handling

        /// <summary>
        /// Refreshes the available and selected parameters.
        /// </summary>
        private void RefreshParameters()
        {
            // The parameter name is captured before the list is cleared, so that the same
            // parameter can be selected again in the new recording.
            string prevParameterName = SelectedParameter != null ? SelectedParameter.Name : string.Empty;

            this.Parameters.Clear();
            // The previous parameter is selected again below only when the new recording lists it.
            SelectedParameter = null;
            if (SelectedRecordingFile == null) return;
            if (this.SelectedRecordingFile.Recording == null) return;
            if (this.SelectedRecordingFile.Recording.Parameters == null) return;
            
            try
            {
                foreach(ParameterData parameterData in this.SelectedRecordingFile.Recording.Parameters.Values)
                {
                    // Only parameters flagged for the analysis view are listed or can be selected
                    // again.
                    if (parameterData.DisplayInAnalysisView)
                    {
                        this.Parameters.Add(parameterData);
                        if (!string.IsNullOrEmpty(prevParameterName))
                            if (string.Compare(parameterData.Name, prevParameterName, false) == 0) // Same parameter
                                SelectedParameter = parameterData;
                    }
                }
            }
            catch(Exception ex)
            {
                // Errors are reported through the error handler and not thrown, so the list may
                // end up only partly filled.
                ErrorHandler.HandleError("AnalysisBaseViewModel.RefreshParameters()", ex.StackTrace, true, false, false);
            }
        }

        /// <summary>
        /// Gets the collection of available parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public ObservableCollection<ParameterData> Parameters { get; private set; }

        /// <summary>
        /// Gets or sets the selected parameter.
        /// </summary>
        /// <value>The selected parameter.</value>
        public ParameterData SelectedParameter
        {
            get { return _selectedParameter; }
            set
            {
                if (_selectedParameter == value) return;
                _selectedParameter = value;

                // A parameter change rebuilds the chart data for the current axis range.
                this.AxisRangeChanged(null);
                this.UpdateParameterCaption();

                base.RaisePropertyChanged("SelectedParameter");
            }
        }

        /// <summary>
        /// Updates the parameter caption.
        /// </summary>
        private void UpdateParameterCaption()
        {
            if (null == _selectedParameter ||
                _selectedRecordingFile == null)
                ParameterCaption = string.Empty;
            else
            {
                // These log types, and a parameter without samples (no stop time), show the unit
                // instead of the recording period and stop time.
                if (_selectedRecordingFile.FileType == FileType.LogError ||
                    _selectedRecordingFile.FileType == FileType.LogWarning ||
                    _selectedRecordingFile.FileType == FileType.SystemErrorFile ||
                    0 == _selectedParameter.Samples.Count)
                    ParameterCaption = string.Format("{0} ({1})", _selectedParameter.FriendlyName, _selectedParameter.Unit);
                else
                {
                    DateTimeDaysConverter converter = new DateTimeDaysConverter();
                    ParameterCaption = string.Format("{0} for {1} until {2}", _selectedParameter.FriendlyName, _selectedRecordingFile.FriendlyName.ToLower(), converter.Convert(_selectedParameter.StopTime, typeof(DateTime), null, System.Globalization.CultureInfo.CurrentCulture));
                }
            }
        }

        /// <summary>
        /// Gets or sets the parameter caption.
        /// </summary>
        /// <value>The parameter caption.</value>
        public string ParameterCaption
        {
            get { return _parameterCaption; }
            set
            {
                if (_parameterCaption == value) return;
                _parameterCaption = value;

                base.RaisePropertyChanged("ParameterCaption");
            }
        }

        #endregion

        #region Available Recording Files Handling

        /// <summary>
        /// Gets the collection of available recordings.
        /// </summary>
        /// <value>The available recordings.</value>
        public ObservableCollection<RecordingFile> RecordingFiles { get; private set; }

        #endregion

        #region Chart Handling

        /// <summary>
        /// Builds the chart data for the given parameter.
        /// </summary>
        /// <param name="parameter">The parameter to build the chart data for.</param>
        /// <returns></returns>
        public DataTable BuildChartData(ParameterData parameter)
        {
            // The navigation controls are shown only while a parameter is charted.
            NavigationControlsVisible = parameter != null;
            return _chartBuilder.BuildChartData(SelectedRecordingFile, parameter, _chartAxis);
        }
        
        /// <summary>
        /// Gets the chart data table.
        /// </summary>
        public DataTable ChartData
        {
            get { return _chartData; }
            private set
            {
                if (_chartData == value) return;

                _chartData = value;
                base.RaisePropertyChanged("ChartData");
            }
        }

        /// <summary>
        /// Called when the visible range on the chart axis has changed.
        /// </summary>
        /// <param name="axis">The axis on which the range has changed.</param>
        public void AxisRangeChanged(Axis2D axis)
        {
            if(_chartAxis == null)
            {
                _chartAxis = axis;
            }

            // Points are limited to one per two pixels of axis width, with at most 1000. For
            // example, an 800 px axis gives 400 points.
            if (axis != null) _chartBuilder.maxNumberOfPoints = (int)Math.Min(1000,axis.ActualWidth / 2.0);

            bool oldDataExists = null != ChartData;

            // UpdateAxisScale rebuilds the data itself when it moves the range. Only when it did
            // not move the range is the data built here.
            if (!UpdateAxisScale())
                ChartData = this.BuildChartData(SelectedParameter);

            // On the first data load the axis had no DateTime range before, so the scale is
            // bounded again now that data exists.
            if (!oldDataExists && null != ChartData)
                UpdateAxisScale();
        }

        public void ResetAxisRange()
        {

            ZoomEnabled = true;

            if (null != _chartBuilder.currentDataTable)
            {
                // The range is replaced by a fresh one before the total range is applied, so no
                // earlier zoom state is carried over.
                _chartAxis.Range = new AxisRange();

                DateTime totalStart, totalStop;
                ComputeTotalRange(out totalStart, out totalStop);

                SetRange(totalStart, totalStop);
            }

            // Because this is called with the stored axis, the grid and format are recalculated
            // for the reset range.
            if (null != _chartAxis)
                this.AxisRangeChanged(_chartAxis);
        }

        private void ComputeTotalRange(out DateTime totalStart, out DateTime totalStop)
        {
            // The total range covers both the parameter's own start and stop and the span of the
            // data the builder currently holds, whichever is wider.
            totalStart = SelectedParameter.StartTime;
            if (totalStart > _chartBuilder.currentDataStartTime)
                totalStart = _chartBuilder.currentDataStartTime;

            totalStop = SelectedParameter.StopTime;
            if (totalStop < _chartBuilder.currentDataEndTime)
                totalStop = _chartBuilder.currentDataEndTime;

            TimeSpan minRange = TimeSpan.Zero;
            switch (this.SelectedRecordingFile.FileType)
            {
                // Each of these log types has a minimum total width, so the start is moved back to
                // keep at least that span before the stop time.
                case FileType.HistoryLast24Hours:
                    minRange = new TimeSpan(23, 0, 0);
                    if (totalStart > totalStop - minRange)
                        totalStart = totalStop - minRange;
                    break;
                case FileType.HistoryLastMonth:
                    minRange = new TimeSpan(719, 0, 0);
                    if (totalStart > totalStop - minRange)
                        totalStart = totalStop - minRange;
                    break;
                case FileType.HistoryLastHour:
                    // No real recordings smaller than one hour for TL.
                    minRange = new TimeSpan(0, 59, 59);
                    if (totalStart > totalStop - minRange)
                        totalStart = totalStop - minRange;
                    break;
                case FileType.LogWarning:
                case FileType.LogError:
                    {
                        // Hardcoded max range for state log
                        DateTime time = AlarmParser.ReadLocalTimeOfAlarmFromFile(FileDefinitions.GetFileInfoFromFileName(SelectedRecordingFile.File.Name));
                        totalStop = time + TimeSpan.FromSeconds(300);
                        totalStart = time - TimeSpan.FromSeconds(300);
                    }
                    break;
                case FileType.HistoryLifetime:
                default:
                    break;
            }
        }

        private void SetRange(DateTime start, DateTime stop)
        {
            _chartAxis.Range.SetMinMaxValues(start, stop);
        }

        /// <summary>
        /// Updates the scale of the axis according to the available range.
        /// </summary>
        private bool UpdateAxisScale()
        {
            // Until the axis has a DateTime range, for example before the first data arrives,
            // nothing is bounded and the caller builds the data itself; so too for a parameter
            // without samples, which has no range to bound to.
            if (_chartAxis == null ||
               (SelectedRecordingFile == null) ||
               (SelectedParameter == null) ||
               (0 == SelectedParameter.Samples.Count) ||
               (!(_chartAxis.ActualRange.ActualMinValue is DateTime))) return false;

            #region Bound axis view with regards for total range

            // Set initial range to requested range.
            DateTime newMinValue = (DateTime)_chartAxis.ActualRange.ActualMinValue;
            DateTime newMaxValue = (DateTime)_chartAxis.ActualRange.ActualMaxValue;

            // Save old orginial values.
            DateTime oldMinValue = newMinValue;
            DateTime oldMaxValue = newMaxValue;
           
            // Save the requested time span.
            TimeSpan timeSpan = newMaxValue - newMinValue;

            // Bound to total range.
            DateTime totalStart, totalStop;
            ComputeTotalRange(out totalStart, out totalStop);

            // The view is shifted, not shrunk, back inside the total range, so that the requested
            // width is kept. After that it is clipped only if it is wider than the whole range.
            if (newMinValue < totalStart)
            {
                newMinValue = totalStart;
                newMaxValue = newMinValue + timeSpan;
            }

            if (newMaxValue > totalStop)
            {
                newMaxValue = totalStop;
                newMinValue = newMaxValue - timeSpan;
            }

            // Bound to total range again when the requested span is too big
            if (newMinValue < totalStart)
            {
                newMinValue = totalStart;
                timeSpan = newMaxValue - newMinValue;
            }
            #endregion Bound axis view with regards for total range

            #region Set minimum range for parameter
            TimeSpan minRange;
            FileType fileType = this.SelectedRecordingFile.FileType;
            if (fileType != FileType.HistoryLifetime)
            {
                // The view may not be narrower than ten data periods, or one period for the
                // lifetime file, so a zoomed view always shows several points. Worked example:
                // with a 1 minute period and a requested span of 4 minutes, the correction is (10
                // - 4) / 2 = 3 minutes on each side, which gives a 10 minute view around the same
                // centre.
                minRange = TimeSpan.FromTicks(_chartBuilder.currentDataPeriod.Ticks * 10);
            }
            else
            {
                minRange = TimeSpan.FromTicks(_chartBuilder.currentDataPeriod.Ticks);
            }

            // Bound to total range
            if (timeSpan < minRange)
            {
                // The missing width is split evenly between both ends so that the view stays
                // centred.
                TimeSpan correction = TimeSpan.FromTicks((minRange.Ticks - timeSpan.Ticks) / 2);
                timeSpan = minRange;
                newMinValue -= correction;
                newMaxValue += correction;

                if (newMinValue < totalStart)
                {
                    newMinValue = totalStart;
                    newMaxValue = newMinValue + timeSpan;
                }

                if (newMaxValue > totalStop)
                {
                    newMaxValue = totalStop;
                    newMinValue = newMaxValue - timeSpan;
                }

                // When even the minimum width does not fit inside the total range, the view is
                // pinned to the start and widened past the stop. Keeping the minimum width here
                // wins over staying inside the total range.
                if (newMinValue < totalStart)
                {
                    newMinValue = totalStart;
                    timeSpan = newMaxValue - newMinValue;
                    correction = TimeSpan.FromTicks((minRange.Ticks - timeSpan.Ticks) / 2);
                    timeSpan = minRange;
                    newMinValue -= correction;
                    newMaxValue += correction;
                }
                // Zoom is switched off while the view sits at its minimum width. ResetAxisRange
                // switches it on again.
                ZoomEnabled = false;
            }
            #endregion Set minimum range for parameter

            UpdateDateTimeFormat(timeSpan);

            // Did anything change? Only carry on if it did.
            if (oldMinValue != newMinValue || oldMaxValue != newMaxValue)
            {
                SetRange(newMinValue, newMaxValue);

                ChartData = this.BuildChartData(SelectedParameter);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the gridline spacing and the way date time is presented depending on range depending on the new range.
        /// </summary>
        /// <param name="range">The range.</param>
        private void UpdateDateTimeFormat(TimeSpan range)
        {
            // DateTimeOptions is created when missing, because Format and FormatString are read
            // from it below.
            if (null == _chartAxis.DateTimeOptions)
                _chartAxis.DateTimeOptions = new DateTimeOptions();

            // Update Gridline spacing depending on range.
            DateTimeMeasurementUnit dateTimeUnit = _chartAxis.DateTimeGridAlignment;
            DateTimeFormat dateTimeFormat = _chartAxis.DateTimeOptions.Format;
            string dateTimeString = _chartAxis.DateTimeOptions.FormatString;
            int minorCount = _chartAxis.MinorCount;

            // Thresholds are checked from the largest span down. Both the label format and the
            // grid alignment unit get coarser as the span grows.
            if (range.TotalDays > 730) // 2 years
            {
                dateTimeUnit = DateTimeMeasurementUnit.Year;
                dateTimeFormat = DateTimeFormat.Custom;
                dateTimeString = "d MMM yyyy";

            }
            else if (range.TotalDays > 90) // 3 months
            {
                dateTimeUnit = DateTimeMeasurementUnit.Month;
                dateTimeFormat = DateTimeFormat.Custom;
                dateTimeString = "d MMM yyyy";
            }
            else if (range.TotalDays > 4)
            {
                dateTimeUnit = DateTimeMeasurementUnit.Day;
                dateTimeFormat = DateTimeFormat.Custom;
                dateTimeString = "d MMM yyyy";
            }
            else if (range.TotalDays > 1)
            {
                dateTimeUnit = DateTimeMeasurementUnit.Hour;
                dateTimeFormat = DateTimeFormat.Custom;
                dateTimeString = "d MMM HH:mm";
            }
            else if (range.TotalHours > 4)
            {
                dateTimeUnit = DateTimeMeasurementUnit.Hour;
                dateTimeFormat = DateTimeFormat.Custom;
                dateTimeString = "HH:mm";
            }
            else if (range.TotalHours > 2)
            {
                dateTimeUnit = DateTimeMeasurementUnit.Hour;
                dateTimeFormat = DateTimeFormat.Custom;
                dateTimeString = "HH:mm:ss";
            }
            else if (range.TotalMinutes > 4)
            {
                dateTimeUnit = DateTimeMeasurementUnit.Minute;
                dateTimeFormat = DateTimeFormat.Custom;
                dateTimeString = "HH:mm:ss";
            }
            else if (range.TotalSeconds > 2)
            {
                dateTimeUnit = DateTimeMeasurementUnit.Second;
                dateTimeFormat = DateTimeFormat.Custom;
                dateTimeString = "HH:mm:ss";
            }
            else
            {
                dateTimeUnit = DateTimeMeasurementUnit.Millisecond;
                dateTimeFormat = DateTimeFormat.Custom;
                dateTimeString = "HH:mm:ss.f";
            }


            long timerange = 0;
            // The loop below picks the first step whose length times six exceeds the visible span,
            // so no more than about six gridlines are shown. Each step is t * 1,000,000 ticks, and
            // one tick is 100 ns, so t = 1 gives 0.1 s. Worked example: a 3 hour span is
            // 108,000,000,000 ticks. The first step with t * 6,000,000 above that is 27000, which
            // is 27,000,000,000 ticks (45 minutes). The span is over 2 hours but not over 4, so
            // the unit is Hour and GridSpacing becomes 0.75 hours. That value is outside 2 to 10,
            // so MinorCount becomes 5.
            long[] delta = { 1, 5, 10, 50, 100, 300, 600, 1200, 3000, 6000, 9000, 12000, 18000, 27000, 36000, 72000, 144000, 180000, 216000, 288000, 360000, 432000, 864000, 1728000, 4320000, 8640000, 12960000, 17280000, 43200000, 86400000, 432000000, 691200000 };
            foreach (long t in delta)
            {
                timerange = t * 1000000;
                // The entries must stay in ascending order, because the first match wins and ends
                // the loop.
                if (range.Ticks < timerange * 6)
                {
                    // The grid spacing is set as days (double), need to convert back
                    if (dateTimeUnit == DateTimeMeasurementUnit.Year)
                        _chartAxis.GridSpacing = (TimeSpan.FromTicks(timerange).TotalDays / 365.0);
                    else if (dateTimeUnit == DateTimeMeasurementUnit.Month)
                        _chartAxis.GridSpacing = (TimeSpan.FromTicks(timerange).TotalDays / 31.0);
                    else if (dateTimeUnit == DateTimeMeasurementUnit.Day)
                        _chartAxis.GridSpacing = TimeSpan.FromTicks(timerange).TotalDays;
                    else if (dateTimeUnit == DateTimeMeasurementUnit.Hour)
                        _chartAxis.GridSpacing = TimeSpan.FromTicks(timerange).TotalHours;
                    else if (dateTimeUnit == DateTimeMeasurementUnit.Minute)
                        _chartAxis.GridSpacing = TimeSpan.FromTicks(timerange).TotalMinutes;
                    else if (dateTimeUnit == DateTimeMeasurementUnit.Second)
                        _chartAxis.GridSpacing = TimeSpan.FromTicks(timerange).TotalSeconds;
                    else if (dateTimeUnit == DateTimeMeasurementUnit.Millisecond)
                        _chartAxis.GridSpacing = TimeSpan.FromTicks(timerange).TotalMilliseconds;
                    else
                    {
                        _chartAxis.GridSpacing = (double)(timerange / 6);
                    }
                    break;
                }
                // This runs only for steps that were too short. It is overwritten as soon as a
                // matching step is found. If no step matches, the last value written here stays.
                _chartAxis.GridSpacing = TimeSpan.FromTicks(range.Ticks).TotalSeconds;
            }

            // Grid spacing is stored in the grid alignment unit chosen above. The measure unit is
            // always kept at Millisecond so that data points are not merged to a coarser unit.
            if (_chartAxis.DateTimeMeasureUnit != DateTimeMeasurementUnit.Millisecond)
                _chartAxis.DateTimeMeasureUnit = DateTimeMeasurementUnit.Millisecond;

            // A spacing of 2 to 10 grid units gets one minor tick per whole unit between
            // gridlines. For example, 4.0 gives 3 minor ticks. Any other spacing falls back to a
            // fixed count per alignment unit.
            if (_chartAxis.GridSpacing >= 2.0 && _chartAxis.GridSpacing <= 10.0)
            {
                minorCount = (int)_chartAxis.GridSpacing - 1;
            }
            else
            if (dateTimeUnit == DateTimeMeasurementUnit.Year)
            {
                minorCount = 11;
            }
            else if ((dateTimeUnit == DateTimeMeasurementUnit.Millisecond) || (dateTimeUnit == DateTimeMeasurementUnit.Second) || (dateTimeUnit == DateTimeMeasurementUnit.Month))
            {
                minorCount = 4;
            }
            else if ((dateTimeUnit == DateTimeMeasurementUnit.Minute) || (dateTimeUnit == DateTimeMeasurementUnit.Hour) || (dateTimeUnit == DateTimeMeasurementUnit.Day))
            {
                minorCount = 5;
            }
            else
                minorCount = 4;

            if (_chartAxis.DateTimeGridAlignment != dateTimeUnit)
                _chartAxis.DateTimeGridAlignment = dateTimeUnit;

            if (_chartAxis.DateTimeOptions.Format != dateTimeFormat)
                _chartAxis.DateTimeOptions.Format = dateTimeFormat;

            if (_chartAxis.DateTimeOptions.FormatString != dateTimeString)
                _chartAxis.DateTimeOptions.FormatString = dateTimeString;

            if (_chartAxis.MinorCount != minorCount)
                _chartAxis.MinorCount = minorCount;

            // Side margins would add padding outside the range that was just bounded.
            _chartAxis.Range.SideMarginsEnabled = false;
        }

        #endregion Chart Handling

        #region Export Handling
    
        /// <summary>
        /// Gets the export selected file command.
        /// </summary>
        public ICommand ExportSelectedFileCommand
        {
            get
            {
                if (_exportSelectedFileCommand == null)
                {
                    _exportSelectedFileCommand = new DelegateCommand(this.ExportSelectedFile, this.CanExportSelectedFile);
                }

                return _exportSelectedFileCommand;
            }
        }

        private void ExportSelectedFile(object notUsed)
        {
            SaveFileDialog dialog =
                new SaveFileDialog() { Filter = "Comma separated values (*.csv) | *.csv", FileName=Path.GetFileNameWithoutExtension(SelectedRecordingFile.File.Name) };
            try
            {
                if (dialog.ShowDialog() == DialogResult.OK) 
                {
                    try
                    {                        
                        RecordingFileWriter.WriteToFile(SelectedRecordingFile.Recording, new FileInfo(dialog.FileName));
                    }
                    catch
                    {
                        System.Windows.Forms.MessageBox.Show(Resources.WriteAccess);
                    }
                }
            }
            finally
            {
                if (dialog != null) 
                    dialog.Dispose();
            }
        }

        private bool CanExportSelectedFile()
        {
            // Export is possible whenever a file is selected, even when its recording is not
            // parsed yet.
            return SelectedRecordingFile != null;
        }

        #endregion Export Handling

        /// <summary>
        /// Gets or sets a value indicating whether the navigation controls (Left, Right) should be visible
        /// </summary>
        /// <value><c>true</c> if navigationControlsVisible; otherwise, <c>false</c>.</value>
        public bool NavigationControlsVisible
        {
            get { return _navigationControlsVisible; }
            set
            {
                if (_navigationControlsVisible == value) return;
                _navigationControlsVisible = value;
                NavigationControlsVisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler NavigationControlsVisibleChanged;

        /// <summary>
        /// Gets or sets a value indicating whether zoom buttons enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if zoom buttons enabled; otherwise, <c>false</c>.
        /// </value>
        public bool ZoomEnabled
        {
            get { return _zoomEnabled; }
            set
            {
                if (_zoomEnabled == value) return;
                _zoomEnabled = value;
                ZoomEnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when [zoom enabled changed].
        /// </summary>
        public event EventHandler ZoomEnabledChanged;

        /// <summary>
        /// Gets or sets a value indicating whether pan buttons enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if pan buttons enabled; otherwise, <c>false</c>.
        /// </value>
        public bool PanEnabled
        {
            get { return _panEnabled; }
            set
            {
                if (_panEnabled == value) return;
                _panEnabled = value;
                PanEnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when [pan enabled changed].
        /// </summary>
        public event EventHandler PanEnabledChanged;
    }
}
