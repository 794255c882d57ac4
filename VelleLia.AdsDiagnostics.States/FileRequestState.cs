/*
 * Tracks progress of a queue of file transfers as two shared counters, files to request and files
 * received, plus an error count. Callers set NumberOfFilesToRequest and then raise
 * NumberOfFilesReceived as transfers finish. Reaching the total resets everything to zero, which
 * ends the batch. Progress and request-state events go through ApplicationState.UIThreadDispatcher
 * when one is set, otherwise they run on the calling thread.
 */
using System;
using VelleLia.Common.ErrorHandling;

namespace VelleLia.AdsDiagnostics.States
{
    public static class FileRequestState
    {
        #region Members

        private static int _numberOfFilesToRequest = 0;
        private static int _numberOfFilesReceived = 0;

        private static string _currentRequest;
        public static string CurrentRequest
        {
            get => _currentRequest;
            set => _currentRequest = value;
        }

        private static EventHandler _requestingFilesChanged = (e, a) => { };
        private static EventHandler _progressChanged = (e, a) => { };
        private static EventHandler _errorCountChanged = (e, a) => { };

        private static int _errors;

        #endregion Members


        #region Events

        public static event EventHandler RequestingFilesChanged
        {
            add { _requestingFilesChanged += value; }
            remove { _requestingFilesChanged -= value; }
        }

        public static event EventHandler ProgressChanged
        {
            add { _progressChanged += value; }
            remove { _progressChanged -= value; }
        }

        public static event EventHandler ErrorCountChanged
        {
            add { _errorCountChanged += value; }
            remove { _errorCountChanged -= value; }
        }

        #endregion Events


        #region Properties

        /// <summary>
        /// Stays false after a completed batch because both counters are reset to zero. It is also
        /// false whenever the total is set at or below the received count.
        /// </summary>
        public static bool RequestingFiles
        {
            get { return NumberOfFilesReceived < NumberOfFilesToRequest; }
        }


        /// <summary>
        /// Getter and setter for NumberOfFilesToRequest. 
        /// The setter only updates the property and raises the events when the value changes.
        /// </summary>
        public static int NumberOfFilesToRequest
        {
            get { return _numberOfFilesToRequest; }
            // Changing the total raises ProgressChanged and RequestingFilesChanged but does not
            // touch the received count.
            set
            {
                if (_numberOfFilesToRequest != value)
                {
                    // Here we should log the new number of file transfers. The set value should never be negative.
                    System.Diagnostics.Debug.WriteLine("[" + DateTime.Now + "] Files in queue: " + value);

                    _numberOfFilesToRequest = value;

                    RaiseEvents();
                }
            }
        }


        /// <summary>
        /// Getter and setter for NumberOfFilesReceived. 
        /// The setter only updates the property when the value changes and is not greater than the number to request.
        /// </summary>
        public static int NumberOfFilesReceived
        {
            get { return _numberOfFilesReceived; }
            // Values above the current total are ignored silently. Example: with a total of 3,
            // setting 4 does nothing.
            set
            {
                if (_numberOfFilesReceived != value
                    && value <= NumberOfFilesToRequest)
                {
                    // Here we should log the new number of file transfers. The set value should never be negative.
                    System.Diagnostics.Debug.WriteLine("[" + DateTime.Now + "] Filetransfers ended: " + value);

                    _numberOfFilesReceived = value;

                    // Check for completion of file queue
                    if (_numberOfFilesReceived == _numberOfFilesToRequest)
                    {
                        _numberOfFilesToRequest = 0;
                        _numberOfFilesReceived = 0;
                        _errors = 0;
                        System.Diagnostics.Debug.WriteLine("[" + DateTime.Now + "] Done with all queued file transfers!");
                    }

                    RaiseEvents();
                }
            }
        }

        /// <summary>
        /// An empty queue counts as complete (1). Example: 2 received of 3 gives about 0.667.
        /// </summary>
        public static double Progress
        {
            get
            {
                if (NumberOfFilesToRequest != 0)
                    return (double)NumberOfFilesReceived / (double)NumberOfFilesToRequest;
                else
                    return 1;
            }
        }

        /// <summary>
        /// Example: 2 of 3 gives 66.67, rounded to 67.
        /// </summary>
        public static double ProgressPercent
        {
            get
            {
                return Math.Round(Progress * 100);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs synchronously on the UI thread, in this order: ProgressChanged
        /// first, then RequestingFilesChanged.
        /// </summary>
        private static void RaiseEvents()
        {
            if (ApplicationState.UIThreadDispatcher != null)
            {
                ApplicationState.UIThreadDispatcher.Invoke(_progressChanged, null, EventArgs.Empty);
                ApplicationState.UIThreadDispatcher.Invoke(_requestingFilesChanged, null, EventArgs.Empty);
            }
            else
            {
                _progressChanged(null, EventArgs.Empty);
                _requestingFilesChanged(null, EventArgs.Empty);
            }
        }

        public static int Errors
        {
            get => _errors;

            // Unlike the counter setters, this raises ErrorCountChanged directly on the calling
            // thread, without going through the dispatcher.
            set
            {
                if (_errors != value)
                {
                    _errors = value;
                    _errorCountChanged(null, EventArgs.Empty);
                }
            }
        }

        #endregion Properties
    }
}
