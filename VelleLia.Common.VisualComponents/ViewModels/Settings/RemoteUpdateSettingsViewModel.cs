using Quavono.MvvmLibrary.Commands;
using Quavono.MvvmLibrary.ViewModels;
using System;
using System.IO;
using System.Windows.Input;

using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.Paths;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model;

using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.AdsDiagnostics.States;

namespace VelleLia.Common.VisualComponents.ViewModels.Settings
{
    /// <summary>
    /// Viewmodel for the remote update settings.
    /// </summary>
    public class RemoteUpdateSettingsViewModel : ViewModelBase
    {
        #region Construction.
        /// <summary>
        /// Starts empty and changes only through the setter, which also sets
        /// _updateFilePathChanged.
        /// </summary>
        private string _path = string.Empty;
        /// <summary>
        /// Set to true only when a different path is assigned. CanPerformUpdate requires it, so the
        /// update stays disabled until a file has been chosen.
        /// </summary>
        private bool _updateFilePathChanged = false;

        private DelegateCommand _browseForFileCommand;
        /// <summary>
        /// Created once and reused, so its filter and last chosen file name carry over between
        /// browses.
        /// </summary>
        private Microsoft.Win32.OpenFileDialog _openFileDialog;
        private DelegateCommand _performUpdateCommand;

        // The value of the register to trigger.
        private uint _controlRegister;

        public string _articleNumber = "";

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        public RemoteUpdateSettingsViewModel()
        {
                // Subscribe to events.
                ApplicationState.ConnectionStatusChanged += 
                    OnConnectionStatusChanged;
                ApplicationState.DisplayDeviceChanged += 
                    OnDisplayDeviceChanged;
        }
        #endregion

        /// <summary>
        /// Called when the current display  device has changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDisplayDeviceChanged(
            object sender, 
            Quavono.General.Events.ValueChangedEventArgs<IDetailedDeviceDescription> e)
        {
            RaisePropertyChanged("Device");

            // Move the Updated handler from the old device to the new one, so only the shown
            // device raises Device changes.
            if (e.OldValue != null)
                e.OldValue.Updated -= OnDeviceUpdated;
            if (e.NewValue != null)
                e.NewValue.Updated += OnDeviceUpdated;
        }

        /// <summary>
        /// Called when the current device has been updated.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDeviceUpdated(object sender, EventArgs e)
        {
            RaisePropertyChanged("Device");
        }

        /// <summary>
        /// Retrieves the current articlenumber
         /// </summary>
        public string ArticleNumber
        {
            get { return Config.Instance.ArticleNumber; }
        }

        /// <summary>
        /// Gets or sets the remote update file path.
        /// </summary>
        public string UpdateFilePath
        {
            get
            {
                return _path;
            }
            set
            {
                // Notify only on a real change. A change also marks the path as chosen and
                // re-evaluates whether the update can run.
                if (_path != value)
                {
                    _path = value;
                    _updateFilePathChanged = true;
                    RaisePropertyChanged("UpdateFilePath");
                    if (_performUpdateCommand != null)
                        _performUpdateCommand.RaiseCanExecuteChanged();
                }
            }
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
            // The command is created lazily on the first read of PerformUpdateCommand, so it may
            // not exist yet.
            if (_performUpdateCommand != null)
                _performUpdateCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged("Device");
        }

        /// <summary>
        /// Gets or sets the value of the update control register.
        /// </summary>
        public uint ControlRegister
        {
            get
            {
                return _controlRegister;
            }
            set
            {
                // There is no equality check, so every set raises the notification, even with the
                // same value.
                _controlRegister = value;
                RaisePropertyChanged("ControlRegister");
            }
        }

        /// <summary>
        /// Gets the device to show details about.
        /// </summary>
        public IDetailedDeviceDescription Device
        {
            get
            {
                return ApplicationState.DisplayDevice;
            }
        }

        #region Commands.
        /// <summary>
        /// Gets the browse for file command.
        /// </summary>
        public ICommand BrowseForFileCommand
        {
            get
            {
                if (_browseForFileCommand == null)
                {
                    _browseForFileCommand = new DelegateCommand(BrowseForFile);
                }

                return _browseForFileCommand;
            }
        }

        /// <summary>
        /// Browse for an update file.
        /// </summary>
        /// <param name="notUsed">Not used.</param>
        private void BrowseForFile(object notUsed)
        {
            if (_openFileDialog == null)
            {
                _openFileDialog = new Microsoft.Win32.OpenFileDialog();
                _openFileDialog.Filter = "Fabrikam update files (.flash.img)|*.flash.img";
            }

            // ShowDialog returns null or false when cancelled. The path changes only on true.
            bool? result = _openFileDialog.ShowDialog();
            if (result.HasValue)
            {
                if (result.Value)
                {
                    UpdateFilePath = _openFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Gets the perform update command.
        /// </summary>
        public ICommand PerformUpdateCommand
        {
            get
            {
                if (_performUpdateCommand == null)
                {
                    _performUpdateCommand = new DelegateCommand(
                        PerformUpdate, CanPerformUpdate);
                }

                return _performUpdateCommand;
            }
        }

        /// <summary>
        /// Perform the remote update.
        /// </summary>
        /// <param name="notUsed">Not used.</param>
        private void PerformUpdate(object notUsed)
        {
            // The destination is the TFTP root plus the source's file name. Only that name is
            // passed to SendRemoteUpdate, not the full path.
            var source = new FileInfo(_path);
            var destination = new FileInfo(PathSettings.GetFolder(AdsFolder.FTP) +
                                           Path.DirectorySeparatorChar +
                                           source.Name);
            // If the copy throws an IOException, the state reset and the send are skipped, so no
            // update starts and the error is reported instead.
            try
            {
                // Skip the copy when the chosen file already is the destination. The comparison is
                // case-sensitive.
                if (String.Compare(source.FullName, destination.FullName, false) != 0)
                    source.CopyTo(destination.FullName, true);

                // Reset the state before sending.
                DeviceUpdateState.Reset();
                DeviceUpdateState.IsUpdating = true;
                AsyncDeviceCommunicator.SendRemoteUpdate(source.Name);
                
            }
            catch (IOException)
            {
                ErrorHandler.HandleError("Remote update", 
                    "Failed to copy file for upload", true);
            }
            
        }

        /// <summary>
        /// Determines whether the perform update command can be
        /// executed or not.
        /// </summary>
        /// <returns>True if the command can be executed.</returns>
        private bool CanPerformUpdate()
        {
            // All three must hold: the file exists now, a device is connected, and a path has been
            // chosen in this view model.
            return File.Exists(UpdateFilePath) && 
                   ApplicationState.IsConnected &&
                   _updateFilePathChanged;
        }
        #endregion
    }
}
