/*
 * Keeps a single link to the current device through CommunicationProvider.Communicator. It reads
 * groups of signals (static, dynamic, customer alarm levels, recording schedule) into
 * ApplicationState.Device. It writes command groups (master endpoint, alarm acknowledgement, file
 * request, remote update, edited values), and for commands a separate Execute value follows only
 * after the group was written. File requests go into a queue that one background thread sends one
 * at a time, waiting on FileHandler's received or error events. Reads and writes of device values
 * are serialized by _editModeLock, the queue by _fileLock and pending edits by _editSignalsLock.
 * ApplicationState.Device and LocalEndpoint must be set, and TryEstablishingConnection must
 * succeed, before the update methods reach the device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Threading;
using VelleLia.AdsDiagnostics.Core.Files;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Communication.Suppliers;
using VelleLia.Common.Configuration;
using VelleLia.Common.Model;
using VelleLia.Common.Model.Files;
using VelleLia.Common.Model.Helpers;
using VelleLia.Common.Model.SignalValues;
using Quavono.General.Events;

namespace VelleLia.AdsDiagnostics.Core.Communication
{
    /// <summary>
    /// Should only be accessed using [this.Instance]
    /// </summary>
    internal class DeviceCommunicator
    {
        /// <summary>
        /// Reflects the result of the last device read or write and backs IsConnected; changing it
        /// only through the property keeps the event and queue cleanup in step.
        /// </summary>
        private bool _isConnected = false;
        /// <summary>
        /// Set by Disconnect and cleared only by a successful TryEstablishingConnection; while
        /// true, the update methods skip the device and just force IsConnected to false.
        /// </summary>
        private bool _isDisconnected = true;
        /// <summary>
        /// When no device exists yet, the signal lists stay null until DeviceChanged supplies one,
        /// so PrepareConnection runs either here or from OnDeviceChanged.
        /// </summary>
        private DeviceCommunicator()
        {
            FileHandler.Instance.FileReceived += OnFileReceived;
            FileHandler.Instance.FileTransferError += OnFileTransferError;
            ApplicationState.LocalEndpointChanged += OnLocalEndpointChanged;
            if (ApplicationState.Device == null)
            {
                ApplicationState.DeviceChanged += OnDeviceChanged;
            }
            else
            {
                PrepareConnection();
            }
        }

        /// <summary>
        /// Called when the application state changes endpoint
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLocalEndpointChanged(object sender, ValueChangedEventArgs<IPEndPoint> e)
        {
            // A null endpoint is ignored, so the previously stored master IP and port stay in
            // place.
            if (e.NewValue == null)
                return;

            // Creating the dictionary here means TryEstablishingConnection later finds it non-null
            // and sends these values instead of reading LocalEndpoint itself.
            if (_establishConnectionSignals == null)
                _establishConnectionSignals = new Dictionary<ISignal, object>();

            // The indexer adds or overwrites, so repeated endpoint changes keep exactly two
            // entries; this needs ApplicationState.Device to be non-null.
            _establishConnectionSignals[ApplicationState.Device.CommunicationInterface.MasterIP] = e.NewValue.Address;
            _establishConnectionSignals[ApplicationState.Device.CommunicationInterface.MasterPort] = e.NewValue.Port;

            // Whenever the local endpoint is reset the application will try to restart the connection to the device. We need to clear the request queue.
            Debug.WriteLine($"[{DateTime.Now}] Clearing the file request queue...");
            lock (_fileLock)
            {
                _requestQueue.Clear();
                FileRequestState.NumberOfFilesToRequest = 0;
                FileRequestState.NumberOfFilesReceived = 0;
            }

            // When not connected, the new endpoint is only stored and goes out with the next
            // TryEstablishingConnection.
            if (IsConnected)
            {
                CommunicationProvider.Communicator.SetValues(ApplicationState.Device, _establishConnectionSignals);
            }
        }
        /// <summary>
        /// Only called once. After that the device lives for the lifetime of the application
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDeviceChanged(object sender, ValueChangedEventArgs<Device> e)
        {
            // A null device ends the connection through Disconnect instead of rebuilding the
            // signal lists.
            if (e.NewValue != null)
                PrepareConnection();
            else
                Disconnect();
        }
		/// <summary>
		/// Prepare connection by getting the relevant signals (plc program version dependent)
		/// </summary>
		private void PrepareConnection()
		{
		    // All four lists are taken from the current device, so they must be rebuilt if a
		    // different Device object is assigned.
		    _customerAlarmLevels = SignalHelper.GetCustomerAlarmLevelSignals(ApplicationState.Device);
		    _staticSignals = SignalHelper.GetStaticSignals(ApplicationState.Device);
            _dynamicSignals = SignalHelper.GetDynamicSignals(ApplicationState.Device);
            _recordingSignals = SignalHelper.GetSignals(ApplicationState.Device.Recording);

            // ActualTimeSet is taken out of the dynamic list, so periodic dynamic reads never
            // include it.
            _dynamicSignals.Remove(ApplicationState.Device.ManufacturerParameters.ActualTimeSet);
        }

        #region Connection
        public bool IsConnected
        {
            get { return _isConnected; }
            private set
            {
                // Returning on an unchanged value means ConnectionStatusChanged fires only on real
                // transitions, not on every successful poll.
                if (_isConnected == value)
                    return;
                
                _isConnected = value;

                if(!_isConnected)
                {
                    // Interrupt makes the worker throw ThreadInterruptedException when it next
                    // blocks in WaitOne or a lock; SendRequestQueue catches it and ends.
                    if(_sendFileRequestThread != null && _sendFileRequestThread.IsAlive)
                        _sendFileRequestThread.Interrupt();

                    // Taken under _fileLock, as RequestFiles and SendRequestQueue change the queue
                    // on other threads. The counter reset means progress starts from zero on the
                    // next connection.
                    lock (_fileLock)
                    {
                        _requestQueue.Clear();
                        FileRequestState.NumberOfFilesToRequest = 0;
                        FileRequestState.NumberOfFilesReceived = 0;
                    }
                }

                // Dispatcher.Invoke runs the handlers synchronously on the dispatcher's thread and
                // blocks the caller until they finish. Because the update methods set this
                // property inside _editModeLock, the handlers run while that lock is held.
                if (Dispatcher != null)
                    Dispatcher.Invoke(ConnectionStatusChanged, this, new ConnectionStatusChangedEventArgs(_isConnected));
                else
                    ConnectionStatusChanged(this, new ConnectionStatusChangedEventArgs(_isConnected));
            }
        }

        /// <summary>
        /// Dispatcher for ui updated event. (Must be set from GUI Thread)
        /// </summary>
        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Event raised when connection status changes
        /// </summary>
        public event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged = (a, d) => 
        { };
 
        /// <summary>
        /// On the first call, this sends the local endpoint as the device's master IP and port;
        /// LocalEndpoint must already be set, for example by ListenForMessages. After a successful
        /// write it clears _isDisconnected and reads the static signals, and that read decides
        /// IsConnected. On failure, nothing changes.
        /// </summary>
        internal void TryEstablishingConnection()
        {
            if (_establishConnectionSignals == null)
            {
                _establishConnectionSignals = new Dictionary<ISignal, object>();
                _establishConnectionSignals.Add(ApplicationState.Device.CommunicationInterface.MasterIP, ApplicationState.LocalEndpoint.Address);
                _establishConnectionSignals.Add(ApplicationState.Device.CommunicationInterface.MasterPort, ApplicationState.LocalEndpoint.Port);
            }

            if(CommunicationProvider.Communicator.SetValues(ApplicationState.Device, _establishConnectionSignals))
            {
                _isDisconnected = false;
                UpdateStaticData();
            }
        }
        #endregion

		#region Data
        /// <summary>
        /// Periodic read of the dynamic signals. IsUpdating marks the device while values are
        /// written into it, and the read result becomes IsConnected, so a failed read counts as a
        /// disconnect and empties the file request queue.
        /// </summary>
        public void UpdateDynamicData()
		{
            lock (_editModeLock)
			{
				if (_isDisconnected)
				{
					IsConnected = false;
					return;
				}

			    ApplicationState.Device.IsUpdating = true;
			    IsConnected = CommunicationProvider.Communicator.GetValues(ApplicationState.Device, _dynamicSignals);
			    ApplicationState.Device.IsUpdating = false;
			}
		}

		/// <summary>
		/// Same pattern as UpdateDynamicData for the static signal list; also called by
		/// TryEstablishingConnection right after the endpoint write.
		/// </summary>
		public void UpdateStaticData()
		{
            lock (_editModeLock)
			{
				if (_isDisconnected)
				{
					IsConnected = false;
					return;
				}

				ApplicationState.Device.IsUpdating = true;
				IsConnected = CommunicationProvider.Communicator.GetValues(ApplicationState.Device, _staticSignals);
				ApplicationState.Device.IsUpdating = false;
			}
		}

	    /// <summary>
	    /// Same pattern for the customer alarm level signals built by PrepareConnection.
	    /// </summary>
	    public void UpdateCustomerAlarmLevels()
	    {
            lock (_editModeLock)
			{
				if (_isDisconnected)
				{
					IsConnected = false;
					return;
				}

				ApplicationState.Device.IsUpdating = true;
				IsConnected = CommunicationProvider.Communicator.GetValues(ApplicationState.Device, _customerAlarmLevels);
				ApplicationState.Device.IsUpdating = false;
			}
        }

        /// <summary>
        /// Same pattern for the signals under Device.Recording.
        /// </summary>
        public void UpdateRecordingSchedule()
        {
            lock (_editModeLock)
            {
                if (_isDisconnected)
                {
                    IsConnected = false;
                    return;
                }

                ApplicationState.Device.IsUpdating = true;
                IsConnected = CommunicationProvider.Communicator.GetValues(ApplicationState.Device, _recordingSignals);
                ApplicationState.Device.IsUpdating = false;
            }
        }
		#endregion

	    #region Alarms
        /// <summary>
        /// Writes signature, current UTC time and the alarm's file name in one SetValues call, then
        /// sets Execute only if that write succeeded. The dictionary is built once and its three
        /// values are overwritten on each later call.
        /// </summary>
        public void AcknowledgeAlarm(Alarm alarm, string signature)
        {
            if (_acknowledgeAlarmSignals == null)
            {
                _acknowledgeAlarmSignals = new Dictionary<ISignal, object>();
                _acknowledgeAlarmSignals.Add(ApplicationState.Device.AlarmAcknowledgement.Signature, signature);
                _acknowledgeAlarmSignals.Add(ApplicationState.Device.AlarmAcknowledgement.Time, DateTime.UtcNow);
                _acknowledgeAlarmSignals.Add(ApplicationState.Device.AlarmAcknowledgement.FileName, GetAlarmFileName(ApplicationState.Device, alarm));
            }
            else
            {
                _acknowledgeAlarmSignals[ApplicationState.Device.AlarmAcknowledgement.Signature] = signature;
                _acknowledgeAlarmSignals[ApplicationState.Device.AlarmAcknowledgement.Time] = DateTime.UtcNow;
                _acknowledgeAlarmSignals[ApplicationState.Device.AlarmAcknowledgement.FileName] = GetAlarmFileName(ApplicationState.Device, alarm);
            }

            if(CommunicationProvider.Communicator.SetValues(ApplicationState.Device, _acknowledgeAlarmSignals))
                CommunicationProvider.Communicator.SetValue(ApplicationState.Device, ApplicationState.Device.AlarmAcknowledgement.Execute, DefinedValues.EXECUTE);
        }

        public static string GetAlarmFileName(Device device, Alarm alarm)
        {
            // A device with serial 1234 and an alarm whose IdentificationNumberFile is 7 give
            // 1234, then FileDefinitions.SEPARATOR, then 7.bin.
            return $"{device.Data.SerialNumber.Value}{FileDefinitions.SEPARATOR}{alarm.IdentificationNumberFile}.bin";
        }
	    #endregion

        #region File Request
        /// <summary>
        /// Tells the device where to send the file (local address plus Config.FtpServerPort) and
        /// which file to send, then sets Execute. It returns true only when both writes succeed,
        /// and SendRequestQueue relies on that to decide whether to wait for the file.
        /// </summary>
        public bool SendFileRequest(string filename)
        {
            if (_fileRequestSignals == null)
            {
                _fileRequestSignals = new Dictionary<ISignal, object>();
                _fileRequestSignals.Add(ApplicationState.Device.CommunicationInterface.TftpServerIP, ApplicationState.LocalEndpoint.Address);
                _fileRequestSignals.Add(ApplicationState.Device.CommunicationInterface.TftpServerPort, Config.Instance.FtpServerPort);
                _fileRequestSignals.Add(ApplicationState.Device.FileHandling.RequestFile, filename);
            }
            else
            {
                _fileRequestSignals[ApplicationState.Device.CommunicationInterface.TftpServerIP] = ApplicationState.LocalEndpoint.Address;
                _fileRequestSignals[ApplicationState.Device.CommunicationInterface.TftpServerPort] = Config.Instance.FtpServerPort;
                _fileRequestSignals[ApplicationState.Device.FileHandling.RequestFile] = filename;
            }

            Debug.WriteLine($"Requesting file [{filename}] using local IP [{ApplicationState.LocalEndpoint.Address}:{Config.Instance.FtpServerPort}]");

            if (CommunicationProvider.Communicator.SetValues(ApplicationState.Device, _fileRequestSignals))
                return CommunicationProvider.Communicator.SetValue(ApplicationState.Device, ApplicationState.Device.FileHandling.Execute, DefinedValues.EXECUTE);

            return false;
        }

        /// <summary>
        /// Request a specific file (Will use the .log suffix if file is a Log file)
        /// </summary>
        /// <param name="file"></param>
        public void RequestFile(FileType file)
        {
            RequestFile(file, true);
        }
        /// <summary>
        /// Request a specific file (Force or ignore suffix)
        /// </summary>
        /// <param name="file"></param>
        /// <param name="useSuffix"></param>
        public void RequestFile(FileType file, bool useSuffix)
        {
            //We add the log suffix here, after the alarm identification number is picked up from file
            if (file == FileType.LOG_ALARMS || file == FileType.LOG_IO_STATUS)
                RequestFile(ApplicationState.Device.SerialNumber.ToString() + FileDefinitions.SEPARATOR + (useSuffix ? (int)file + FileDefinitions.LOGFILE_SUFFIX : ((int)file).ToString()));
            else
                RequestFile(ApplicationState.Device.SerialNumber.ToString() + FileDefinitions.SEPARATOR + (useSuffix ? (int)file + FileDefinitions.SUFFIX : ((int)file).ToString()));
        }

        /// <summary>
        /// Duplicates are checked only against names still waiting in the queue, so a file already
        /// taken by the worker can be queued again. Each new name raises NumberOfFilesToRequest by
        /// one. The worker is started under _fileLock, the same lock the worker holds when it sees
        /// an empty queue and exits.
        /// </summary>
        public void RequestFiles(List<string> files)
        {
            lock (_fileLock)
            {
                foreach (var f in files)
                {
                    if (!_requestQueue.Contains(f))
                    {
                        _requestQueue.Add(f);
                        FileRequestState.NumberOfFilesToRequest++;

                        uint deviceId;
                        FileType fileType;

                        // The parsed device id is used only for the debug message below; a file
                        // from another serial number is still queued.
                        FileDefinitions.GetFileTypeFromFileName(f, out deviceId, out fileType);

                        if (ApplicationState.Device.SerialNumber != deviceId)
                            Debug.WriteLine($"---Reading file from {deviceId} while connected to {ApplicationState.Device.SerialNumber}");
                        else
                            Debug.WriteLine($"[{DateTime.Now}] Adding to file request queue: {f}");
                    }
                }

                if (_sendFileRequestThread == null || !_sendFileRequestThread.IsAlive)
                {
                    _sendFileRequestThread = new Thread(SendRequestQueue);
                    _sendFileRequestThread.Start();
                }
            }
        }

        /// <summary>
        /// Null until the first request; a new thread replaces it once the previous one has
        /// finished.
        /// </summary>
        Thread _sendFileRequestThread;
        /// <summary>
        /// Each pass removes the first name under _fileLock and then releases the lock before
        /// talking to the device, so RequestFiles can add names while a transfer is pending. Send
        /// failures and timeouts raise NumberOfFilesReceived as well as Errors, so finished
        /// requests can reach NumberOfFilesToRequest even when files fail.
        /// </summary>
        private void SendRequestQueue()
        {
            Debug.WriteLine($"[{DateTime.Now}] File request thread starting...");

            string filename;
            try
            {
                filename = string.Empty;
                // continue looping until the file request queue is empty
                while (true)
                {
                    lock (_fileLock)
                    {
                        if (0 == _requestQueue.Count)
                        {
                            Debug.WriteLine($"[{DateTime.Now}] File request thread exiting...");
                            return;
                        }

                        filename = _requestQueue.First();
                        _requestQueue.Remove(filename);
                    }
                    // Reset before sending, so a Set left over from an earlier file or event is
                    // not taken as this file's completion.
                    _fileTransferDoneSemaphore.Reset();
                    // initiate the file request; if this call fails, continue with the next file in the queue (if any) 
                    if (SendFileRequest(filename))
                    {
                        // if the file request was sent successfully, we wait for the file to be received
                        if (_fileTransferDoneSemaphore.WaitOne(TimeSpan.FromSeconds(20)))
                            Debug.WriteLine($"[{DateTime.Now}] Request completed successfully...");
                        else // if the file was not received within a predefined timeout, count it as an error and continue with the next file in the queue (if any)
                        {
                            Debug.WriteLine($"[{DateTime.Now}] Request timed out!");
                            FileRequestState.NumberOfFilesReceived++;
                            FileRequestState.Errors++;
                        }
                    }
                    else // a request that could not be sent ends as an error too
                    {
                        FileRequestState.NumberOfFilesReceived++;
                        FileRequestState.Errors++;
                    }
                }
            }
            catch (ThreadInterruptedException)
            {
                Debug.WriteLine("Device disconnected");
            }
        }

        /// <summary>
        /// A single name goes through the same queue, duplicate check and worker as a batch.
        /// </summary>
        public void RequestFile(string filename)
        {
            RequestFiles(new List<string> {filename});
        }

        /// <summary>
        /// Counting here and setting the event lets the waiting worker move on to the next file.
        /// </summary>
        private void OnFileReceived(object sender, DeviceFileReceivedEventArgs e)
        {
            FileRequestState.NumberOfFilesReceived++;
            _fileTransferDoneSemaphore.Set();
        }

        /// <summary>
        /// A transfer error also releases the worker, so it does not wait out the 20 second
        /// timeout.
        /// </summary>
        private void OnFileTransferError(object sender, EventArgs e)
        {
            FileRequestState.NumberOfFilesReceived++;
            FileRequestState.Errors++;
            _fileTransferDoneSemaphore.Set();
        }
        #endregion

        #region Remote update
        /// <summary>
        /// Writes the update file name and TFTP server IP, then sets Execute only if that write
        /// succeeded. Unlike SendFileRequest, no TFTP port is written, and the caller gets no
        /// result.
        /// </summary>
        public void SendRemoteUpdate(string filename)
        {
            if (_remoteUpdateSignals == null)
            {
                _remoteUpdateSignals = new Dictionary<ISignal, object>();
                // The TFTP server IP is refreshed on every call, so the device reads the file from
                // the current local address.
                _remoteUpdateSignals.Add(ApplicationState.Device.RemoteUpdate.Filename, filename);
                _remoteUpdateSignals.Add(ApplicationState.Device.CommunicationInterface.TftpServerIP, ApplicationState.LocalEndpoint.Address);
            }
            else
            {
                _remoteUpdateSignals[ApplicationState.Device.RemoteUpdate.Filename] = filename;
                _remoteUpdateSignals[ApplicationState.Device.CommunicationInterface.TftpServerIP] = ApplicationState.LocalEndpoint.Address;
            }

            if (CommunicationProvider.Communicator.SetValues(ApplicationState.Device, _remoteUpdateSignals))
                CommunicationProvider.Communicator.SetValue(ApplicationState.Device, ApplicationState.Device.RemoteUpdate.Execute, DefinedValues.EXECUTE);
        }
        #endregion

        #region Instance
        private static DeviceCommunicator _instance;
        /// <summary>
        /// The first access runs the private constructor, which hooks the FileHandler and endpoint
        /// events.
        /// </summary>
        public static DeviceCommunicator Instance
        {
            get { return _instance ?? (_instance = new DeviceCommunicator()); }
        }
        #endregion

		/// <summary>
		/// The four read lists are filled by PrepareConnection and stay null until a device is
		/// available.
		/// </summary>
		private List<ISignal> _staticSignals;

		private List<ISignal> _dynamicSignals;

	    private List<ISignal> _customerAlarmLevels;

		private List<ISignal> _recordingSignals;

        /// <summary>
        /// Signal values for Establish connection
        /// </summary>
        private Dictionary<ISignal, object> _establishConnectionSignals;

        /// <summary>
        /// Signal values for acknowledging an alarm
        /// </summary>
        private Dictionary<ISignal, object> _acknowledgeAlarmSignals;

        /// <summary>
        /// Signal values for requesting a file
        /// </summary>
        private Dictionary<ISignal, object> _fileRequestSignals;

        /// <summary>
        /// Signal values for performing a remote update
        /// </summary>
        private Dictionary<ISignal, object> _remoteUpdateSignals;

        /// <summary>
        /// Signal values that have been edited and are waiting to be sent
        /// </summary>
        private Dictionary<ISignal, object> _editedSignals;

        /// <summary>
        /// Guards _requestQueue and the check-and-start of the worker thread in RequestFiles.
        /// </summary>
        private readonly object _fileLock = new object();
        private readonly List<string> _requestQueue = new List<string>();
	    /// <summary>
	    /// Stays signalled once Set until the worker resets it before the next request.
	    /// </summary>
	    private readonly ManualResetEvent _fileTransferDoneSemaphore = new ManualResetEvent(false);

        /// <summary>
        /// Serializes every read or write of device values in this class and the Disconnect flag
        /// change; _editSignalsLock only guards the _editedSignals dictionary.
        /// </summary>
        private readonly object _editModeLock = new object();
        private readonly object _editSignalsLock = new object();
        #region Edited values

        /// <summary>
        /// The latest value for a signal replaces any earlier one, so each signal is sent at most
        /// once per SendEditedSignals.
        /// </summary>
        public void AddEditedSignal(ISignal signal, object newValue)
        {
            lock (_editSignalsLock)
            {
                if (_editedSignals == null)
                {
                    _editedSignals = new Dictionary<ISignal, object>();
                }

                if (_editedSignals.ContainsKey(signal))
                    _editedSignals[signal] = newValue;
                else
                    _editedSignals.Add(signal, newValue);
            }
        }

        /// <summary>
        /// Boxes the typed value and forwards it to the untyped overload.
        /// </summary>
        public void AddEditedSignal<T>(ISignalValue<T> signal, T value)
        {
	        AddEditedSignal(signal, value as Object);
        }
        /// <summary>
        /// Queues the value the signal currently holds.
        /// </summary>
        public void AddEditedSignal<T>(ISignalValue<T> signal)
	    {
	        AddEditedSignal(signal, signal.Value);
	    }

        /// <summary>
        /// With no edits ever made, this returns true without contacting the device. Locks are
        /// taken in the order _editSignalsLock then _editModeLock. The edits are cleared whether or
        /// not SetValues succeeded, so the caller learns of a failure only from the return value.
        /// </summary>
        public bool SendEditedSignals()
	    {
	        var result = true;
	        if (_editedSignals != null)
	        {
	            lock (_editSignalsLock)
	            {
                    lock (_editModeLock)
	                {
	                    ApplicationState.Device.IsUpdating = true;
	                    result = CommunicationProvider.Communicator.SetValues(ApplicationState.Device, _editedSignals);
	                    ApplicationState.Device.IsUpdating = false;
	                }

	                // ClearEditedSignals takes _editSignalsLock again; C# locks are re-entrant on
	                // the same thread, so this nested call does not block.
	                ClearEditedSignals();
	            }
	        }
	        return result;
	    }

	    public void ClearEditedSignals()
	    {
            // The dictionary is kept and only emptied, so HasEditedSignals reports false
            // afterwards.
            lock (_editSignalsLock)
            {
                if (_editedSignals != null)
                    _editedSignals.Clear();
            }
        }

        public bool HasEditedSignals()
	    {
            // False both before any edit and after a send or clear.
            return _editedSignals != null && _editedSignals.Count > 0;
        }
        #endregion

        #region Open/close system
        public static void EnableWriting()
	    {
	        // Writes the WriteAccessPassword signal on the current device; the result of SetValue
	        // is not checked here or in DisableWriting.
	        CommunicationProvider.Communicator.SetValue(ApplicationState.Device, ApplicationState.Device.WriteAccessPassword, "<write-access-password>");
	    }

	    public static void DisableWriting()
	    {
	        CommunicationProvider.Communicator.SetValue(ApplicationState.Device, ApplicationState.Device.WriteAccessPassword, string.Empty);
	    }
        #endregion



	    #region Listening
	    public static void ListenForMessages(IPEndPoint localEndpoint)
	    {
	        // IPEndPoint.Equals compares address and port, so asking for the current endpoint
	        // again leaves the listener running; a null argument throws.
	        if(localEndpoint.Equals(ApplicationState.LocalEndpoint))
                return;

	        // The listener is stopped before restarting on the new endpoint, and LocalEndpoint is
	        // only updated after BeginListening returns.
	        CommunicationProvider.Communicator.StopListening();
	        CommunicationProvider.Communicator.BeginListening(localEndpoint);
	        ApplicationState.LocalEndpoint = localEndpoint;
	    }
	    #endregion

        /// <summary>
        /// Taken under _editModeLock, so it cannot interleave with a running read. Later update
        /// calls only force IsConnected to false until TryEstablishingConnection succeeds again.
        /// </summary>
        public void Disconnect()
	    {
            lock (_editModeLock)
            {
                _isDisconnected = true;
                IsConnected = false;
            }
	    }

        /// <summary>
        /// Reads a single signal. Unlike the other update methods, it does not check
        /// _isDisconnected, so it contacts the device even after Disconnect, and a successful read
        /// sets IsConnected to true.
        /// </summary>
        internal void UpdateSignal(ISignal signal)
	    {
	        lock (_editModeLock)
	        {
                ApplicationState.Device.IsUpdating = true;
	            IsConnected = CommunicationProvider.Communicator.GetValue(ApplicationState.Device, signal);
	            ApplicationState.Device.IsUpdating = false;
	        }
	    }

    }
}
