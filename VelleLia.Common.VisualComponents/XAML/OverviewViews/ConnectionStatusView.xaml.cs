using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML.OverviewViews
{
    /// <summary>
    /// Interaction logic for ConnectionStatusView.xaml
    /// </summary>
    public partial class ConnectionStatusView : UserControl
    {
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        public ConnectionStatusView()
        {
            // Loads ConnectionStatusView.xaml. This view has no further code-behind logic.
            InitializeComponent();
        }
    }
}
