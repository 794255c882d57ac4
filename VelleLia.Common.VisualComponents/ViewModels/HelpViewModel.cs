/*
 * Supplies the help view with the paths of its help documents and with commands that open links,
 * open the English or German PDF help, and save an error-report zip. Saving runs as a chain of
 * callbacks when a device is connected: writing is enabled, an execute value is written to the
 * device's system-report signal, and a 500 ms timer polls that signal until it reads WAIT. The
 * system report file is then requested, and the zip is built when the file arrives or after a 20 s
 * timeout. Without a connection the zip is built at once. _creatingErrorReport is set when saving
 * starts and cleared on every way the chain ends, and CanSaveErrorReport reports false while it is
 * set.
 */
using System;
using System.Diagnostics;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using VelleLia.AdsDiagnostics.Core;
using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.AdsDiagnostics.Core.Files;
using VelleLia.AdsDiagnostics.Language;
using VelleLia.AdsDiagnostics.States;
using VelleLia.AdsDiagnostics.Zipper;
using VelleLia.Common.Configuration.Paths;
using VelleLia.Common.ErrorHandling;
using Microsoft.Win32;
using Quavono.MvvmLibrary.Behaviors.WpfWebBrowsers;
using Quavono.MvvmLibrary.Commands;
using Quavono.MvvmLibrary.ViewModels;

namespace VelleLia.Common.VisualComponents.ViewModels
{
    public class HelpViewModel : ViewModelBase, INavigationHandler
    {
        /// <summary>
        /// Polls the report signal; it is stopped in each tick and restarted only while the device
        /// has not yet reached WAIT.
        /// </summary>
        private Timer _reportGenerationTimeoutTimer;
        private Timer _reportFileRequestTimeoutTimer;
        /// <summary>
        /// Set when polling starts, and compared with GENERATE_REPORT_REQUEST_TIMEOUT to decide
        /// when to give up on the device.
        /// </summary>
        private DateTime _reportRequestedTime;

        #region Public Properties

        /// <summary>
        /// Each getter resolves its path through PathSettings on every read; nothing is cached.
        /// </summary>
        public string GeneralHelpDocumentSource
        {
            get
            {
                return PathSettings.GetFile(AdsFile.GeneralHelp);
            }
        }

        public string ConnectionHelpDocumentSource
        {
            get
            {
                return PathSettings.GetFile(AdsFile.ConnectionHelp);
            }
        }

        public string ContactHelpDocumentSource
        {
            get
            {
                return PathSettings.GetFile(AdsFile.ContactHelp);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// The flag is set first, so the save command stays unavailable for the whole asynchronous
        /// chain. The disconnected branch finishes synchronously and clears it again.
        /// </summary>
        public void CreateErrorReportZip()
        {
            _creatingErrorReport = true;
            if (ApplicationState.IsConnected)
            {                              
                AsyncDeviceCommunicator.EnableWriting(OnWritingEnabled);
            }
            else
            {
                Zipper.CreateErrorReportZip(ApplicationState.DisplayDevice.SerialNumber);
                _creatingErrorReport = false;
            }
        }

        private void OnWritingEnabled()
        {
            // Writing 1 starts report generation on the device. Completion is detected by polling
            // this signal until it reads DefinedValues.WAIT.
            AsyncDeviceCommunicator.AddEditedSignal(ApplicationState.Device.ManufacturerParameters.SystemReportExecute, VelleLia.Common.Model.SignalValues.DefinedValues.EXECUTE);
            AsyncDeviceCommunicator.SendEditedSignals(OnReportSignalSent);
        }

        /// <summary>
        /// On success, polling starts at 500 ms. On failure the error is shown and logged, the flag
        /// is cleared and writing is disabled again, so no poll ever runs.
        /// </summary>
        private void OnReportSignalSent(bool result)
        {
            if (result)
            {
                _reportGenerationTimeoutTimer = new Timer(500);
                _reportGenerationTimeoutTimer.Elapsed += OnReportCompleteCheck;
                _reportGenerationTimeoutTimer.Start();
                _reportRequestedTime = DateTime.Now;
            }
            else
            {
                ErrorHandler.HandleError("SystemReport", "Failed to create the system report", printToLog: true, showInUI: true, terminate: false);
                _creatingErrorReport = false;
                AsyncDeviceCommunicator.DisableWriting();
            }
        }

        private static readonly TimeSpan GENERATE_REPORT_REQUEST_TIMEOUT = TimeSpan.FromSeconds(5);
        /// <summary>
        /// The timer is stopped before the asynchronous read so that only one read is outstanding
        /// at a time. OnReportSignalUpdated restarts it if needed.
        /// </summary>
        private void OnReportCompleteCheck(object sender, ElapsedEventArgs e)
        {
            _reportGenerationTimeoutTimer.Stop();

            AsyncDeviceCommunicator.UpdateSignal(ApplicationState.Device.ManufacturerParameters.SystemReportExecute, OnReportSignalUpdated);
        }

        private void OnReportSignalUpdated()
        {
            // WAIT means generation is done. The file request gets its own 20 s timer, and
            // OnFileReceived waits for the file.
            if(ApplicationState.Device.ManufacturerParameters.SystemReportExecute.Value == VelleLia.Common.Model.SignalValues.DefinedValues.WAIT)
            {
                OnlineApplication.RequestSystemReport();

                _reportFileRequestTimeoutTimer = new Timer(REQUEST_REPORT_FILE_TIMEOUT_MS);
                _reportFileRequestTimeoutTimer.Elapsed += OnReportFileRequestTimeout;
                _reportFileRequestTimeoutTimer.Start();

                FileHandler.Instance.FileReceived += OnFileReceived;
            }
            else
            {
                // Example: a read finishing about 1.5 s after the request restarts the timer,
                // while one finishing at 5.0 s or later falls back. That allows roughly ten polls,
                // or fewer when reads are slow.
                var timeSinceRequest = DateTime.Now - _reportRequestedTime;
                // Polling continues only within 5 s of the request; after that the archive is
                // built without the system report.
                if (timeSinceRequest < GENERATE_REPORT_REQUEST_TIMEOUT)
                    _reportGenerationTimeoutTimer.Start();
                else
                    CreateErrorReportZipWithoutReport();
            }
        }

        private void OnFileReceived(object sender, DeviceFileReceivedEventArgs e)
        {
            // Only the system report ends the wait. Any
            // other received file leaves this handler subscribed.
            if (e.FileType == VelleLia.Common.Model.Files.FileType.SystemReport)
            {
                FileHandler.Instance.FileReceived -= OnFileReceived;
                _reportFileRequestTimeoutTimer.Stop();
                Zipper.CreateErrorReportZip(ApplicationState.DisplayDevice.SerialNumber);
                _creatingErrorReport = false;
                AsyncDeviceCommunicator.DisableWriting();
            }
        }

        /// <summary>
        /// 20000 ms, so 20 s to receive the system report after requesting it.
        /// </summary>
        private static readonly double REQUEST_REPORT_FILE_TIMEOUT_MS = 20000;
        /// <summary>
        /// Unsubscribing here keeps a report that arrives late from building a second zip.
        /// </summary>
        private void OnReportFileRequestTimeout(object sender, ElapsedEventArgs e)
        {
            _reportFileRequestTimeoutTimer.Stop();
            FileHandler.Instance.FileReceived -= OnFileReceived;
            CreateErrorReportZipWithoutReport();
        }

        /// <summary>
        /// Runs on a timer thread, so zip creation is invoked synchronously on the UI dispatcher.
        /// The flag is cleared and writing disabled only after the zip call returns.
        /// </summary>
        private void CreateErrorReportZipWithoutReport()
        {
            ApplicationState.UIThreadDispatcher.Invoke(new Action<uint>(CreateErrorReportZip), ApplicationState.DisplayDevice.SerialNumber);
            _creatingErrorReport = false;
            AsyncDeviceCommunicator.DisableWriting();
        }

        /// <summary>
        /// Wrapped as Action&lt;uint&gt; so the dispatcher can pass the serial number.
        /// </summary>
        private void CreateErrorReportZip(uint serialNumber)
        {
            Zipper.CreateErrorReportZip(serialNumber);
        }

        private bool _creatingErrorReport = false;

        /// <summary>
        /// Reads the default open command of the htmlfile class from HKEY_CLASSES_ROOT and takes
        /// the text between its first pair of double quotes. For "\"C:\\b\\browser.exe\" -- \"%1\""
        /// that gives C:\b\browser.exe.
        /// </summary>
        private static string GetDefaultBrowserPath()
        {
            string urlAssociation = @"htmlfile\shell\open\command";
            RegistryKey browserKey = Registry.ClassesRoot.OpenSubKey(urlAssociation, false);
            return ((string)browserKey.GetValue(null, null)).Split('"')[1];
        }

        private DelegateCommand _openLinkCommand;

        /// <summary>
        /// Created lazily on first access; the same instance is returned afterwards.
        /// </summary>
        public ICommand OpenLinkCommand
        {
            get
            {
                if (_openLinkCommand == null)
                {
                    _openLinkCommand = new DelegateCommand(OpenLink, CanOpenLink);
                }
                return _openLinkCommand;
            }
        }

        /// <summary>
        /// The url becomes the browser's command-line argument; a non-string parameter becomes
        /// null. Any exception, including one from the registry lookup, is shown in a message box.
        /// </summary>
        public void OpenLink(object url)
        {
            try
            {
                var browserPath = GetDefaultBrowserPath();
                Process.Start(browserPath, url as string);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Always true, so the link command is never disabled.
        /// </summary>
        public bool CanOpenLink()
        {
            return true;
        }

        private DelegateCommand _openPdfCommandEn;

        public ICommand OpenPdfCommandEn
        {
            get
            {
                if (_openPdfCommandEn == null)
                {
                    _openPdfCommandEn = new DelegateCommand(OpenPdfEn, CanOpenPdf);
                }
                return _openPdfCommandEn;
            }
        }

        /// <summary>
        /// The command parameter is ignored; the English PDF path comes from PathSettings.
        /// </summary>
        public void OpenPdfEn(object notUsed)
        {
            try
            {
                Process.Start(PathSettings.GetFile(AdsFile.PDFHelpFileEn));
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        private DelegateCommand _openPdfCommandDe;

        public ICommand OpenPdfCommandDe
        {
            get
            {
                if (_openPdfCommandDe == null)
                {
                    _openPdfCommandDe = new DelegateCommand(OpenPdfDe, CanOpenPdf);
                }
                return _openPdfCommandDe;
            }
        }

        /// <summary>
        /// Same as OpenPdfEn, but for the German PDF.
        /// </summary>
        public void OpenPdfDe(object notUsed)
        {
            try
            {
                Process.Start(PathSettings.GetFile(AdsFile.PDFHelpFileDe));
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        public bool CanOpenPdf()
        {
            return true;
        }

        private DelegateCommand _saveErrorReportCommand;

        public ICommand SaveErrorReportCommand
        {
            get
            {
                if (_saveErrorReportCommand == null)
                {
                    _saveErrorReportCommand = new DelegateCommand(SaveErrorReport, CanSaveErrorReport);
                }
                return _saveErrorReportCommand;
            }
        }

        /// <summary>
        /// The catch covers only the synchronous start. Exceptions thrown later in timer or device
        /// callbacks do not reach it.
        /// </summary>
        public void SaveErrorReport(object notUsed)
        {
            try
            {
                CreateErrorReportZip();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// False from the start of saving until the chain ends, which blocks a second report while
        /// one is being built.
        /// </summary>
        public bool CanSaveErrorReport()
        {
            return !_creatingErrorReport;
        }

        #endregion

    }
}
