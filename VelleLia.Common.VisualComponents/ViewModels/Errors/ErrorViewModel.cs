/*
 * Shows the global ErrorState's current error to a view through a description, a visibility and an
 * acknowledge command. Outside design mode it subscribes to ErrorState.NewError. On each new
 * error, and after an acknowledgement, it re-raises change notifications so both properties are
 * read again from ErrorState.
 */
using Quavono.MvvmLibrary.Commands;
using Quavono.MvvmLibrary.ViewModels;
using VelleLia.Common.ErrorHandling;
using System.Windows;

namespace VelleLia.Common.VisualComponents.ViewModels.Errors
{
    public class ErrorViewModel : ViewModelBase
    {
        public ErrorViewModel()
            : base()
        {
            // The designer does not subscribe to the static error event.
            if (!IsInDesignMode)
            {
                ErrorState.NewError += OnNewError;
            }
        }

        private void OnNewError(object sender, NewErrorEventArgs e)
        {
            //Raise events
            RaisePropertyChanged("ErrorDescription");
            RaisePropertyChanged("ErrorVisibility");
        }

        public string ErrorDescription
        {
            get
            {
                // A null current error means no error is pending, so the description is empty.
                return ErrorState.CurrentError != null ? ErrorState.CurrentError.Description : string.Empty;
            }
        }

        public Visibility ErrorVisibility
        {
            get
            {
                // Hidden rather than Collapsed, so the error area keeps its layout space when no
                // error is shown.
                return ErrorState.CurrentError != null ? Visibility.Visible : Visibility.Hidden;
            }
        }

        #region Acknowledge error command

        private DelegateCommand _acknowledgeErrorCommand;

        public DelegateCommand AcknowledgeErrorCommand
        {
            get
            {
                if (_acknowledgeErrorCommand == null)
                {
                    // Created lazily on first access and then reused.
                    _acknowledgeErrorCommand = new DelegateCommand(AcknowledgeError, CanAcknowledgeError);
                }
                return _acknowledgeErrorCommand;
            }
        }

        private void AcknowledgeError(object notUsed)
        {
            // Both properties are recomputed from whatever ErrorState reports after the
            // acknowledgement.
            ErrorState.CurrentError.Acknowledge();

            //Raise events
            RaisePropertyChanged("ErrorDescription");
            RaisePropertyChanged("ErrorVisibility");
        }

        private bool CanAcknowledgeError()
        {
            return true;
        }

        #endregion

    }
}
