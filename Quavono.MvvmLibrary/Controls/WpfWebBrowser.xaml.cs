using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Quavono.MvvmLibrary.Controls
{
    /// <summary>
    /// Interaction logic for WpfWebBrowser.xaml
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    public partial class WpfWebBrowser : UserControl
    {
        /// <summary>
        /// Occurs when [navigating].
        /// </summary>
        public event EventHandler<NavigatingCancelEventArgs> Navigating;

        /// <summary>
        /// Initializes a new instance of the <see cref="WpfWebBrowser"/> class.
        /// </summary>
        public WpfWebBrowser()
        {
            InitializeComponent();

            // Forwarded so callers can watch or cancel navigation without reaching into the inner
            // browser.
            WebBrowser.Navigating += WebBrowser_Navigating;
        }

        void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // The event has no default handler, so it is raised only when someone subscribes.
            if (Navigating != null)
                Navigating(this, e);
        }

        /// <summary>
        /// Gets the web browser.
        /// </summary>
        /// <value>
        /// The web browser.
        /// </value>
        public WebBrowser WebBrowser { get { return _webBrowser; } }


        /// <summary>
        /// Bindable address; each change is pushed to the inner WebBrowser.
        /// </summary>
        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(WpfWebBrowser), new UIPropertyMetadata(OnSourcePropertyChanged));

        /// <summary>
        /// Runs only when the value changes; setting the same Uri again does not navigate again.
        /// </summary>
        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null new value is passed straight to the inner browser's Source.
            (d as WpfWebBrowser)._webBrowser.Source = (Uri)e.NewValue;
        }        
    }
}
