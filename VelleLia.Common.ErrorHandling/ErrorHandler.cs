/*
 * Centralizes error reporting. HandleError formats a timestamped message and writes it to debug
 * output. It can also send the message to the default logger, queue an ApplicationError in
 * ErrorState for display, and end the process. ErrorState keeps a static observable list of
 * pending errors. Each error added to it is hooked to its Acknowledged event and announced through
 * NewError, and acknowledging the error removes it again, so the head of the list is the error to
 * show next. Error supplies the acknowledgement flag and event shared by the concrete error types.
 */
using Quavono.Logging;
using System;
using System.Diagnostics;
using System.Linq;

namespace VelleLia.Common.ErrorHandling
{
	public static class ErrorHandler
  {
    #region local variables

    /// <summary>
    /// Fetched once, when the class is first used; both HandleError overloads write through it when
    /// printToLog is true.
    /// </summary>
    private static readonly ILogger _logger = LoggerManager.GetLogger("default");

    private static readonly string DETAILED_MESSAGE_FORMAT_NO_EXCEPTION = "[{0}] {1}: {2}";

    /// <summary>
    /// Extends the short format with the exception message and the stack trace, each on its own
    /// indented line. For function "Load" and description "file missing", the output starts "[time]
    /// Load: file missing" and is followed by those two lines. Arguments are inserted verbatim, so
    /// braces inside a description do not disturb formatting.
    /// </summary>
    private static readonly string DETAILED_MESSAGE_FORMAT = DETAILED_MESSAGE_FORMAT_NO_EXCEPTION + "\n {3}"
                                                               + "\n {4}";

    #endregion

    #region public functions

    /// <summary>
    /// Centralized Error Handler Function
    /// </summary>
    /// <param name="e">The exception that caused this error</param>
    /// <param name="functionName">The function in which the error occured</param>
    /// <param name="description">Message string containing a further explanation</param>
    /// <param name="printToLog">wether the error name and message string should be printed to LogFile</param>
    /// <param name="terminate">if true the Application calls Environment.Exit()</param>
    public static void HandleError(
        Exception e, string functionName, string description = "", bool printToLog = true, bool showInUI = false, bool terminate = false)
    {
      // e must not be null, since its Message and StackTrace are read here; the time is the local
      // DateTime.Now in its default string form.
      string message = String.Format(DETAILED_MESSAGE_FORMAT, DateTime.Now, functionName, description, e.Message, e.StackTrace);

      Debug.WriteLine(message);

      if (printToLog)
        _logger.Error(message);

      // The UI entry gets an empty caption and only the description; subscribers learn of it
      // through ErrorState.NewError, which is raised during this Add.
      if (showInUI)
        ErrorState.Errors.Add(new ApplicationError(String.Empty, description));

      // Runs last, so the debug, log and UI steps above have already happened; the process exits
      // with code -1 and the method does not return.
      if (terminate)
        Environment.Exit(-1);
    }

    /// <summary>
    /// Centralized Error Handler Function without Exception
    /// </summary>
    /// <param name="functionName">The function in which the error occured</param>
    /// <param name="description">Message string containing a further explanation</param>
    /// <param name="printToLog">wether the error name and message string should be printed to LogFile</param>
    /// <param name="terminate">if true the Application calls Environment.Exit()</param>
    public static void HandleError(string functionName, string description, bool printToLog = true, bool showInUI = false, bool terminate = false)
    {
      // Same steps as the overload above, but only the timestamp, function name and description go
      // into the message.
      string message = String.Format(DETAILED_MESSAGE_FORMAT_NO_EXCEPTION, DateTime.Now, functionName, description);

      Debug.WriteLine(message);

      if (printToLog)
        _logger.Error(message);

      if (showInUI)
        ErrorState.Errors.Add(new ApplicationError(String.Empty, description));

      if (terminate)
        Environment.Exit(-1);
    }

    #endregion
  }

  /// <summary>
  /// Carries the error that was just added to ErrorState.Errors when NewError fires.
  /// </summary>
  public class NewErrorEventArgs : EventArgs
  {
    IError _newError;

    public NewErrorEventArgs(IError error)
    {
      NewError = error;
    }

    public IError NewError
    {
      get { return _newError; }
      private set { _newError = value; }
    }
  }

  public static class ErrorState
  {
    #region ObservableProperty

    /// <summary>
    /// Starts with an empty handler, so it can be invoked without a null check even when nobody has
    /// subscribed.
    /// </summary>
    private static EventHandler<NewErrorEventArgs> _newError = (s, e) => { };

    public static event EventHandler<NewErrorEventArgs> NewError
    {
      add { _newError += value; }
      remove { _newError -= value; }
    }

    private static System.Collections.ObjectModel.ObservableCollection<IError> _errors;

    public static System.Collections.ObjectModel.ObservableCollection<IError> Errors
    {
      get { return _errors; }
      private set { _errors = value; }
    }

    #endregion

    #region Public Members

    /// <summary>
    /// Getter function returning the current error to display.
    /// Must be refreshed on Sender == CurrentError within event OnErrorAcknowledged
    /// </summary>
    public static IError CurrentError
    {
      get
      {
        // Errors are appended by Add, so this is the oldest error not yet acknowledged, or null
        // when the list is empty.
        return Errors.Count > 0 ? Errors.First() : null;
      }
    }

    #endregion

    #region Initializer

    // Explicit static constructor to tell C# compiler
    // not to mark type as beforefieldinit
    static ErrorState()
    {
      // Created and hooked here, so every later Add passes through OnErrorsCollectionChanged.
      Errors = new System.Collections.ObjectModel.ObservableCollection<IError>();
      Errors.CollectionChanged += OnErrorsCollectionChanged;
    }

    static private void OnErrorsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // Only additions are handled; removals, replacements and resets neither subscribe to the
      // error nor raise NewError.
      if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
      {
        foreach (IError newItem in e.NewItems)
        {
          newItem.Acknowledged += OnErrorAcknowledged;
          // Raised once per added item, with a null sender, after the acknowledgement hook is
          // attached.
          _newError(null, new NewErrorEventArgs(newItem));
        }
      }
    }

    #endregion

    #region Event Handler

    static private void OnErrorAcknowledged(object sender, EventArgs e)
    {
      // Acknowledge passes the error itself as sender, so this removes it and CurrentError moves
      // on to the next one. If the same error was added twice, it is subscribed twice, so one
      // acknowledgement runs this twice and removes both entries.
      Errors.Remove(sender as IError);
    }

    #endregion

  }

  #region Error Classes

  public class Error
  {
    #region ObservableProperty

    /// <summary>
    /// Starts as an empty handler, so Acknowledge can invoke it when there are no subscribers.
    /// </summary>
    private EventHandler _acknowledged = (s, e) => { };

    public event EventHandler Acknowledged
    {
      add { _acknowledged += value; }
      remove { _acknowledged -= value; }
    }

    private bool _isAcknowledged;

  
    public bool IsAcknowledged
    {
      get { return _isAcknowledged; }
      private set { _isAcknowledged = value; }
    }

    #endregion

    #region Initializer

    public Error()
    {
      IsAcknowledged = false;
    }

    #endregion

    public void Acknowledge()
    {
      // The flag is set before the event fires, so handlers, including ErrorState's removal,
      // already see IsAcknowledged as true; calling this again raises the event again.
      IsAcknowledged = true;
      _acknowledged(this, EventArgs.Empty);
    }
  }

  public class ApplicationError : Error, IError
  {
    #region ObservableProperty

    private string _caption;

    private string _description;

  

    private Exception _exception;

    #endregion

    #region IError implementation

  

    public string Caption
    {
      get { return _caption; }
      private set { _caption = value; }
    }

   
    public string Description
    {
      get { return _description; }
      private set { _description = value; }
    }


    public Exception Exception
    {
      get { return _exception; }
      private set { _exception = value; }
    }


    #endregion

    /// <summary>
    /// The exception is optional and stays null when omitted; HandleError creates these with an
    /// empty caption.
    /// </summary>
    public ApplicationError(string caption, string description, Exception exception = null) : base()
    {
      Caption = caption;
      Description = description;
      Exception = exception;
    }
  }

  public class DeviceError : Error, IError
  {
    #region ObservableProperty

    private string _caption;

    private string _description;

    private string _function;

    #endregion

    #region IError implementation

 

    public string Caption
    {
      get { return _caption; }
      private set { _caption = value; }
    }

   

    public string Description
    {
      get { return _description; }
      private set { _description = value; }
    }

   

    public string Function
    {
      get { return _function; }
      private set { _function = value; }
    }


    #endregion

    #region Initializer

    /// <summary>
    /// Carries a function string where ApplicationError carries an exception.
    /// </summary>
    public DeviceError(string caption, string description, string function)
      : base()
    {
      Caption = caption;
      Description = description;
      Function = function;
    }

    #endregion
  }

  #endregion
}
