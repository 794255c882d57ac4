using System;
using System.ComponentModel;
using VelleLia.Common.Model.SignalValues;
using VelleLia.Common.VisualComponents.Accessories;

namespace VelleLia.Common.VisualComponents.ViewModels.SignalValues
{
    /// <summary>
    /// Signal value view model whose value can be edited. The edit is held in EditedValue until
    /// the owner sends it; the signal itself is not changed here.
    /// </summary>
    public class EditableSignalValueViewModel<T> : SignalValueViewModel<T>, IEditableSignalViewModel
    {
        /// <summary>
        /// A T when the input was valid, null for no value, or the rejected input.
        /// </summary>
        protected object _editedValue;
        private bool _editMode;

        public EditableSignalValueViewModel(SignalValue<T> signalValue)
            : base(signalValue)
        {
        }

        public EditableSignalValueViewModel(T value)
            : base(value)
        {
        }

        public event EventHandler ValueEdited;

        public bool EditMode
        {
            get { return _editMode; }
        }

        /// <summary>
        /// Switches edit mode. An error of an earlier edit is dropped.
        /// </summary>
        public virtual void SetEditMode(bool editMode)
        {
            ClearError("EditedValue");
            _editMode = editMode;
            RaisePropertyChanged("EditMode");
        }

        /// <summary>
        /// Accepts a T, null, or text. Empty text means no value (null); other text is converted
        /// to T, and text that does not convert is kept with an error on EditedValue.
        /// </summary>
        public object EditedValue
        {
            get { return _editedValue; }
            set
            {
                ClearError("EditedValue");
                string text = value as string;
                if (value == null || value is T)
                {
                    _editedValue = value;
                }
                else if (text != null && text.Trim().Length == 0)
                {
                    _editedValue = null;
                }
                else
                {
                    if (text == null)
                        text = value.ToString();
                    try
                    {
                        _editedValue = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(text.Trim());
                    }
                    catch (Exception)
                    {
                        _editedValue = value;
                        AddError("EditedValue", string.Format("'{0}' is not a valid value", text));
                    }
                }
                RaisePropertyChanged("EditedValue");

                if (ValueEdited != null)
                    ValueEdited(this, new ValueEditedEventArgs<object>(_editedValue));
            }
        }
    }
}
