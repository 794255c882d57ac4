/*
 * Exposes three device commands: factory reset, setting the device clock, and saving the error
 * log. Each is enabled only while connected, and reset also stays disabled while one is running. A
 * reset runs as a chain of callbacks: confirm, enable writing, send EXECUTE on the reset signal,
 * then poll that signal on a timer until it reads WAIT. Once it does, the session is recreated,
 * writing is disabled, instructions are shown and the command is enabled again. Set time writes a
 * UTC timestamp with a weekday inserted, and the log command copies a file from the session folder
 * to a path the user picks.
 */
namespace VelleLia.Common.VisualComponents.ViewModels.Settings
{
	using System;
	using System.Windows.Forms;
    using System.IO;
    using System.Windows.Input;
	using Quavono.MvvmLibrary.Commands;
	using Quavono.MvvmLibrary.ViewModels;
	using Common.Communication.Interfaces;
	using Common.ErrorHandling;
    using Common.Configuration.Paths;
    using VelleLia.AdsDiagnostics.Core.Communication;
	using VelleLia.AdsDiagnostics.Core.Sessions;
	using VelleLia.AdsDiagnostics.Language.Properties;
	using VelleLia.AdsDiagnostics.States;

	/// <summary>
	/// A view model for general device settings.
	/// </summary>
	public class VelleLiaSettingsViewModel : ViewModelBase
	{
		#region Fields
		private DelegateCommand _resetCommand;
		private DelegateCommand _setTimeCommand;
		private DelegateCommand _getErrorLogFileCommand;
		/// <summary>
		/// Created on the first successful reset send and reused by later resets.
		/// </summary>
		private System.Threading.Timer _resetCompleteCheckTimer;
		/// <summary>
		/// Set from the confirmation until the reset finishes or its send fails; CanReset reads it.
		/// </summary>
		private bool _resetInProgress = false;
		
		#endregion

		#region Construction
		/// <summary>
		/// Constructor.
		/// </summary>
		public VelleLiaSettingsViewModel()
		{
			if (!ViewModelBase.IsInDesignMode)
			{
				ApplicationState.ConnectionStatusChanged += OnConnectionStatusChanged;
			}
		}
		#endregion

		#region Event Handling
		private void OnConnectionStatusChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<bool> e)
		{
			// Each command depends on the connection. The properties create a command the view has
			// not read yet.
			ResetCommand.RaiseCanExecuteChanged();
			SetTimeCommand.RaiseCanExecuteChanged();
			GetErrorLogfileCommand.RaiseCanExecuteChanged();
		}
		#endregion

		#region Properties
		/// <summary>
		/// An implementation of <see cref="ICommand"/> which represents <see cref="Reset"/>
		/// </summary>
		public DelegateCommand ResetCommand
		{
			get
			{
				if (null == _resetCommand)
				{
					_resetCommand = new DelegateCommand(
						Reset,
						CanReset);
				}

				return _resetCommand;
			}
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Resets the device to factory settings. 
		/// </summary>
		/// <param name="notUsed"><para>Not used.</para></param>
		private void Reset(object notUsed)
		{
			// Nothing happens unless the user confirms.
			if (MessageBox.Show(Resources.ResetWarning, Resources.ResetWarningCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				// Set before writing is enabled, so the refresh below disables Reset for the whole
				// sequence.
				_resetInProgress = true;
				AsyncDeviceCommunicator.EnableWriting(OnWritingEnabled);
				_resetCommand.RaiseCanExecuteChanged();
			}
		}

		private void OnWritingEnabled()
		{
			// The reset is requested by writing EXECUTE to the reset signal, which is then sent.
			AsyncDeviceCommunicator.AddEditedSignal(ApplicationState.Device.ManufacturerParameters.Reset, VelleLia.Common.Model.SignalValues.DefinedValues.EXECUTE);
			AsyncDeviceCommunicator.SendEditedSignals(OnResetSignalSent);
		}

		private void OnResetSignalSent(bool result)
		{
			if (result)
			{
				if (_resetCompleteCheckTimer == null)
				{
					// A due time of 0 runs the first check at once; after that, checks repeat
					// every 500 ms.
					_resetCompleteCheckTimer = new System.Threading.Timer(OnResetCompleteCheck, null, 0, 500);
				}
				else
				{
					// Restarts the existing timer for this reset.
					_resetCompleteCheckTimer.Change(0, 500);
				}
			}
			else
			{
				ErrorHandler.HandleError(
					"Reset",
					"Failed to reset the device. Please try again.",
					true,
					true,
					false);
				// No reset runs: Reset is enabled again and writing is closed.
				_resetInProgress = false;
				_resetCommand.RaiseCanExecuteChanged();
				AsyncDeviceCommunicator.DisableWriting();
			}
		}

		private void OnResetCompleteCheck(object state)
		{
			// The timer is paused during each check so checks never overlap; the update callback
			// restarts it if needed. While disconnected the check is retried, so the reset still
			// completes once the device is connected again.
			_resetCompleteCheckTimer.Change(-1, -1);
			if (ApplicationState.IsConnected)
				AsyncDeviceCommunicator.UpdateSignal(ApplicationState.Device.ManufacturerParameters.Reset, OnResetSignalUpdated);
			else
				_resetCompleteCheckTimer.Change(500, 500);
		}

		private void OnResetSignalUpdated()
		{
			// WAIT on the reset signal is taken as the sign that the reset is done; any other
			// value keeps polling.
			if (ApplicationState.Device.ManufacturerParameters.Reset.Value == VelleLia.Common.Model.SignalValues.DefinedValues.WAIT)
			{
				// Clear the current session
				SessionHandler.DeleteSession(ApplicationState.DisplayDevice.SerialNumber);
				// And create the next one
				SessionHandler.GetOrCreateSession(ApplicationState.DisplayDevice);
				// Passes the same device as both old and new value, so listeners reload for it.
				ApplicationState.RaiseDisplayDeviceChanged(ApplicationState.DisplayDevice, ApplicationState.DisplayDevice);

				// Disable writing to the device
				AsyncDeviceCommunicator.DisableWriting(OnWritingDisabled);
			}
			else
			{
				// Due time 0 reads the signal again at once instead of after 500 ms.
				_resetCompleteCheckTimer.Change(0, 500);
			}
		}

		private void OnWritingDisabled()
		{
			// Shown before the flag is cleared, so Reset stays disabled until the box is closed.
			MessageBox.Show(Resources.ResetInstructionBox);
			_resetInProgress = false;
			// The cast gives Invoke a delegate type for the method group; the refresh goes through
			// the UI dispatcher.
			ApplicationState.UIThreadDispatcher.Invoke((Action)(_resetCommand.RaiseCanExecuteChanged));
		}

		private bool CanReset()
		{
			return ApplicationState.IsConnected && !_resetInProgress;
		}
		#endregion

		#region --Set Time--
		public DelegateCommand SetTimeCommand
		{
			get
			{
				if (null == _setTimeCommand)
				{
					_setTimeCommand = new DelegateCommand(SetTime, CanSetTime);
				}

				return _setTimeCommand;
			}
		}

		private void SetTime(object notUsed)
		{
			// No in-progress flag is kept, so Set Time stays enabled while a write runs.
			AsyncDeviceCommunicator.EnableWriting(OnTimeWritingEnabled);
		}

		private void OnTimeWritingEnabled()
		{
			// Twelve digits: two each for year, month, day, hour, minute and second, all in UTC.
			string timeString = DateTime.Now.ToUniversalTime().ToString("yyMMddHHmmss");
			// A two-digit weekday (Sunday = 01 to Saturday = 07) goes after the month, e.g.
			// 240315... becomes 2403060315... on a Friday; like the rest it is the UTC one.
			timeString = timeString.Substring(0, 4) + ((int)DateTime.Now.ToUniversalTime().DayOfWeek + 1).ToString("00") + timeString.Substring(4);
			AsyncDeviceCommunicator.AddEditedSignal(ApplicationState.Device.ManufacturerParameters.ActualTimeSet,
													timeString);
			AsyncDeviceCommunicator.SendEditedSignals(OnTimeSignalSent);
		}

		private void OnTimeSignalSent(bool result)
		{
			// Writing is disabled only after a successful send; on failure only the error is
			// reported.
			if (result)
				AsyncDeviceCommunicator.DisableWriting();
			else
				ErrorHandler.HandleError("SetTime", "Failed to write the new time to the device. Please try again.", true, true, false);
		}

		private bool CanSetTime()
		{
			return ApplicationState.IsConnected;
		}
		#endregion

		#region --Get Logfile--
		public DelegateCommand GetErrorLogfileCommand
		{
			get
			{
				if (null == _getErrorLogFileCommand)
				{
					_getErrorLogFileCommand = new DelegateCommand(GetErrorLogfile, CanGetLogfile);
				}

				return _getErrorLogFileCommand;
			}
		}

		private void GetErrorLogfile(object notUsed)
		{
			DirectoryInfo sessionFolder = new DirectoryInfo(PathSettings.GetSessionFolder(ApplicationState.DisplayDevice.SerialNumber, AdsSessionFolder.Root));
			// The error log is looked up as the serial number followed by "_100001.bin" in the
			// session root folder of the displayed device.
			FileInfo logFile = new FileInfo(Path.Combine(sessionFolder.FullName, ApplicationState.DisplayDevice.SerialNumber + "_100001.bin"));
			if (!logFile.Exists)
			{
				// Reports a missing file instead of opening the save dialog.
				MessageBox.Show("No error log file has been received for the device '" + ApplicationState.DisplayDevice.CustomerLabel + "' with serial number " + ApplicationState.DisplayDevice.SerialNumber,
								"ADS Online");
			}
			else
			{
				// Offers the log's own file name as the default, and the dialog asks before
				// replacing an existing file.
				SaveFileDialog saveDialog = new SaveFileDialog();
				saveDialog.FileName = logFile.Name;
				saveDialog.Filter = "ADS Online log data (*.bin)|*.bin";
				saveDialog.DefaultExt = ".bin";
				saveDialog.OverwritePrompt = true;
				if (saveDialog.ShowDialog() == DialogResult.OK)
				{
					// Overwrite is allowed because the dialog has already confirmed it.
					logFile.CopyTo(saveDialog.FileName, true);
				}
			}

		}

		private bool CanGetLogfile()
		{
			return ApplicationState.IsConnected;
		}
		#endregion
	}
}
