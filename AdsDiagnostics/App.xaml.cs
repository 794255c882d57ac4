namespace AdsDiagnostics
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;

    using VelleLia.AdsDiagnostics.Core;

    using VelleLia.Common.Communication.Accessories;
    using VelleLia.Common.ErrorHandling;

    using VelleLia.AdsDiagnostics.States;

    /// <summary>
    /// Interaktionslogik für "App.xaml"
    /// </summary>
    public partial class App
    {
        #region Fields

        /// <summary>
        /// The application
        /// </summary>
        private OnlineApplication _application;

        #endregion

        #region Methods

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Application.Startup"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.StartupEventArgs"/> that contains the event data.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // The splash is created after the base call and stays up until the explicit Close
            // below, because autoClose is false.
            base.OnStartup(e);

            // Set the UI thread dispatcher of the shared state
            ApplicationState.UIThreadDispatcher = Dispatcher.CurrentDispatcher;

            var splash = new SplashScreen("Images/ADS_Online_startup.jpg");
            splash.Show(false);

            System.Diagnostics.Debug.WriteLine("[" + DateTime.Now + "] === APPLICATION START ===");

            // Set the default culture info in order to match tag names etc.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;

            // Use software rendering for better performance
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;

            // The handler is registered before the core is created and the address lookup starts,
            // so exceptions they raise on the dispatcher reach it.
            this.DispatcherUnhandledException += this.OnUnhandledException;

            this._application = new OnlineApplication();
            // The core is not started here; it starts only when the lookup reports an address
            // through OnIPFound.
            CommunicationHelper.GetLocalIPAsync(this.OnIPFound);

            // The splash fades out over 500 ms right after the lookup is launched, without waiting
            // for the core to start.
            splash.Close(TimeSpan.FromMilliseconds(500));
        }

        /// <summary>
        /// Called when an unhandled exception is thrown.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event argument.</param>
        private void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ErrorHandler.HandleError(e.Exception, "Unhandled exception", "Unhandled exception in ADS Online. The application will terminate! If this happens again, try reinstalling the application.", true, true, true);
        }

        /// <summary>
        /// Called when the load completed.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnLoadCompleted(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnLoadCompleted(e);
        }

        /// <summary>
        /// Called when the ip was found.
        /// </summary>
        /// <param name="ip">The ip.</param>
        private void OnIPFound(IPAddress ip)
        {
            this._application.Start();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Application.Exit"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.ExitEventArgs"/> that contains the event data.</param>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            // This check covers the case where startup failed before the core was created.
            if (null != this._application)
            {
                this._application.Stop();
            }

            // The helper is stopped after the core and runs whether or not a core exists.
            CommunicationHelper.Stop();
        }

        #endregion
    }
}
