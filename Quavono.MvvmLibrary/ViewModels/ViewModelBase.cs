using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace Quavono.MvvmLibrary.ViewModels
{
    /// <summary>
    /// Base of the view models: property change notification and per-property validation errors,
    /// which bindings read through IDataErrorInfo.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// One message per property; a later AddError for the same property replaces the message.
        /// </summary>
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        private static bool? _isInDesignMode;

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged on the calling thread.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Design mode

        /// <summary>
        /// True when the view model is created by a XAML designer. Evaluated once, on first use.
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                if (!_isInDesignMode.HasValue)
                {
                    try
                    {
                        _isInDesignMode = ReadDesignModeFromFramework();
                    }
                    catch (FileNotFoundException)
                    {
                        // No PresentationFramework (e.g. under Mono): no designer either.
                        _isInDesignMode = false;
                    }
                }
                return _isInDesignMode.Value;
            }
        }

        /// <summary>
        /// Kept in its own method so that PresentationFramework is only loaded when design mode is
        /// first asked for, never when a view model type is loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ReadDesignModeFromFramework()
        {
            return (bool)DependencyPropertyDescriptor
                .FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(System.Windows.FrameworkElement))
                .Metadata.DefaultValue;
        }

        #endregion

        #region Errors

        /// <summary>
        /// Records an error message for a property.
        /// </summary>
        protected void AddError(string propertyName, string error)
        {
            string existing;
            if (_errors.TryGetValue(propertyName, out existing) && existing == error)
                return;

            _errors[propertyName] = error;
            ErrorStateChanged();
        }

        /// <summary>
        /// Removes the error of a property, if it has one.
        /// </summary>
        protected void ClearError(string propertyName)
        {
            if (_errors.Remove(propertyName))
                ErrorStateChanged();
        }

        protected bool ContainsError(string propertyName)
        {
            return _errors.ContainsKey(propertyName);
        }

        /// <summary>
        /// Number of properties that have an error.
        /// </summary>
        public int ErrorCount
        {
            get { return _errors.Count; }
        }

        public bool HasErrors
        {
            get { return _errors.Count > 0; }
        }

        /// <summary>
        /// Called after each change of the recorded errors.
        /// </summary>
        protected virtual void ErrorStateChanged()
        {
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// All error messages, one per line; empty when there is none.
        /// </summary>
        public string Error
        {
            get { return string.Join(Environment.NewLine, _errors.Values); }
        }

        /// <summary>
        /// The error message of a property, or null when it has none.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error;
                return _errors.TryGetValue(columnName, out error) ? error : null;
            }
        }

        #endregion
    }
}
