/*
 * Runs device operations on thread-pool threads so callers are not blocked, and reports back when
 * each one finishes. Each public method that queues work bundles its callback, optional dispatcher
 * and any argument into a context object and queues a matching private handler. That handler
 * unwraps the context, calls DeviceCommunicator synchronously on the pool thread, and then raises
 * the callback. With a dispatcher the callback is marshalled through Dispatcher.Invoke; without
 * one it runs on the pool thread. The edited-signal methods, Disconnect, ConnectToDevice and
 * ListenForMessages run directly on the caller's thread. Each call queues its own work item, so
 * two calls can run at the same time and nothing here orders them.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Windows.Threading;
using VelleLia.Common.Communication;
using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Configuration;
using VelleLia.Common.Model;
using VelleLia.Common.Model.Files;

namespace VelleLia.AdsDiagnostics.Core.Communication
{
    public static class AsyncDeviceCommunicator
    {
        #region // Connecting, updating data, alarm ack, request file, remote update, etc...

        /// <summary>
        /// Returns at once and passes no result back. The callback fires after the connection
        /// attempt returns, whatever its outcome.
        /// </summary>
        public static void TryEstablishingConnection(Callback callback = null, Dispatcher dispatcher = null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(TryEstablishingConnectionCallback),
                                         new ThreadContext(callback, dispatcher));
        }

        private static void TryEstablishingConnectionCallback(object threadContext)
        {
            // The state object is the ThreadContext built by TryEstablishingConnection; the other
            // private handlers unwrap their context the same way.
            var context = threadContext as ThreadContext;
            DeviceCommunicator.Instance.TryEstablishingConnection();
            // The callback is raised only after the communicator call has returned, so it marks
            // the end of the work, not its start.
            context.RaiseCallback();
        }

        /// <summary>
        /// The dynamic data, static data, customer alarm level and recording schedule updates all
        /// follow this pattern. Calling one of them twice queues two independent work items that
        /// may overlap on different pool threads.
        /// </summary>
        public static void UpdateDynamicData(Callback callback = null, Dispatcher dispatcher = null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateDynamicDataCallback),
                                         new ThreadContext(callback, dispatcher));
        }

        private static void UpdateDynamicDataCallback(object threadContext)
        {
            var context = threadContext as ThreadContext;
            DeviceCommunicator.Instance.UpdateDynamicData();
            context.RaiseCallback();
        }

        public static void UpdateStaticData(Callback callback = null, Dispatcher dispatcher = null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateStaticDataCallback),
                                         new ThreadContext(callback, dispatcher));
        }

        private static void UpdateStaticDataCallback(object threadContext)
        {
            var context = threadContext as ThreadContext;
            DeviceCommunicator.Instance.UpdateStaticData();
            context.RaiseCallback();
        }

        public static void UpdateCustomerAlarmLevels(Callback callback = null, Dispatcher dispatcher = null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateCustomerAlarmLevelsCallback),
                                         new ThreadContext(callback, dispatcher));
        }

        private static void UpdateCustomerAlarmLevelsCallback(object threadContext)
        {
            var context = threadContext as ThreadContext;
            DeviceCommunicator.Instance.UpdateCustomerAlarmLevels();
            context.RaiseCallback();
        }

        public static void UpdateRecordingSchedule(Callback callback = null, Dispatcher dispatcher = null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateRecordingScheduleCallback),
                                         new ThreadContext(callback, dispatcher));
        }

        private static void UpdateRecordingScheduleCallback(object threadContext)
        {
            var context = threadContext as ThreadContext;
            DeviceCommunicator.Instance.UpdateRecordingSchedule();
            context.RaiseCallback();
        }

        /// <summary>
        /// QueueUserWorkItem carries a single state object, so the alarm and signature are wrapped
        /// in AlarmAcknowledgementInfo and carried as the Parameter of a ParameterThreadContext.
        /// Both values are captured when this method is called.
        /// </summary>
        public static void AcknowledgeAlarm(Alarm alarm, string signature, Callback callback = null, Dispatcher dispatcher = null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(AcknowledgeAlarmCallback),
                                         new ParameterThreadContext<AlarmAcknowledgementInfo>(callback, 
                                                                                              dispatcher, 
                                                                                              new AlarmAcknowledgementInfo(alarm, signature)));
        }

        // Wrap up the parameters in a private class to be passed to the thread pool callback
        private class AlarmAcknowledgementInfo
        {
            public AlarmAcknowledgementInfo(Alarm alarm, string signature)
            {
                Alarm = alarm;
                Signature = signature;
            }

            public Alarm Alarm { get; private set; }
            public string Signature { get; private set; }
        }

        private static void AcknowledgeAlarmCallback(object threadContext)
        {
            var context = threadContext as ParameterThreadContext<AlarmAcknowledgementInfo>;
            // Both values come from the wrapper built in AcknowledgeAlarm and reach the
            // communicator in a single call.
            DeviceCommunicator.Instance.AcknowledgeAlarm(context.Parameter.Alarm, context.Parameter.Signature);
            context.RaiseCallback();
        }

        /// <summary>
        /// The file name travels as the string Parameter of the context. The callback signals only
        /// that SendRemoteUpdate returned; progress of the update is reported elsewhere.
        /// </summary>
        public static void SendRemoteUpdate(string fileName, Callback callback = null, Dispatcher dispatcher = null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(SendRemoteUpdateCallback),
                                         new ParameterThreadContext<string>(callback, 
                                                                           dispatcher,
                                                                           fileName));
        }

        private static void SendRemoteUpdateCallback(object threadContext)
        {
            var context = threadContext as ParameterThreadContext<string>;
            DeviceCommunicator.Instance.SendRemoteUpdate(context.Parameter);
            context.RaiseCallback();
        }

        /// <summary>
        /// The edited-signal methods run synchronously on the caller's thread and only forward to
        /// DeviceCommunicator.Instance. Because newValue is dynamic, the forwarded call is bound at
        /// run time against the value's actual type.
        /// </summary>
        public static void AddEditedSignal(ISignal signal, dynamic newValue)
        {
            DeviceCommunicator.Instance.AddEditedSignal(signal, newValue);
        }

        public static void AddEditedSignal<T>(ISignalValue<T> signal, T value)
        {
            DeviceCommunicator.Instance.AddEditedSignal(signal, value);
        }

        public static void AddEditedSignal<T>(ISignalValue<T> signal)
        {
            DeviceCommunicator.Instance.AddEditedSignal(signal);
        }

        /// <summary>
        /// Like the AddEditedSignal overloads, this runs immediately and is not queued.
        /// </summary>
        public static void ClearEditedSignals()
        {
            DeviceCommunicator.Instance.ClearEditedSignals();
        }

        public static bool HasEditedSignals()
        {
            return DeviceCommunicator.Instance.HasEditedSignals();
        }

        /// <summary>
        /// This is the only queued operation that reports a result. ResultThreadContext carries the
        /// bool returned by DeviceCommunicator.Instance.SendEditedSignals to the ResultCallback.
        /// </summary>
        public static void SendEditedSignals(ResultCallback callback = null, Dispatcher dispatcher = null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(SendEditedSignalsCallback), new ResultThreadContext(callback, dispatcher));
        }

        private static void SendEditedSignalsCallback(object threadContext)
        {
            var context = threadContext as ResultThreadContext;
            var result = DeviceCommunicator.Instance.SendEditedSignals();
            context.RaiseCallback(result);
        }

        /// <summary>
        /// EnableWriting and DisableWriting call static members of DeviceCommunicator rather than
        /// its Instance, but are queued and called back in the same way.
        /// </summary>
        public static void EnableWriting(Callback callback = null, Dispatcher dispatcher = null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(EnableWritingCallback), new ThreadContext(callback, dispatcher));
        }

        private static void EnableWritingCallback(object threadContext)
        {
            var context = threadContext as ThreadContext;
            DeviceCommunicator.EnableWriting();
            context.RaiseCallback();
        }

        public static void DisableWriting(Callback callback = null, Dispatcher dispatcher = null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(DisableWritingCallback), new ThreadContext(callback, dispatcher));
        }

        private static void DisableWritingCallback(object threadContext)
        {
            var context = threadContext as ThreadContext;
            DeviceCommunicator.DisableWriting();
            context.RaiseCallback();
        }

        public static void RequestFile(string filename, Callback callback = null, Dispatcher dispatcher = null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(RequestFileCallback), new ParameterThreadContext<string>(callback, dispatcher, filename));
        }

        /// <summary>
        /// All three RequestFile overloads share this handler, and the context's closed generic
        /// type picks the communicator overload. For example, RequestFile(type, true) queues a
        /// ParameterThreadContext&lt;KeyValuePair&lt;FileType, bool&gt;&gt;, so the third branch
        /// calls RequestFile(type, true). The three context types are unrelated, so the branch
        /// order does not matter. A state of any other type matches no branch, and then no request
        /// is made and no callback is raised.
        /// </summary>
        private static void RequestFileCallback(object threadContext)
        {
            if (threadContext is ParameterThreadContext<string>)
            {
                var context = threadContext as ParameterThreadContext<string>;
                DeviceCommunicator.Instance.RequestFile(context.Parameter);
                context.RaiseCallback();
            }
            else if (threadContext is ParameterThreadContext<FileType>)
            {
                var context = threadContext as ParameterThreadContext<FileType>;
                DeviceCommunicator.Instance.RequestFile(context.Parameter);
                context.RaiseCallback();
            }
            else if (threadContext is ParameterThreadContext<KeyValuePair<FileType, bool>>)
            {
                var context = threadContext as ParameterThreadContext<KeyValuePair<FileType, bool>>;
                DeviceCommunicator.Instance.RequestFile(context.Parameter.Key, context.Parameter.Value);
                context.RaiseCallback();                
            }
        }

        public static void RequestFile(FileType filetype, Callback callback = null, Dispatcher dispatcher = null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(RequestFileCallback), new ParameterThreadContext<FileType>(callback, dispatcher, filetype));
        }

        /// <summary>
        /// The context holds only one parameter, so useSuffix is paired with the file type in a
        /// KeyValuePair.
        /// </summary>
        public static void RequestFile(FileType filetype, bool useSuffix, Callback callback = null, Dispatcher dispatcher = null)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(RequestFileCallback), new ParameterThreadContext<KeyValuePair<FileType, bool>>(callback, dispatcher, new KeyValuePair<FileType, bool>(filetype, useSuffix)));
        }

        #endregion

        public static void Disconnect()
        {
            DeviceCommunicator.Instance.Disconnect();
        }

        /// <summary>
        /// Opens no connection itself. It stores the endpoint's address string and port in
        /// Config.Instance, adds the address to the configured device addresses, and only then
        /// calls Disconnect, so the new settings are already written when the current connection is
        /// dropped.
        /// </summary>
        public static void ConnectToDevice(IPEndPoint targetEndpoint)
        {
            Config.Instance.DeviceIP = targetEndpoint.Address.ToString();
            Config.Instance.AddDeviceAddress(targetEndpoint.Address.ToString());
            Config.Instance.DevicePort = targetEndpoint.Port;
            Disconnect();
        }

        /// <summary>
        /// Runs synchronously and calls a static DeviceCommunicator member, not the Instance.
        /// </summary>
        public static void ListenForMessages(IPEndPoint localEndpoint)
        {
            DeviceCommunicator.ListenForMessages(localEndpoint);
        }

        /// <summary>
        /// Queues RefreshSignalCallback, which passes the signal to
        /// DeviceCommunicator.Instance.UpdateSignal and then raises the callback.
        /// </summary>
        public static void UpdateSignal(ISignal signal, Callback callback = null, Dispatcher dispatcher = null)
        {
            var context = new ParameterThreadContext<ISignal>(callback, dispatcher, signal);
            ThreadPool.QueueUserWorkItem(new WaitCallback(RefreshSignalCallback), context);
        }

        private static void RefreshSignalCallback(object threadContext)
        {
            var context = threadContext as ParameterThreadContext<ISignal>;
            DeviceCommunicator.Instance.UpdateSignal(context.Parameter);
            context.RaiseCallback();
        }

        /// <summary>
        /// Holds the callback and dispatcher for one queued operation. The setters are private, so
        /// the pair is fixed once it is constructed.
        /// </summary>
        private class ThreadContext
        {
            private Callback callback;
            private Dispatcher dispatcher;

            public ThreadContext(Callback callback, Dispatcher dispatcher)
            {
                Callback = callback;
                Dispatcher = dispatcher;
            }

            public Callback Callback
            {
                get { return callback; }

                private set { callback = value; }
            }

            public Dispatcher Dispatcher
            {
                get { return dispatcher; }

                private set { dispatcher = value; }
            }

            /// <summary>
            /// A null callback makes this a no-op. With a dispatcher, Dispatcher.Invoke runs the
            /// callback on the dispatcher's thread and blocks the pool thread until it returns.
            /// Without one, the callback runs on the pool thread, where objects bound to a
            /// dispatcher cannot be accessed.
            /// </summary>
            public void RaiseCallback()
            {
                if (null == Callback)
                {
                    return;
                }
                if (null != Dispatcher)
                {
                     Dispatcher.Invoke(Callback);
                }
                else
                {
                    Callback();
                }
            }
        }

        /// <summary>
        /// Kept separate from ThreadContext because its callback takes the bool result, so it
        /// cannot share the parameterless RaiseCallback.
        /// </summary>
        private class ResultThreadContext
        {
            private ResultCallback callback;
            private Dispatcher dispatcher;

            public ResultThreadContext(ResultCallback callback, Dispatcher dispatcher)
            {
                Callback = callback;
                Dispatcher = dispatcher;
            }

            public ResultCallback Callback
            {
                get { return callback; }

                private set { callback = value; }
            }

            public Dispatcher Dispatcher
            {
                get { return dispatcher; }

                private set { dispatcher = value; }
            }

            public void RaiseCallback(bool result)
            {
                if (null == Callback)
                {
                    return;
                }
                if (null != Dispatcher)
                {
                    // The result is passed to Invoke as the delegate's argument, so the callback
                    // receives it on the dispatcher's thread.
                    Dispatcher.Invoke(Callback, result);
                }
                else
                {
                    Callback(result);
                }
            }
        }

        /// <summary>
        /// Adds one typed value to ThreadContext and reuses its RaiseCallback. T is the type that
        /// RequestFileCallback tests to choose a branch.
        /// </summary>
        private class ParameterThreadContext<T> : ThreadContext
        {
            public ParameterThreadContext(Callback callback, Dispatcher dispatcher, T parameter)
                : base(callback, dispatcher)
            {
                Parameter = parameter;
            }

            public T Parameter { get; private set; }
        }
    }
}
