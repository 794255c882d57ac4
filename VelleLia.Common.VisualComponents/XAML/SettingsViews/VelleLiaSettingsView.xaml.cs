using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML.SettingsViews
{
    /// <summary>
    /// Interaction logic for VelleLiaSettingsView.xaml
    /// </summary>
    public partial class VelleLiaSettingsView : UserControl
    {
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        public VelleLiaSettingsView()
        {
            // Loads VelleLiaSettingsView.xaml. This view has no further code-behind logic.
            InitializeComponent();
        }
    }
}
