using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Quavono.General.FileHandling;
using VelleLia.AdsDiagnostics.Core.Communication;
using VelleLia.AdsDiagnostics.Core.Files;
using VelleLia.AdsDiagnostics.Core.Sessions;
using VelleLia.AdsDiagnostics.States;
using VelleLia.AdsDiagnostics.Language;
using VelleLia.AdsDiagnostics.Language.Properties;
using VelleLia.Common.Communication.Suppliers;
using VelleLia.Common.Communication.TFTP;
using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.ConfigurationObjects;
using VelleLia.Common.Configuration.Paths;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model;
using VelleLia.Common.Model.Files;
using VelleLia.Common.Model.Files.Parsing;

namespace VelleLia.AdsDiagnostics.Core
{
	/// <summary>
	/// Encapsulates handling of FTP transfers of log and recording files. Eventual syncronization between log files on
	/// the encoder and those stored by the application is handled within the FileHandler.
	/// </summary>
	public class FileHandler
	{
		private IFtpServer _ftpServer;
		private static FileHandler _instance;

		/// <summary>
		/// Carries the handler and the received file into the thread-pool callback, which accepts
		/// only a single object argument.
		/// </summary>
		private class ThreadState
		{
			private FileHandler _fileHandler;
			private FileInfo _file;

			public ThreadState(FileHandler fileHandler, FileInfo file)
			{
				FileHandler = fileHandler;
				File = file;
			}

			public FileHandler FileHandler
			{
				get { return _fileHandler; }
				private set { _fileHandler = value; }
			}

			public FileInfo File
			{
				get { return _file; }
				private set { _file = value; }
			}
		}

		private FileHandler()
		{
			_ftpServer = FtpServerFactory.CreateServer(PathSettings.GetFolder(AdsFolder.FTP), Config.Instance.FtpServerPort);
			_ftpServer.FileReceived += OnFileReceived;
		}

		/// <summary>
		/// Singleton instance
		/// </summary>
		public static FileHandler Instance
		{
			// Lazy creation here is not locked, so the first access should come from one thread to
			// avoid two servers being built.
			get { return _instance ?? (_instance = new FileHandler()); }
		}

		#region Events

		public event EventHandler<DeviceFileReceivedEventArgs> FileReceived = delegate { };
		public event EventHandler FileTransferError = delegate { };
		public event EventHandler<FileReceivedEventArgs> HistoryFileReceived = delegate { };
		public event EventHandler<FileReceivedEventArgs> RecordingFileReceived = delegate { };
		public event EventHandler<FileReceivedEventArgs> AlarmFileReceived = delegate { };
		public event EventHandler<FileReceivedEventArgs> SystemErrorFileReceived = delegate { };
		public event EventHandler<FileReceivedEventArgs> LogFileReceived = delegate { };
		public event EventHandler<AlarmReceivedEventArgs> AlarmReceived = delegate { };

		#endregion

		#region Public methods

		/// <summary>
		/// Starts the FTP server to listen for incoming connections and transfer of files from the ADS.
		/// </summary>
		public void Start()
		{
			Debug.WriteLine("Starting FTP server.");
			_ftpServer.Start(ApplicationState.LocalEndpoint.Address, Config.Instance.FtpServerPort);
		}

		/// <summary>
		/// Shuts down FTP server.
		/// </summary>
		public void Stop()
		{
			Debug.WriteLine("Stopping FTP server.");
			_ftpServer.Stop();
		}

		/// <summary>
		/// Restart ftp server on the new local IP so that the correct IP will be sent in acnowledge package.
		/// </summary>
		public void Restart()
		{
			// Stop before Start so the listener is rebound to the current local address, which is
			// the one reported back to the device.
			_ftpServer.Stop();
			_ftpServer.Start(ApplicationState.LocalEndpoint.Address, Config.Instance.FtpServerPort);
		}

		public Dispatcher Dispatcher { get; set; }

		public void FileTransferErrorOccurred(ErrorCode error)
		{
			// With a dispatcher set, listeners are called asynchronously on its thread; without
			// one they run synchronously on the calling thread, here a thread-pool thread.
			if (Dispatcher != null)
			{
				Dispatcher.BeginInvoke(FileTransferError, this, EventArgs.Empty);
			}
			else
			{
				FileTransferError(this, EventArgs.Empty);
			}
		}

		private void RaiseAlarmsReceived(List<Alarm> alarms)
		{
			if (Dispatcher == null)
				AlarmReceived(this, new AlarmReceivedEventArgs(alarms));
			else
				Dispatcher.BeginInvoke(AlarmReceived, this, new AlarmReceivedEventArgs(alarms));
		}

		private void RaiseSystemErrorsReceived(List<Alarm> systemErrors)
		{
			if (Dispatcher == null)
				AlarmReceived(this, new AlarmReceivedEventArgs(systemErrors));
			else
				Dispatcher.BeginInvoke(AlarmReceived, this, new AlarmReceivedEventArgs(systemErrors));
		}

		/// <summary>
		/// Handles a file received by the FTP server.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnFileReceived(object sender, FileReceivedEventArgs e)
		{
			#region Debug print

			string checkSum = CalculateMD5CheckSum(e.File);
			Debug.WriteLine(string.Format("[{0}] Received file: {1} with checksum='{2}'", DateTime.Now, e.File.Name, checkSum));

			#endregion

			// The received file is processed on the thread pool so the FTP server's receive
			// callback returns without waiting for moves and parsing.
			ThreadPool.QueueUserWorkItem(HandleFile, new ThreadState(this, e.File));

		}

		private void HandleFile(object stateInfo)
		{
			FileType fileType;
			uint serialNumber;

			var stateObj = stateInfo as ThreadState;

			Debug.Assert(stateObj != null, "State object is null");

			// The serial number and file type both come from the file name alone; a name that does
			// not match a known pattern yields Unknown and the file is left where it is.
			FileDefinitions.GetFileTypeFromFileName(stateObj.File.Name, out serialNumber, out fileType);

			if (fileType == FileType.Unknown)
				return; // Should not happen as we only monitor known file types

			FileInfo fi = null;
			try
			{
				// Encoder serial number will be ignored here, assume that only a single encoder will be connected at any time.
				switch (fileType)
				{
					case FileType.HistoryLastHour:
					case FileType.HistoryLast24Hours:
					case FileType.HistoryLifetime:
					case FileType.HistoryLastMonth:
						fi = HandleDefaultRecordingFile(serialNumber, stateObj.File);
						RaiseFileReceived(fileType, fi);
						RaiseHistoryFileReceived(fi);
						break;
					case FileType.LogWarning:
					case FileType.LogError:
						// Alarms are parsed from the received file before it is moved, so the
						// parse reads the original location.
						List<Alarm> alarms = HandleAlarmRecording(serialNumber, stateObj.File, out fi);
						if (alarms.Count > 0)
							RaiseAlarmsReceived(alarms);
						else
							ErrorHandler.HandleError("HandleFile", "Received an alarm file with no alarms inside");
						// File events are raised even when the alarm list is empty; only the alarm
						// notification is skipped.
						RaiseFileReceived(fileType, fi);
						RaiseAlarmFileReceived(fi);
						break;
					case FileType.LogfileFlash:
						// Log files raise events with the received FileInfo, which the move (MoveTo)
						// has pointed at the moved target, so listeners get the new path.
						HandleLogFileFlash(serialNumber, stateObj.File);
						RaiseFileReceived(fileType, stateObj.File);
						RaiseLogFileReceived(stateObj.File);
						break;
					case FileType.LogfileRAM:
						HandleLogFileRAM(serialNumber, stateObj.File);
						RaiseFileReceived(fileType, stateObj.File);
						RaiseLogFileReceived(stateObj.File);
						break;
					case FileType.ErrorLogfile:
						fi = HandleErrorLogFile(serialNumber, stateObj.File);
						RaiseFileReceived(fileType, fi);
						break;
					case FileType.SystemErrorFile:
						List<Alarm> systemErrors = HandleSystemErrorFile(serialNumber, stateObj.File, out fi);
						if (systemErrors.Count > 0)
							RaiseSystemErrorsReceived(systemErrors);
						else
							ErrorHandler.HandleError("HandleFile", "Received a system alarm file with no alarms inside");
						RaiseFileReceived(fileType, fi);
						RaiseAlarmFileReceived(fi);
						break;
					case FileType.ManualRecording:
						fi = HandleManualRecording(serialNumber, stateObj.File);
						RaiseFileReceived(fileType, fi);
						RaiseRecordingFileReceived(fi);
						break;
					case FileType.SystemReport:
						fi = HandleSystemReportFile(serialNumber, stateObj.File);
						RaiseFileReceived(fileType, fi);
						break;
					default:
						// Reaching here raises FileReceived with a null file, because no handler
						// has set it.
						ErrorHandler.HandleError("FileHandler.HandleFile", "Unknown file received: " + stateObj.File.Name);
						RaiseFileReceived(fileType, fi);
						return;
				}
			}
			catch (Exception ex)
			{
				// The error is reported with its stack trace and the UI notified; it is not
				// rethrown, as an exception leaving a thread-pool work item ends the process.
				ErrorHandler.HandleError(ex, "FileHandler.HandleFile", string.Format("Unexpected error while receiving {0} {1}.", fileType, stateObj.File.Name));
				FileTransferErrorOccurred(ErrorCode.UnknownError);
			}
		}

		#endregion

		#region Private methods

		private void RaiseLogFileReceived(FileInfo file)
		{
			if (Dispatcher != null)
			{
				Dispatcher.BeginInvoke(LogFileReceived, this, new FileReceivedEventArgs(file));
			}
			else
			{
				LogFileReceived(this, new FileReceivedEventArgs(file));
			}
		}

		private void RaiseFileReceived(FileType fileType, FileInfo file)
		{
			if (Dispatcher != null)
			{
				Dispatcher.BeginInvoke(FileReceived, this, new DeviceFileReceivedEventArgs(fileType, file));
			}
			else
			{
				FileReceived(this, new DeviceFileReceivedEventArgs(fileType, file));
			}
		}

		private void RaiseHistoryFileReceived(FileInfo file)
		{
			if (Dispatcher != null)
			{
				Dispatcher.BeginInvoke(HistoryFileReceived, this, new FileReceivedEventArgs(file));
			}
			else
			{
				HistoryFileReceived(this, new FileReceivedEventArgs(file));
			}
		}

		private void RaiseRecordingFileReceived(FileInfo file)
		{
			if (Dispatcher != null)
			{
				Dispatcher.BeginInvoke(RecordingFileReceived, this, new FileReceivedEventArgs(file));
			}
			else
			{
				RecordingFileReceived(this, new FileReceivedEventArgs(file));
			}
		}

		private void RaiseAlarmFileReceived(FileInfo file)
		{
			if (Dispatcher != null)
			{
				Dispatcher.BeginInvoke(AlarmFileReceived, this, new FileReceivedEventArgs(file));
			}
			else
			{
				AlarmFileReceived(this, new FileReceivedEventArgs(file));
			}
		}

		/// <summary>
		/// Handle the received flash log file.
		/// </summary>
		/// <param name="serialNumber"></param>
		/// <param name="logFileFlash"></param>
		private static void HandleLogFileFlash(uint serialNumber, FileInfo logFileFlash)
		{
			FileInfo targetFile = FileDefinitions.GetFileInfoFromFileName(logFileFlash.Name);

			FileProvider.MoveFileWhenAvailable(logFileFlash, targetFile);

			DeviceLog deviceLog = DeviceFileParser.ParseDeviceLog(targetFile);
			HandleLogFileFlash(serialNumber, deviceLog);
		}

		/// <summary>
		/// Handle the received RAM log file.
		/// </summary>
		/// <param name="serialNumber"></param>
		/// <param name="logFileRAM"></param>
		private static void HandleLogFileRAM(uint serialNumber, FileInfo logFileRAM)
		{
			FileInfo targetFile = FileDefinitions.GetFileInfoFromFileName(logFileRAM.Name);

			FileProvider.MoveFileWhenAvailable(logFileRAM, targetFile);

			DeviceLog deviceLog = DeviceFileParser.ParseDeviceLog(targetFile);
			HandleLogFileRAM(serialNumber, deviceLog);
		}

		/// <summary>
		/// Handle a received error log file.
		/// </summary>
		/// <param name="serialNumber"></param>
		/// <param name="source">Received file.</param>
		private static FileInfo HandleErrorLogFile(uint serialNumber, FileInfo source)
		{
			// Error logs go to the per-serial session folder rather than the location
			// FileDefinitions would derive from the name.
			FileInfo target = new FileInfo(PathSettings.GetSessionFolder(serialNumber, AdsSessionFolder.Root)+Path.DirectorySeparatorChar+source.Name);

			FileProvider.MoveFileWhenAvailable(source, target);

			return target;
		}

		/// <summary>
		/// Handle a received system report file.
		/// </summary>
		/// <param name="serialNumber"></param>
		/// <param name="source">Received file.</param>
		private static FileInfo HandleSystemReportFile(uint serialNumber, FileInfo source)
		{
			FileInfo target = FileDefinitions.GetFileInfoFromFileName(source.Name);

			FileProvider.MoveFileWhenAvailable(source, target);

			return target;
		}

		/// <summary>
		/// Handles a default recording file.
		/// </summary>
		/// <param name="serialNumber"></param>
		/// <param name="source">Received file.</param>
		private static FileInfo HandleDefaultRecordingFile(uint serialNumber, FileInfo source)
		{
			FileInfo target = FileDefinitions.GetFileInfoFromFileName(source.Name);

			FileProvider.MoveFileWhenAvailable(source, target);

			return target;
		}

		/// <summary>
		/// Handles a manual recording file.
		/// </summary>
		/// <param name="serialNumber"></param>
		/// <param name="source">Received file.</param>
		private static FileInfo HandleManualRecording(uint serialNumber, FileInfo source)
		{
			// If the FTP host sends the same file more than once, assume it supplies the wrong ID3
			// we do this to be able to recover from this unexpected behavior.
			string name = source.Name;
			// The device ID is shifted up by 40000 before use, so renamed copies are numbered from
			// that offset upward and do not collide with the IDs the device assigns.
			uint id = (uint)FileDefinitions.GetIDNoFromFileName(name);
			id += (uint)FileType.ManualRecording;

			FileInfo target = FileDefinitions.GetFileInfoFromFileName(name);

			string sum = CalculateMD5CheckSum(source);
			string localsum;
			FileInfo localfile;
			bool present = false;

			// The received file counts as already present when any file in the target folder has
			// the same MD5 sum, whatever its name; in that case nothing is moved and the existing
			// target path is returned. The folder is created on first use.
			target.Directory.Create();
			foreach (string f in Directory.GetFiles(target.DirectoryName))
			{
				localfile = FileDefinitions.GetFileInfoFromFileName(f);
				localsum = CalculateMD5CheckSum(localfile);

				if (string.Compare(sum, localsum, true) == 0)
				{
					present = true;
					break;
				}
			}

			if (!present)
			{
				// Each step bumps the ID by one and rebuilds the name as "<serial>_<id>.bin", for
				// example serial 7 and device ID 12 first try "7_40013.bin", then "7_40014.bin",
				// until a free name is found.
				while (target.Exists)
				{
					id += 1;
					name = String.Format("{0}_{1}.bin", serialNumber, id);
					target = FileDefinitions.GetFileInfoFromFileName(name);
				}

				FileProvider.MoveFileWhenAvailable(source, target);
			}

			return target;
		}

		/// <summary>
		/// Handles a received alarm file.
		/// </summary>
		/// <param name="serialNumber">Serial number of encoder.</param>
		/// <param name="receivedFile">Copy this file to encoder cache.</param>
		/// <param name="target">The file to copy to.</param>
		/// <returns>List containing each alarm in the parsed alarm file.</returns>
		private static List<Alarm> HandleAlarmRecording(uint serialNumber, FileInfo receivedFile, out FileInfo target)
		{
			List<Alarm> alarms = DeviceFileParser.GetAlarmInfo(receivedFile);
			target = FileDefinitions.GetFileInfoFromFileName(receivedFile.Name);

			FileProvider.MoveFileWhenAvailable(receivedFile, target);

			return alarms;
		}

		/// <summary>
		/// Handles a received system error file.
		/// </summary>
		/// <param name="serialNumber">Serial number of encoder.</param>
		/// <param name="receivedFile">Copy this file to encoder cache.</param>
		/// <param name="target">The file to copy to.</param>
		/// <returns>List containing each instance in the parsed system error file.</returns>
		private static List<Alarm> HandleSystemErrorFile(uint serialNumber, FileInfo receivedFile, out FileInfo target)
		{
			List<Alarm> systemErrors = DeviceFileParser.GetAlarmInfo(receivedFile);
			target = FileDefinitions.GetFileInfoFromFileName(receivedFile.Name);

			FileProvider.MoveFileWhenAvailable(receivedFile, target);

			return systemErrors;
		}

		/// <summary>
		/// Handle a log file sent from an encoder, check if any file on the ADS is outdated according to the MD5 .xml
		/// and request these and all other missing files from the encoder.
		/// </summary>
		/// <param name="serialNumber">Serial number of the encoder sending the file.</param>
		/// <param name="dl">Device log sent from encoder.</param>
		private static void HandleLogFileRAM(uint serialNumber, DeviceLog dl)
		{
			RequestUpdatedAndMissingFiles(serialNumber, dl);
		}

		/// <summary>
		/// Handle a log file sent from an encoder, check if any file on the ADS is outdated according to the MD5 .xml
		/// and request these and all other missing files from the encoder.
		/// </summary>
		/// <param name="serialNumber">Serial number of the encoder sending the file.</param>
		/// <param name="dl">Device log sent from encoder.</param>
		private static void HandleLogFileFlash(uint serialNumber, DeviceLog dl)
		{
            // If local-only files are found, update these assuming user has acknowledged since acks are not stored
            // on the encoder.
            if (ApplicationState.UIThreadDispatcher!=null)
                ApplicationState.UIThreadDispatcher.BeginInvoke(new Action<uint, DeviceLog>(AcknowledgeLocalOnlyFiles), serialNumber, dl);
            else
			    AcknowledgeLocalOnlyFiles(serialNumber, dl);

			RequestUpdatedAndMissingFiles(serialNumber, dl);
		}

		private static void RequestUpdatedAndMissingFiles(uint serialNumber, DeviceLog dl)
		{
			List<String> filesToRequest = new List<string>();

			// Walk the log files received from the device. Compare with local files. Request files that
			// have different checksums or are not present locally.
			foreach (KeyValuePair<string, string> f in dl.Files)
			{
				FileInfo hostFile = FileDefinitions.GetFileInfoFromFileName(f.Value);

				// Checksum files listed by the device are never requested.
				if (hostFile.Extension.Equals(".md5"))
					continue; // Skip .md5 files

				if (hostFile.Exists)
				{
					string sum = CalculateMD5CheckSum(hostFile);
					// The device listing maps checksum to file name, so Key is the device's MD5
					// and Value the name; comparison ignores case.
					if (string.Compare(sum, f.Key, true) != 0)
					{
						Debug.WriteLine("[" + DateTime.Now + "] " + string.Format("Requesting updated file '{0}'. Device checksum='{1}', local checksum='{2}'", f.Value, f.Key, sum));
						filesToRequest.Add(f.Value);
					}
					else
					{
						Debug.WriteLine("[" + DateTime.Now + "] " + string.Format("File '{0}' up-to-date", f.Value));
					}
				}
				else
				{
					Debug.WriteLine("[" + DateTime.Now + "] " + string.Format("Requesting missing file '{0}'", f.Value));
					filesToRequest.Add(f.Value);
				}
			}

			// Request files that are outdated on the ADS or doesnot exist on local drive
			DeviceCommunicator.Instance.RequestFiles(filesToRequest);
		}

		/// <summary>
		/// If local (acknowledge) files are present, they should be acknowledged to enforce that all is up-to-date.
		/// </summary>
		/// <param name="serialNumber">Serial number of the encoder the files relate to.</param>
		/// <param name="dl">Last received device log.</param>
		private static void AcknowledgeLocalOnlyFiles(uint serialNumber, DeviceLog dl)
		{
			// Find files that are not present on the encoder.
			DirectoryInfo localDir = new DirectoryInfo(PathSettings.GetSessionFolder(serialNumber, AdsSessionFolder.AlarmRecordings));
			if (localDir.Exists)
			{
				List<FileInfo> localFiles = localDir.GetFiles().ToList();
				// A local acknowledge file counts as local-only when its name is not among the
				// file names in the device log.
				List<FileInfo> localAckOnlyFiles = localFiles.Where(f => !(dl.Files.Values.Contains(f.Name))).ToList();

				foreach (FileInfo f in localAckOnlyFiles)
				{
					// Files already in the acknowledged state are skipped, so repeated logs do not
					// re-stamp them.
					if (f.ReadFileState() != RecordingFileState.Acknowledged)
					{
						Debug.WriteLine("[" + DateTime.Now + "] " + "File not present on encoder, setting as acknowledged: " + f.Name);

						// Mark file as acknowledged
						f.AcknowledgeFile(DateTime.UtcNow, Resources.OtherUser);

						// Update any GUI elements
						uint id = uint.Parse(f.Name.Split(new char[] { '_', '.' })[1]);
						// Alarms in the shared application list are changed here, which is why the
						// flash-log path dispatches this method to the UI thread when one is
						// available.
						foreach (Alarm a in ApplicationState.Alarms.Where(x => x.IdentificationNumberFile == id))
						{
							a.AcknowledgeAlarm(Resources.OtherUser, DateTime.UtcNow);
							a.RecordingFileState = RecordingFileState.Acknowledged;
						}
					}
				}
			}
		}

		/// <summary>
		/// Calculate the MD5 checksum of a file.
		/// </summary>
		/// <param name="file">The File.</param>
		/// <returns></returns>
		private static string CalculateMD5CheckSum(FileInfo file)
		{
			byte[] hash = null;

			using (System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
			{
				// The stream is opened read-only with read sharing, waiting if the file is locked,
				// so a file still being written by the server can be hashed once released.
				using (FileStream fs = FileProvider.GetFileStreamOrWait(file, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					hash = md5.ComputeHash(fs);
				}
			}

			StringBuilder sb = new StringBuilder();

			// Each byte becomes two lowercase hex digits, giving a 32-character string for the
			// 16-byte MD5.
			for (int i = 0; i < hash.Length; i++)
				sb.Append(hash[i].ToString("x2"));

			return sb.ToString();
		}
		#endregion
	}
}
