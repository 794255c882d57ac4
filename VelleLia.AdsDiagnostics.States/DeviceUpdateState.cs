using System;
using Quavono.General.Events;
using VelleLia.Common.ErrorHandling;

namespace VelleLia.AdsDiagnostics.States
{
    /// <summary>
    /// The state of downloading and applying an updated firmware on the device.
    /// </summary>
    public static class DeviceUpdateState
    {
        #region Fields

        /// <summary>
        /// Kept private so every change goes through the setter, which raises IsUpdatingChanged
        /// only on a real change.
        /// </summary>
        private static bool _isUpdating;
        private static string _stepDescription = string.Empty;
        /// <summary>
        /// Starts at 0, which is outside the 1 to 11 steps, so the first Reset() is a real change
        /// and raises CurrentStepChanged and sets a description.
        /// </summary>
        private static int _currentStep = 0;

        /// <summary>
        /// The number of steps.
        /// </summary>
        public static readonly int TOTAL_STEPS = 11;

        #endregion

        #region Constructors

        /// <summary>
        /// This constructor subscribes to the <see cref="ApplicationState.ConnectionStatusChanged"/> event.
        /// </summary>
        static DeviceUpdateState()
        {
            // Subscribing in the static constructor means the handler is attached only once the
            // class is first touched; a connection drop before that goes unseen.
            ApplicationState.ConnectionStatusChanged += OnConnectionStatusChanged;
        }

        #endregion

        /// <summary>
        /// Resets the state to the first step.
        /// </summary>
        public static void Reset()
        {
            // Only the step moves back to 1; IsUpdating is left as it is and must be set on its
            // own to start tracking.
            CurrentStep = 1;
        }

        /// <summary>
        /// Occurs when the connection status is changed.
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"> The new connection status/value is stored in the <see cref="ValueChangedEventArgs{T}.NewValue"/>. </param>
        private static void OnConnectionStatusChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            // Reads ApplicationState.IsConnected rather than e.NewValue, so the check follows the
            // current connection state. Nothing happens unless an update is running.
            if (!ApplicationState.IsConnected && IsUpdating)
            {
                // Cleared before the error is reported, so IsUpdatingChanged fires first and a
                // second disconnect event cannot report again.
                IsUpdating = false;

                // Only step 1 is reported as an error; a drop in a later step just ends the update
                // silently.
                if (CurrentStep == 1)
                {
                    ErrorHandler.HandleError("RemoteUpdate",
                        "Lost connection while the encoder was downloading the updated file. The upgrade was probably unsuccessful!",
                        true, true, false);
                }
            }
        }

        #region IsUpdating

        /// <summary>
        /// Indicates whether the firmware on the device is being updated.
        /// </summary>
        public static bool IsUpdating
        {
            get { return _isUpdating; }
            set
            {
                if (_isUpdating != value)
                {
                    _isUpdating = value;
                    // Raised with a null sender because the class is static; the empty default
                    // delegate means there is never a null check.
                    IsUpdatingChanged(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the value of the <see cref="IsUpdating"/> property is changed.
        /// </summary>
        /// <seealso cref="IsUpdating"/>
        public static event EventHandler IsUpdatingChanged = delegate { };

        #endregion

        #region ProgressChanged

        /// <summary>
        /// Occurs when the progress is changed.
        /// </summary>
        public static event EventHandler ProgressChanged = delegate { };

        #endregion

        #region CurrentStep

        /// <summary>
        /// Gets or sets the current upgrade step.
        /// </summary>
        public static int CurrentStep
        {
            get { return _currentStep; }
            set
            {
                // Setting the same step again raises nothing and leaves the description as it is.
                if (value != _currentStep)
                {
                    _currentStep = value;
                    // Listeners to CurrentStepChanged run before the description is refreshed, so
                    // reading StepDescription there still gives the previous step's text.
                    CurrentStepChanged(null, EventArgs.Empty);
                    UpdateStepDescription();
                }
            }
        }

        /// <summary>
        /// Updates the value of <see cref="StepDescription"/> to the description of the current step.
        /// </summary>
        private static void UpdateStepDescription()
        {
            // Values outside 1 to 11, such as 0 or 12, match no case and keep the old description.
            // A new step needs TOTAL_STEPS, a case here and a resource string.
            switch (_currentStep)
            {
                case 1:
                    StepDescription = Language.Properties.Resources.DeviceUpdateStep01;
                    break;
                case 2:
                    StepDescription = Language.Properties.Resources.DeviceUpdateStep02;
                    break;
                case 3:
                    StepDescription = Language.Properties.Resources.DeviceUpdateStep03;
                    break;
                case 4:
                    StepDescription = Language.Properties.Resources.DeviceUpdateStep04;
                    break;
                case 5:
                    StepDescription = Language.Properties.Resources.DeviceUpdateStep05;
                    break;
                case 6:
                    StepDescription = Language.Properties.Resources.DeviceUpdateStep06;
                    break;
                case 7:
                    StepDescription = Language.Properties.Resources.DeviceUpdateStep07;
                    break;
                case 8:
                    StepDescription = Language.Properties.Resources.DeviceUpdateStep08;
                    break;
                case 9:
                    StepDescription = Language.Properties.Resources.DeviceUpdateStep09;
                    break;
                case 10:
                    StepDescription = Language.Properties.Resources.DeviceUpdateStep10;
                    break;
                case 11:
                    StepDescription = Language.Properties.Resources.DeviceUpdateStep11;
                    break;
            }
        }

        /// <summary>
        /// Occurs when the value of the <see cref="CurrentStep"/> property is changed.
        /// </summary>
        /// <seealso cref="CurrentStep"/>
        public static event EventHandler CurrentStepChanged = delegate { };

        #endregion

        #region StepDescription

        /// <summary>
        /// Gets a description of the current upgrade step.
        /// </summary>
        public static string StepDescription
        {
            get { return _stepDescription; }
            set
            {
                // The string compare is by value, so two steps with identical resource text raise
                // no StepDescriptionChanged.
                if (_stepDescription != value)
                {
                    _stepDescription = value;
                    StepDescriptionChanged(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the value of the <see cref="StepDescription"/> property is changed.
        /// </summary>
        /// <seealso cref="StepDescription"/>
        public static event EventHandler StepDescriptionChanged = delegate { };

        #endregion
    }
}
