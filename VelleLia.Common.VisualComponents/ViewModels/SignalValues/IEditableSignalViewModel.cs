using VelleLia.Common.Communication.Interfaces;
using System;

namespace VelleLia.Common.VisualComponents.ViewModels.SignalValues
{
    /// <summary>
    /// A signal value view model that can switch into edit mode and report edits to the user.
    /// </summary>
    public interface IEditableSignalViewModel
    {
        ISignal Signal { get; }
        /// <summary>
        /// This is untyped, so the caller must cast it to the signal's value type.
        /// </summary>
        object EditedValue { get; }

        /// <summary>
        /// Is this view model not having any valid value?
        /// </summary>
        bool HasErrors { get; }

        void SetEditMode(bool editMode);
        /// <summary>
        /// Raised when the user changes the edited value.
        /// </summary>
        event EventHandler ValueEdited;
    }
}
