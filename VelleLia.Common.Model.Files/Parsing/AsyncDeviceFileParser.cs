/*
 * Runs device file parsing and alarm reading on ThreadPool threads and hands each result to a
 * caller-supplied callback, optionally on a WPF Dispatcher thread. Each public method packs its
 * input (a file or a serial number), the callback and the dispatcher into a context object, then
 * queues a matching private worker. The worker casts the state back to that context, calls the
 * synchronous DeviceFileParser or AlarmParser, and passes the result to RaiseCallback. The class
 * has no fields, so each request carries all it needs in its own context. The public methods
 * return before any parsing starts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Windows.Threading;

using VelleLia.Common.Configuration.Paths;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model.Files.Parsing.Alarms;
using VelleLia.Common.Model.Files.Recordings;
using VelleLia.Common.Model.Helpers;

namespace VelleLia.Common.Model.Files.Parsing
{
    /// <summary>
    /// Class used for parsing files in a threaded way so that the main thread isn't blocked.
    /// </summary>
    public class AsyncDeviceFileParser
    {
        /************************************************************************/
        /* Internal classes                                                     */
        /************************************************************************/
        #region Internal classes
        private class ThreadContext<T>
        {
            /// <summary>
            /// Carries the callback and target dispatcher through the ThreadPool state object.
            /// </summary>
            public ThreadContext(FileParserCallback<T> callback, Dispatcher dispatcher)
            {
                this.Callback = callback;
                this.Dispatcher = dispatcher;
            }

            /// <summary>
            /// May be null, in which case the parse still runs but its result is dropped.
            /// </summary>
            public FileParserCallback<T> Callback { get; private set; }

            /// <summary>
            /// Null means the callback runs on the pool thread, so the callback must not touch
            /// dispatcher-bound objects directly.
            /// </summary>
            public Dispatcher Dispatcher { get; private set; }

            /// <summary>
            /// Does nothing without a callback. With a dispatcher, Invoke blocks the pool thread
            /// until the dispatcher thread has run the callback. Without one, the callback runs on
            /// the pool thread.
            /// </summary>
            public void RaiseCallback(T result)
            {
                if (this.Callback == null)
                    return;

                if (this.Dispatcher != null)
                    Dispatcher.Invoke(this.Callback, result);
                else
                    this.Callback(result);
            }
        }

        /// <summary>
        /// Context for the per-file operations; the worker reads File to know what to parse.
        /// </summary>
        private class FileThreadContext<T> : ThreadContext<T>
        {
            public FileThreadContext(FileInfo file, FileParserCallback<T> callback, Dispatcher dispatcher)
                : base(callback, dispatcher)
            {
                this.File = file;
            }

            public FileInfo File { get; private set; }
        }

        /// <summary>
        /// Context for GetDeviceAlarms, which works on a whole device folder rather than one file.
        /// </summary>
        private class DeviceThreadContext<T> : ThreadContext<T>
        {
            public DeviceThreadContext(uint serialNumber, FileParserCallback<T> callback, Dispatcher dispatcher)
                : base(callback, dispatcher)
            {
                this.SerialNumber = serialNumber;
            }

            /// <summary>
            /// Used only to build the alarm recordings folder path in GetDeviceAlarmsCallback.
            /// </summary>
            public uint SerialNumber { get; private set; }
        }
        #endregion

        
        /************************************************************************/
        /* Device Logs                                                          */
        /************************************************************************/
        #region ParseDeviceLog()

        public static void ParseDeviceLog(FileInfo file, FileParserCallback<DeviceLog> callback, Dispatcher dispatcher = null)
        {
            // All arguments are captured here, because the queued worker receives only this single
            // state object.
            FileThreadContext<DeviceLog> context = new FileThreadContext<DeviceLog>(file, callback, dispatcher);

            // Returns at once. The result arrives later through the callback.
            ThreadPool.QueueUserWorkItem(ParseDeviceLogCallback, context);
        }

        /// <summary>
        /// Runs on a ThreadPool thread, not on the caller's thread.
        /// </summary>
        private static void ParseDeviceLogCallback(object threadContext)
        {
            // Only a FileThreadContext<DeviceLog> is ever queued to this method, so the cast
            // matches.
            FileThreadContext<DeviceLog> context = threadContext as FileThreadContext<DeviceLog>;

            // Starts as null so that a failed parse still reaches the callback, with null as its
            // result.
            DeviceLog parsedLog = null;
            try
            {
                parsedLog = DeviceFileParser.ParseDeviceLog(context.File);
            }
            catch (Exception exp)
            {
                // An exception left on the pool thread would end the process; the callback gets null.
                ErrorHandler.HandleError(exp, "AsyncDeviceFileParser.ParseDeviceLog", "Failed to parse " + context.File.Name, true, false, false);
            }

            // Called outside the try block, so an exception thrown by the callback itself is not
            // caught here.
            context.RaiseCallback(parsedLog);
        }
        #endregion

        
        /************************************************************************/
        /* Recording                                                            */
        /************************************************************************/
        #region ParseRecording()
        public static void ParseRecording(FileInfo file, FileParserCallback<Recording> callback, Dispatcher dispatcher = null)
        {
            // Same pattern as ParseDeviceLog: capture the arguments, queue the worker, return at
            // once.
            FileThreadContext<Recording> context = new FileThreadContext<Recording>(file, callback, dispatcher);

            ThreadPool.QueueUserWorkItem(ParseRecordingCallback, context);
        }

        private static void ParseRecordingCallback(object threadContext)
        {
            FileThreadContext<Recording> context = threadContext as FileThreadContext<Recording>;

            Recording parsedRecording = null;
            try
            {
                parsedRecording = DeviceFileParser.ParseRecording(context.File);
            }
            catch (Exception exp)
            {
                // Unknown and log file types throw; on the pool thread that would end the process.
                ErrorHandler.HandleError(exp, "AsyncDeviceFileParser.ParseRecording", "Failed to parse " + context.File.Name, true, false, false);
            }

            // A null result means the parse threw and the error was already reported.
            context.RaiseCallback(parsedRecording);
        }
        #endregion

        
        /************************************************************************/
        /* Alarms                                                               */
        /************************************************************************/
        #region GetAlarmInfo()

        public static void GetAlarmInfo(FileInfo file, FileParserCallback<List<Alarm>> callback, Dispatcher dispatcher = null)
        {
            FileThreadContext<List<Alarm>> context = new FileThreadContext<List<Alarm>>(file, callback, dispatcher);

            ThreadPool.QueueUserWorkItem(GetAlarmInfoCallback, context);
        }

        private static void GetAlarmInfoCallback(object threadContext)
        {
            FileThreadContext<List<Alarm>> context = threadContext as FileThreadContext<List<Alarm>>;

            // The list is passed on exactly as returned, including null.
            List<Alarm> parsedAlarm = DeviceFileParser.GetAlarmInfo(context.File);

            context.RaiseCallback(parsedAlarm);
        }
        #endregion

        #region GetDeviceAlarms()

        /// <summary>
        /// Gathers the alarms from every file in the device's alarm recordings folder into one
        /// sorted list.
        /// </summary>
        public static void GetDeviceAlarms(uint serialNumber, FileParserCallback<List<Alarm>> callback, Dispatcher dispatcher = null)
        {
            DeviceThreadContext<List<Alarm>> context = new DeviceThreadContext<List<Alarm>>(serialNumber, callback, dispatcher);

            ThreadPool.QueueUserWorkItem(GetDeviceAlarmsCallback, context);
        }

        private static void GetDeviceAlarmsCallback(object threadContext)
        {
            DeviceThreadContext<List<Alarm>> context = threadContext as DeviceThreadContext<List<Alarm>>;

            // Created before the folder check, so every path delivers a non-null list to the
            // callback.
            List<Alarm> deviceAlarms = new List<Alarm>();

            // The folder is found from the serial number alone, through the AlarmRecordings
            // session folder.
            DirectoryInfo deviceErrorLogDirectory =
                new DirectoryInfo(PathSettings.GetSessionFolder(context.SerialNumber, AdsSessionFolder.AlarmRecordings));

            // A missing error log folder still raises the callback, with an empty list.
            if (!deviceErrorLogDirectory.Exists)
            {
                context.RaiseCallback(deviceAlarms);
                // Returns here so the callback is raised only once.
                return;
            }

            // EnumerateFiles without a search option lists only the top-level files, of any
            // extension; each one goes to GetAlarmInfo.
            foreach (FileInfo file in deviceErrorLogDirectory.EnumerateFiles())
            {
                List<Alarm> parsedAlarms = DeviceFileParser.GetAlarmInfo(file);

                // Files that yield no alarms (null) are skipped.
                if (parsedAlarms != null)
                    deviceAlarms.AddRange(parsedAlarms);
            }

            // Sorted once, after alarms from all files are merged.
            deviceAlarms.Sort(new AlarmComparer());
            // The callback receives the same list instance that was filled and sorted here.
            context.RaiseCallback(deviceAlarms);
        }
        #endregion

        #region ReadTimeOfAlarm()

        /// <summary>
        /// The result type is a DateTime value, so unlike the other operations the callback never
        /// receives null.
        /// </summary>
        public static void ReadTimeOfAlarm(FileInfo file, FileParserCallback<DateTime> callback, Dispatcher dispatcher = null)
        {
            FileThreadContext<DateTime> context = new FileThreadContext<DateTime>(file, callback, dispatcher);

            ThreadPool.QueueUserWorkItem(ReadTimeOfAlarmCallback, context);
        }

        private static void ReadTimeOfAlarmCallback(object threadContext)
        {
            FileThreadContext<DateTime> context = threadContext as FileThreadContext<DateTime>;

            // The time comes back already as local time, as the method name reads, and is
            // delivered unchanged.
            DateTime time = Alarms.AlarmParser.ReadLocalTimeOfAlarmFromFile(context.File);

            context.RaiseCallback(time);
        }
        #endregion
    }
}
