/*
 * Presents an alarm level signal value for display and editing, either live or loaded from saved
 * data. The live constructor subscribes to the value's EnabledChanged event and forwards it as
 * IsEnabled and Visibility change notifications. The offline constructor instead records the saved
 * visibility, which then takes precedence over the live rules in IsConfigured and Visibility.
 * Enable and disable requests go straight to the underlying AlarmLevelSignalValue.
 */
using System;

using System.Windows;

using VelleLia.AdsDiagnostics.Core.Sessions;

using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model.Communication;
using VelleLia.Common.Model.SignalValues;


namespace VelleLia.Common.VisualComponents.ViewModels.SignalValues
{
    public class AlarmLevelSignalValueViewModel<T> : EditableSignalValueViewModel<T>, IAlarmLevelSignalValueViewModel, IEditableSignalViewModel
    {
        /// <summary>
        /// Null for live values; set from the saved data by the offline constructor.
        /// </summary>
        private bool? offlineIsVisible = null;
        /// <summary>
        /// The cast expects the value to be an AlarmLevelSignalValue&lt;T&gt;; IsEnabled,
        /// EnableAlarm and DisableAlarm rely on the same cast.
        /// </summary>
        public AlarmLevelSignalValueViewModel(SignalValue<T> signalValue) :
          base(signalValue)
        {
            
            (signalValue as AlarmLevelSignalValue<T>).EnabledChanged += OnEnabledChanged;
        }

        public AlarmLevelSignalValueViewModel(OfflineValue<T> offlineValue)
            : base(offlineValue.Value)
        {
            offlineIsVisible = offlineValue.IsVisible;
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("IsEnabled");
            RaisePropertyChanged("Visibility");
        }

        public bool IsEnabled
        {
            get { return (_signalValue as AlarmLevelSignalValue<T>).IsEnabled; }
        }
        /// <summary>
        /// Whether the level has its place on a levels screen: a saved level as it was saved, a
        /// live one when it is defined.
        /// </summary>
        public bool IsConfigured
        {
            get { return offlineIsVisible ?? IsDefined; }
        }

        /// <summary>
        /// A saved visibility takes precedence; otherwise the level shows only when it is both
        /// defined and enabled. Hidden keeps its layout space, unlike Collapsed.
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return  (offlineIsVisible.HasValue ? offlineIsVisible.Value : IsDefined && IsEnabled) ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// On entering edit mode, the edit field starts from the current value for an enabled level
        /// and empty for a disabled one.
        /// </summary>
        public override void SetEditMode(bool editMode)
        {
            base.SetEditMode(editMode);

            if (editMode)
            {
               
                if(IsEnabled)
                    _editedValue = Value;
                else
                    _editedValue = null;
                RaisePropertyChanged("EditedValue");
            }
        }

        public void EnableAlarm()
        {
            (_signalValue as AlarmLevelSignalValue<T>).EnableAlarm();
        }

        public void DisableAlarm()
        {
            (_signalValue as AlarmLevelSignalValue<T>).DisableAlarm();
        }

        /// <summary>
        /// Exposes the inherited HasErrors through IEditableSignalViewModel.
        /// </summary>
        bool IEditableSignalViewModel.HasErrors
        {
            get { return HasErrors; }
        }
    }
}
