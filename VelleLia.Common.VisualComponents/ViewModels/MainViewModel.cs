/*
 * Exposes application-wide state to the main window as bindable properties: the logged-in user,
 * local IP, connection errors, file-request progress, firmware update progress, the encoder clock
 * and layout sizes. The constructor subscribes handlers to the static ApplicationState,
 * ConnectionErrorState, FileRequestState and DeviceUpdateState events and to the main window's
 * SizeChanged. Each handler either stores a new value through a property setter (user, IP) or
 * raises PropertyChanged for a property whose getter reads the static state live. Most properties
 * therefore keep no copy of their own and are recomputed on every binding read.
 */
using System.Drawing;
using System.Net;
using System.Windows;
using Quavono.MvvmLibrary.ViewModels;
using VelleLia.AdsDiagnostics.States;
using VelleLia.AdsDiagnostics.Language.Properties;
using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.Paths;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model;
using System;
using System.Reflection;
using System.Diagnostics;

namespace VelleLia.Common.VisualComponents.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        #region Instance fields

        private User _loggedInUser;
        private IPAddress _ipAddress;
        private String _timeString;
        /// <summary>
        /// _isExpandedCheck decides which of the two cached header texts below is copied into
        /// _deviceListExpanderHeader and which minimum width MainRegionMinWidth reports.
        /// </summary>
        private Boolean _isExpandedCheck;
        private String _deviceListExpanderHeader;
        private string _expanderExpandedHeader;
        private string _expanderNotExpandedHeader;

        #endregion

        #region Constructors (1) 

        /// <summary>
        /// The main ViewModel of the main View.
        /// </summary>
        public MainViewModel()
        {
            // All runtime wiring is skipped in the designer, so there every field keeps its
            // default: the expander flag is false and the header texts are null.
            if (!IsInDesignMode)
            {
                // The current user is read once here; later changes arrive through
                // OnLoggedInUserChanged.
                LoggedInUser = ApplicationState.LoggedInUser;

                ApplicationState.ConnectionStatusChanged += OnConnectionStatusChanged;
                ApplicationState.LoggedInUserChanged += OnLoggedInUserChanged;
                ApplicationState.LocalEndpointChanged += OnLocalEndpointChanged;
                ApplicationState.DisplayDeviceChanged += OnDeviceChanged;

                ConnectionErrorState.Changed += OnConnectionErrorStateChanged;

                FileRequestState.RequestingFilesChanged += OnRequestingFilesChanged;
                FileRequestState.ProgressChanged += OnFileRequestProgressChanged;
                FileRequestState.ErrorCountChanged += OnFileRequestErrorCountChanged;

                DeviceUpdateState.IsUpdatingChanged += OnUpdatingChanged;
                DeviceUpdateState.CurrentStepChanged += OnCurrentUpdateStepChanged;
                DeviceUpdateState.StepDescriptionChanged += OnCurrentUpdateStepDescriptionChanged;
                                
                // Application.Current.MainWindow is dereferenced directly, so the main window must
                // already be assigned when this view model is created.
                Application.Current.MainWindow.SizeChanged += MainWindow_SizeChanged;

                // The device list starts expanded, so the visible header starts as the hide text.
                // The fields are set directly rather than through the properties, so no change
                // notification is raised during construction.
                _expanderExpandedHeader = Resources.HideDeviceList;
                _expanderNotExpandedHeader = Resources.ShowDeviceList;
                _deviceListExpanderHeader = _expanderExpandedHeader;
                _isExpandedCheck = true;
            }
        }

        #endregion Constructors
        
        #region Properties (14) 
        /// <summary>
        /// The caption for the main window
        /// </summary>
        public string WindowCaption
        {
            get
            {
                Version version = Assembly.GetEntryAssembly().GetName().Version;
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                return "ADS Online";
            }
        }

        #region Event handling
        /// <summary>
        /// A change in the error count can switch ProgressBarColor between its two brushes, so
        /// bindings must re-read it.
        /// </summary>
        private void OnFileRequestErrorCountChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("ProgressBarColor");
        }

        /// <summary>
        /// Both properties derive from ConnectionErrorState, so one change event refreshes both.
        /// </summary>
        private void OnConnectionErrorStateChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("ConnectionErrorVisibility");
            RaisePropertyChanged("ConnectionErrorDescription");
        }

        private void OnConnectionErrorDescriptionChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<string> e)
        {
            RaisePropertyChanged("ConnectionErrorDescription");
        }
        /// <summary>
        /// The update handlers below only forward DeviceUpdateState changes as PropertyChanged; the
        /// matching getters read the current value from that state.
        /// </summary>
        private void OnUpdatingChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("IsUpdating");
        }

        private void OnCurrentUpdateStepChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("CurrentStep");
        }

        private void OnCurrentUpdateStepDescriptionChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("StepDescription");
        }
        #endregion Event handling
        /// <summary>
        /// Determines whether the application is currently performing a firmware update
        /// </summary>
        public bool IsUpdating
        {
            get
            {
                return DeviceUpdateState.IsUpdating;
            }
        }

        /// <summary>
        /// The current step (UpdateStep) as an index in an array of steps in the firmware update process
        /// </summary>
        public int CurrentStep
        {
            get
            {
                return DeviceUpdateState.CurrentStep;
            }
        }

        /// <summary>
        /// Gets the current status string in the firmware update process
        /// </summary>
        public string StepDescription
        {
            get
            {
                return DeviceUpdateState.StepDescription;
            }
        }

        /// <summary>
        /// Gets the total number of steps in the update process
        /// </summary>
        public int TotalUpdateSteps
        {
            get
            {
                // The value is a constant, so no change notification exists for it and a binding
                // reads it once.
                return DeviceUpdateState.TOTAL_STEPS;
            }
        }

        #region Event handling
        private void OnRequestingFilesChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("RequestingFiles");
        }

        private void OnFileRequestProgressChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("FileRequestProgress");
        }
        #endregion EventHandling

        /// <summary>
        /// Determines whether the application should perform file requests from the connected encoder
        /// </summary>
        public bool RequestingFiles
        {
            get
            {
                return FileRequestState.RequestingFiles;
            }
        }

        /// <summary>
        /// Gets the current progress percentage of file requests during initial connection
        /// </summary>
        public double FileRequestProgress
        {
            get
            {
                return FileRequestState.ProgressPercent;
            }
        }

        /// <summary>
        /// Gets the most relevant of the current connection errors
        /// </summary>
        public string ConnectionErrorDescription
        {
            get
            {
                // Returns an empty string instead of null when there is no relevant error, so a
                // bound text shows nothing.
                return ConnectionErrorState.FirstRelevantError != null ? ConnectionErrorState.FirstRelevantError.Description : string.Empty;
            }
        }

        /// <summary>
        /// Determines whether there are any current connection errors to display to the user
        /// </summary>
        public Visibility ConnectionErrorVisibility
        {
            get
            {
                // Collapsed removes the error area from layout entirely while there are no errors.
                return ConnectionErrorState.HasConnectionErrors ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #region Event Handling
        /// <summary>
        /// Moves the Updated subscription from the previously displayed device to the new one, so
        /// only the current device drives CurrentTime refreshes. Either value may be null when no
        /// device is shown. CurrentTime is raised at once because the device itself has switched.
        /// </summary>
        void OnDeviceChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<IDetailedDeviceDescription> e)
        {
            if (e.OldValue != null)
                e.OldValue.Updated -= OnDeviceUpdated;
            if (e.NewValue != null)
                e.NewValue.Updated += OnDeviceUpdated;

            RaisePropertyChanged("CurrentTime");
        }

        /// <summary>
        /// Any update of the displayed device may carry a new clock value, so CurrentTime is
        /// re-read.
        /// </summary>
        private void OnDeviceUpdated(object sender, EventArgs e)
        {
            RaisePropertyChanged("CurrentTime");
        }

        void OnLocalEndpointChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<IPEndPoint> e)
        {
            // Only the address is kept and the port is dropped. NewValue is dereferenced without a
            // check, so the event must carry an endpoint.
            IP = e.NewValue.Address;
        }

        void OnLoggedInUserChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<User> e)
        {
            LoggedInUser = e.NewValue;
        }

        /// <summary>
        /// TimeString's label depends on the connection state, so a status change refreshes it.
        /// </summary>
        private void OnConnectionStatusChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<bool> e)
        {
            RaisePropertyChanged("TimeString");
            RaisePropertyChanged("IsConnected");
        }
        #endregion
        /// <summary>
        /// The local IP address used for the connection
        /// </summary>
        public IPAddress IP
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                // This setter, like LoggedInUser's, notifies on every assignment, even when the
                // value is unchanged.
                _ipAddress = value;
                RaisePropertyChanged("IP");
            }
        }

        /// <summary>
        /// The currenty logged in user of the application
        /// </summary>
        public User LoggedInUser
        {
            get
            {
                return _loggedInUser;
            }
            set
            {
                _loggedInUser = value;
                RaisePropertyChanged("LoggedInUser");
            }
        }

        /// <summary>
        /// The logo for ads-online
        /// </summary>
        public static string AdsOnlineLogo
        {
            get
            {
                // Static and resolved through PathSettings on each read, so no change notification
                // is involved.
                return PathSettings.GetImage("AdsOnlineLogo.png");
            }
        }

        /// <summary>
        /// The company logo
        /// </summary>
        public static string VelleLiaLogo
        {
            get
            {
                return PathSettings.GetImage("VelleLiaLogo.png");
            }
        }

        /// <summary>
        /// The string for the encoder clock or time of last connection
        /// </summary>
        public string TimeString
        {
            get
            {
                // Each read rewrites _timeString from the connection state, so the label returned
                // always matches the current state: the encoder-time text while connected, the
                // last-connected text otherwise.
                if (ApplicationState.IsConnected)
                    _timeString = VelleLia.AdsDiagnostics.Language.Properties.Resources.EncoderTime;
                else
                    _timeString = VelleLia.AdsDiagnostics.Language.Properties.Resources.LastConnected;
                return _timeString;
            }
            set
            {
                _timeString = value;
            }
        }

        /// <summary>
        /// The current time from the encoder
        /// </summary>
        public DateTime CurrentTime
        {
            get
            {
                // Returns DateTime.MinValue when no device is displayed, so a binding can tell the
                // no-device case by that value.
                return (ApplicationState.DisplayDevice != null) ? ApplicationState.DisplayDevice.CurrentTime : DateTime.MinValue;
            }
        }

        /// <summary>
        /// Visibility for the offline selection view
        /// </summary>
        public Visibility EnableOfflineSelectionVisibility
        {
            get
            {
                // Read from the configuration on every access with no change notification. Hidden
                // keeps the view's layout space, unlike the Collapsed used for connection errors.
                return Config.Instance.EnableOfflineSelection ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public System.Windows.Media.Brush ProgressBarColor
        {
            get
            {
                // A new brush is built on every read: one fixed color while
                // FileRequestState.Errors is zero, another once any error has been counted.
                if (FileRequestState.Errors == 0)
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 128, 0));
                else
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0x01, 0xD3, 0x28));
            }
        }

        public bool IsExpandedCheck
        {
            get
            {
                return _isExpandedCheck;
            }
            set
            {
                // Setting the flag also swaps the header text and notifies MainRegionMinWidth,
                // which depends on it: true gives the hide text and a minimum width of 1100, false
                // gives the show text and 870.
                _isExpandedCheck = value;

                if (_isExpandedCheck)
                    DeviceListExpanderHeader = _expanderExpandedHeader;
                else
                    DeviceListExpanderHeader = _expanderNotExpandedHeader;

                RaisePropertyChanged("IsExpandedCheck");
                RaisePropertyChanged("MainRegionMinWidth");
            }
        }

        public String DeviceListExpanderHeader
        {
            get
            {
                return _deviceListExpanderHeader;
            }
            set
            {
                _deviceListExpanderHeader = value;
                RaisePropertyChanged("DeviceListExpanderHeader");
            }
        }

        /// <summary>
        /// Only the properties derived from the window's actual size are refreshed;
        /// MainRegionMinHeight and MainRegionMinWidth do not depend on the window size.
        /// </summary>
        void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RaisePropertyChanged("MainRegionMaxHeight");
            RaisePropertyChanged("MainRegionMaxWidth");
            RaisePropertyChanged("MainRegionWidth");
        }
        public double MainRegionMaxHeight
        {
            get
            {
                // Example: ActualHeight 900 gives a maximum height of 755. For windows less than
                // 145 units high the result is negative.
                return Application.Current.MainWindow.ActualHeight - 145;
            }
            
        }
        public double MainRegionWidth
        {
            get 
            { 
                // Example: ActualWidth 1280 gives 1265.
                return Application.Current.MainWindow.ActualWidth - 15; 
            }
        }

        public double MainRegionMinHeight
        {
            get
            {
                return 600;
            }
        }

        /// <summary>
        /// Reads the expander flag, so IsExpandedCheck's setter raises this property: 1100 while
        /// the device list is expanded, 870 while it is collapsed.
        /// </summary>
        public double MainRegionMinWidth
        {
            get
            {
                if (IsExpandedCheck)
                    return 1100;
                else
                    return 870;
            }
        }

        public double MainRegionMaxWidth
        {
            get
            {
                return Application.Current.MainWindow.ActualWidth;
            }
        }

        /// <summary>
        /// Computed the same way as MainRegionWidth, 15 units less than the window's actual width.
        /// </summary>
        public double ApplicationMaxWidth
        {
            get
            {
                return Application.Current.MainWindow.ActualWidth - 15;
            }
        }
        #endregion
    }
}
