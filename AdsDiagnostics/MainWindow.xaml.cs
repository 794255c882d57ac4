namespace AdsDiagnostics
{
    using System.ComponentModel;

    using VelleLia.Common.Configuration;

    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region Ctors and Dtors

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();

            // These values are set after InitializeComponent, so they override any position or
            // size coming from the markup.
            this.Left = Config.Instance.WindowPositionLeft;
            this.Top = Config.Instance.WindowPositionTop;

            this.Width = Config.Instance.WindowPositionWidth;
            this.Height = Config.Instance.WindowPositionHeight;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Handles the Closing event of the MainWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // RestoreBounds holds the normal-state bounds, so a maximized or minimized window
            // saves its restored size and position, not the screen area.
            Config.Instance.WindowPositionLeft = this.RestoreBounds.Left;
            Config.Instance.WindowPositionTop = this.RestoreBounds.Top;

            Config.Instance.WindowPositionWidth = this.RestoreBounds.Width;
            Config.Instance.WindowPositionHeight = this.RestoreBounds.Height;
        }

        #endregion
    }
}
