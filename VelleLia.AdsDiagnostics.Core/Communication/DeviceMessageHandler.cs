/*
 * Routes incoming device messages, each a list of signal updates, to a handler chosen by which
 * configured signal names appear in the list. Messages arrive through the MessageReceived
 * subscription made in the constructor, or through direct calls to the static HandleMessage.
 * GetMessageType checks for the error code, file-available and remote-update status signals in
 * that order, and the first one present decides the message type. Handlers compare names against
 * Config.Instance signal names. They queue file requests through AsyncDeviceCommunicator, update
 * DeviceUpdateState, or turn numeric error and function codes into text via
 * Config.Instance.ProgramErrors and report it through ErrorHandler or FileHandler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Communication;
using VelleLia.Common.Communication.Interfaces;
using VelleLia.Common.Communication.Suppliers;
using VelleLia.Common.Configuration;
using VelleLia.Common.Configuration.ConfigurationObjects;
using VelleLia.Common.ErrorHandling;

namespace VelleLia.AdsDiagnostics.Core.Communication
{
    internal class DeviceMessageHandler
    {
        /// <summary>
        /// Each constructed instance adds its own subscription to the shared communicator, so every
        /// message is handled once per instance.
        /// </summary>
        public DeviceMessageHandler()
        {
            CommunicationProvider.Communicator.MessageReceived += OnMessageReceived;
        }

        private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            HandleMessage(e.ReceivedData);
        }

        public static void HandleMessage(List<ISignalUpdate> updates)
        {
            // An empty list is dropped silently; it is not reported as an unknown message.
            if (updates.Count == 0)
            {
                return;
            }

            switch (GetMessageType(updates))
            {
                case DeviceMessageType.Error:
                    HandleErrorMessage(updates);
                    break;
                case DeviceMessageType.FileAvailable:
                    HandleFileAvailableMessage(updates);
                    break;
                case DeviceMessageType.UpdateStatus:
                    HandleUpdateStatus(updates);
                    break;
                case DeviceMessageType.Unknown:
                    HandleUnknownMessage(updates);
                    break;
            }
        }

        private static void HandleUnknownMessage(List<ISignalUpdate> updates)
        {
            // Each signal name is appended followed by a newline, e.g. signals A and B give
            // "Unknown message received containing signals: A\nB\n".
            var messageContent = "Unknown message received containing signals: ";
            foreach (var update in updates)
            {
                messageContent += update.SignalName + '\n';
            }

            ErrorHandler.HandleError("MessageHandler.HandleMessage", messageContent, true, false, false);
        }

        /// <summary>
        /// The Status update is taken as the step number. A value that does not parse as
        /// an int leaves CurrentStep unchanged. A status outside an update is reported, not
        /// applied.
        /// </summary>
        private static void HandleUpdateStatus(List<ISignalUpdate> updates)
        {
            if (DeviceUpdateState.IsUpdating)
            {
                var signalValue = 0;
                // First always finds a match here, because this handler is reached only when
                // GetMessageType found the status signal using the same Equals comparison. For
                // example, a StringValue of "3" sets CurrentStep to 3.
                if (int.TryParse(updates.First(u => u.SignalName.Equals(Config.Instance.DeviceConfiguration.RemoteUpdate.Status.SignalName)).StringValue, out signalValue))
                {
                    DeviceUpdateState.CurrentStep = signalValue;
                }
            }
            else
            {
                // This branch is also taken once a RemoteUpdate error has cleared IsUpdating, so
                // later status messages are reported rather than applied.
                ErrorHandler.HandleError("HandleUpdateStatus", "Unexpected UpdateStatus message!", true, false, false);
            }
        }

        private static void HandleFileAvailableMessage(List<ISignalUpdate> updates)
        {
            // Every matching update queues its own file request, so two file-available signals in
            // one message give two requests. No callback or dispatcher is passed, so nothing here
            // learns when a request finishes.
            foreach (var update in updates.Where(su => su.SignalName.Equals(Config.Instance.DeviceConfiguration.FileHandling.FileAvailable.SignalName)))
            {
                AsyncDeviceCommunicator.RequestFile(((update as ISignalValueUpdate<string>).Value));                                 
            }
        }

        private static void HandleErrorMessage(List<ISignalUpdate> updates)
        {
            // Only the first update with the error code name is used, and the name comparison is
            // case-sensitive. An update of that name whose type is not uint gives null and is
            // reported the same way as a missing signal.
            var errorCodeSignal = updates.Where(su => string.Compare(su.SignalName,
                                                                     Config.Instance.DeviceConfiguration.Error.ErrorCode.SignalName,
                                                                     false) == 0).
                                          FirstOrDefault() as ISignalValueUpdate<uint>;
            if (errorCodeSignal == null)
            {
                ErrorHandler.HandleError(MethodBase.GetCurrentMethod().Name,
                                         "Either the error code signal was not found in the error message or it was of the wrong type. Failed to process error.",
                                         true,
                                         false,
                                         false);
                return;
            }

            // Both codes must be present as uint. If either is missing, the message is reported
            // and neither FileHandler nor DeviceUpdateState is touched.
            var functionCodeSignal = updates.Where(su => string.Compare(su.SignalName,
                                                                        Config.Instance.DeviceConfiguration.Error.Function.SignalName,
                                                                        false) == 0).
                                             FirstOrDefault() as ISignalValueUpdate<uint>;
            if (functionCodeSignal == null)
            {
                ErrorHandler.HandleError(MethodBase.GetCurrentMethod().Name,
                                         "Either the function signal was not found in the error message or it was of the wrong type. Failed to process error.",
                                         true,
                                         false,
                                         false);
                return;
            }

            // Each ID is matched against the configured program errors and functions, taking the
            // first entry with that ID, or null if none matches.
            var errorCode = Config.Instance.ProgramErrors.Errors.Where(e => e.ID == errorCodeSignal.Value).
                                   FirstOrDefault();

            var function = Config.Instance.ProgramErrors.Functions.Where(f => f.ID == functionCodeSignal.Value).
                                  FirstOrDefault();

            // When a code is not configured, its raw number is used instead, e.g. an unconfigured
            // error code 42 becomes "Error code (42)".
            var errorDesc = errorCode != null ? errorCode.Description : string.Format("Error code ({0})", errorCodeSignal.Value);
            var funcName = function != null ? function.Name : string.Format("Function code ({0})", functionCodeSignal.Value);

            // Only known functions are dispatched; an unconfigured function code is reported with
            // its raw number, e.g. "Function code (17)".
            if (function != null)
            {
                switch (function.Func)
                {
                    // A transfer error with no configured error code is passed on as
                    // UnknownError.
                    case FunctionCode.FileRequest:
                        if (errorCode != null)
                        {
                            FileHandler.Instance.FileTransferErrorOccurred(errorCode != null ? errorCode.Err : ErrorCode.UnknownError);                            
                        }
                        else
                        {
                            FileHandler.Instance.FileTransferErrorOccurred(ErrorCode.UnknownError);
                        }
                        break;
                    case FunctionCode.RemoteUpdate:
                        // Clearing the update state ends the remote update, so HandleUpdateStatus
                        // treats any later status message as unexpected.
                        DeviceUpdateState.CurrentStep = 0;
                        DeviceUpdateState.IsUpdating = false;
                        ErrorHandler.HandleError("Remote update", errorCode == null ? "Unknown error during remote update" : "Device error during remote update: " + errorCode.Description, true, true, false);
                        break;
                    case FunctionCode.AlarmAcknowledgement:
                        ErrorHandler.HandleError("Alarm acknowledgement", "Error when acknowledging alarm: " + errorDesc, true, true, false);
                        break;
                    case FunctionCode.CustomerRecording:
                        ErrorHandler.HandleError("Customer recording", "Error when setting up a custom recording: " + errorDesc, true, true, false);
                        break;
                    default:
                        // A configured function without a dedicated case gets the same text as an
                        // unknown one, built from its configured name and the error description.
                        ErrorHandler.HandleError(MethodBase.GetCurrentMethod().Name,
                                                 string.Format("Device error in function [{0}: {1}]", funcName, errorDesc),
                                                 true,
                                                 false,
                                                 false);
                        break;
                }
            }
            else
            {
                ErrorHandler.HandleError(MethodBase.GetCurrentMethod().Name, string.Format("Device error in function [{0}: {1}]", funcName, errorDesc), true, false, false);
            }
        }

        private static DeviceMessageType GetMessageType(List<ISignalUpdate> updates)
        {
            // The checks run in priority order. A message carrying both the error code and
            // file-available signals is classified as Error, and its file-available signal is not
            // acted on.
            if (updates.FindAll(su => su.SignalName.Equals(Config.Instance.DeviceConfiguration.Error.ErrorCode.SignalName)).Count > 0)
            {
                return DeviceMessageType.Error;
            }
            if (updates.FindAll(su => su.SignalName.Equals(Config.Instance.DeviceConfiguration.FileHandling.FileAvailable.SignalName)).Count > 0)
            {
                return DeviceMessageType.FileAvailable;
            }
            if (updates.FindAll(su => su.SignalName.Equals(Config.Instance.DeviceConfiguration.RemoteUpdate.Status.SignalName)).Count > 0)
            {
                return DeviceMessageType.UpdateStatus;
            }
            return DeviceMessageType.Unknown;
        }
    }
}
