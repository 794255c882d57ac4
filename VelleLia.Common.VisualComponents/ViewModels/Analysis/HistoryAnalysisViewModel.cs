/*
 * Backs the history analysis view: it lets the user request history files from the connected
 * device and shows the request's progress on the update button. Outside design mode, the
 * constructor subscribes to connection, file-received, requesting-files and progress events.
 * Connection and requesting changes recompute whether the update command can run. The button text
 * shows the progress percentage while a request runs and the localized Update text otherwise. Each
 * received history file is passed on to the base class's FileReceived, and the button's visibility
 * follows the selected recording's file type.
 */
namespace VelleLia.Common.VisualComponents.ViewModels.Analysis
{
	using System;
	using System.Windows;
	using System.Windows.Input;
	using Accessories;
	using Quavono.MvvmLibrary.Commands;
	using Common.Communication;
	using Common.Communication.TFTP;
	using VelleLia.AdsDiagnostics.Core;
	using VelleLia.AdsDiagnostics.Language.Properties;
	using VelleLia.AdsDiagnostics.States;

	/// <summary>
	/// This is the viewmodel which is tied to the history analysis control.
	/// </summary>
	public class HistoryAnalysisViewModel : AnalysisBaseViewModel
	{
		#region Fields
		private DelegateCommand _updateDataCommand;
		private string _errorText;
		private string _updateButtonText;
		private Visibility _updateVisibility;
		#endregion

		#region Construction
		/// <summary>
		/// Constructor.
		/// </summary>
		public HistoryAnalysisViewModel()
			: base(Common.Configuration.Paths.AdsSessionFolder.HistoryRecordings)
		{
			if (!IsInDesignMode)
			{
				ApplicationState.ConnectionStatusChanged += OnConnectionStatusChanged;
				FileHandler.Instance.HistoryFileReceived += OnHistoryFileReceived;
				FileRequestState.RequestingFilesChanged += OnRequestingFilesChanged;
				FileRequestState.ProgressChanged += OnFileRequestProgressChanged;

				UpdateButtonText = Resources.Update;
				// Sets only the initial visibility; later changes come from
				// UpdateUpdateVisibility.
				if (null == SelectedParameter)
					UpdateVisibility = Visibility.Hidden;
				else
					UpdateVisibility = Visibility.Visible;
			}
		}
		#endregion

		#region Event Handling
		private void OnFileRequestProgressChanged(object sender, EventArgs e)
		{
			// Example: 37.46 shows as "37.5%", and 42.0 as "42%".
			UpdateButtonText = string.Format("{0:0.#}%", FileRequestState.ProgressPercent);
		}
		private void OnConnectionStatusChanged(object sender, Quavono.General.Events.ValueChangedEventArgs<bool> e)
		{
			UpdateCommandStatus();
		}
		private void OnHistoryFileReceived(object sender, FileReceivedEventArgs e)
		{
			FileReceived(e.File);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the current error text.
		/// </summary>
		public string ErrorText
		{
			get
			{
				return _errorText;
			}

			set
			{
				_errorText = value;
				RaisePropertyChanged("ErrorText");
			}
		}

		/// <summary>
		/// An <see cref="ICommand"/> corresponding to <see cref="UpdateData"/>
		/// </summary>
		public ICommand UpdateDataCommand
		{
			get
			{
				if (null == _updateDataCommand)
				{
					// Created lazily; until then UpdateCommandStatus has no command to refresh.
					_updateDataCommand = new DelegateCommand(UpdateData, CanUpdateData);
				}

				return _updateDataCommand;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Called when the UpdateData command is executed.
		/// </summary>
		/// <param name="notUsed"><para>Not used.</para></param>
		public void UpdateData(object notUsed)
		{
			// The command cannot run while a request is in progress, so this is not re-entered
			// during one; progress arrives through the FileRequestState events.
			OnlineApplication.RequestHistoryFiles();
		}
		#endregion

		private void OnRequestingFilesChanged(object sender, EventArgs e)
		{
			// Refreshes the command first, so the button is disabled for as long as the request
			// runs.
			UpdateCommandStatus();
			if (FileRequestState.RequestingFiles)
				UpdateButtonText = string.Format("{0:0.#}%", FileRequestState.ProgressPercent);
			else
				UpdateButtonText = Resources.Update;
		}

		/// <summary>
		/// Enabled only while connected and while no file request is running.
		/// </summary>
		private bool CanUpdateData()
		{
			return !FileRequestState.RequestingFiles && ApplicationState.IsConnected;
		}

		/// <summary>
		/// Does nothing in this view model.
		/// </summary>
		protected override void UpdateAlarmList()
		{
		}

		private void UpdateCommandStatus()
		{
			if (null != _updateDataCommand)
				_updateDataCommand.RaiseCanExecuteChanged();
		}

		public string UpdateButtonText
		{
			get
			{
				return _updateButtonText;
			}
			set
			{
				// Raises the notification only when the text actually changes; a
				// culture-sensitive, case-sensitive comparison, where null differs from any
				// non-null text.
				if (0 != string.Compare(_updateButtonText, value, false))
				{
					_updateButtonText = value;
					RaisePropertyChanged("UpdateButtonText");
				}
			}
		}

		protected override void UpdateUpdateVisibility()
		{
			// The update button is shown only for ambient temperature and humidity recordings.
			if (Model.Files.FileType.AmbientTemperatureAndHumidity == SelectedRecordingFile.FileType)
				UpdateVisibility = Visibility.Visible;
			else
				UpdateVisibility = Visibility.Hidden;
		}

		public Visibility UpdateVisibility
		{
			get
			{
				return _updateVisibility;
			}
			set
			{
				// Raises the notification only on a real change.
				if (_updateVisibility != value)
				{
					_updateVisibility = value;
					RaisePropertyChanged("UpdateVisibility");
				}
			}
		}
	}
}
