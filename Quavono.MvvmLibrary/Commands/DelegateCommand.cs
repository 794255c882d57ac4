using System;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;

namespace Quavono.MvvmLibrary.Commands
{
    /// <summary>
    /// ICommand that calls the given delegates. CanExecuteChanged is raised only through
    /// RaiseCanExecuteChanged, which may be called from any thread.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// Dispatcher of the thread that created the command (null if that thread has none);
        /// CanExecuteChanged is raised on it, since the bound controls live there.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// A null canExecute means the command can always execute.
        /// </summary>
        public DelegateCommand(Action<object> execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
            // FromThread does not create a dispatcher for a thread that has none.
            _dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        /// <summary>
        /// Tells the bound controls to query CanExecute again. From another thread the event is
        /// posted to the creating thread's dispatcher.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (_dispatcher != null && !_dispatcher.CheckAccess())
            {
                _dispatcher.BeginInvoke(new Action(OnCanExecuteChanged));
                return;
            }
            OnCanExecuteChanged();
        }

        private void OnCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
