using System.Windows.Controls;
using System.Windows.Navigation;
using Quavono.MvvmLibrary.Behaviors.WpfWebBrowsers;

namespace VelleLia.Common.VisualComponents.XAML
{
    /// <summary>
    /// This class handles the general view content designed in the xml
    /// </summary>
    public partial class HelpViewGeneral : UserControl
    {
        /// <summary>
        /// Main constructor for this object
        /// </summary>
        public HelpViewGeneral()
        {
            // Loads the XAML-declared content; must run before any element is used.
            InitializeComponent();
        }

        /// <summary>
        /// A help page link whose address ends in "CreateErrorReportZip" is not followed: it
        /// creates the error report through the view model's INavigationHandler.
        /// </summary>
        private void OnBrowserNavigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && e.Uri.OriginalString.EndsWith("CreateErrorReportZip"))
            {
                e.Cancel = true;
                (DataContext as INavigationHandler).CreateErrorReportZip();
            }
        }
    }
}
