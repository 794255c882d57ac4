using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML
{
    /// <summary>
    /// Interaction logic for GeneralSettingsView.xaml
    /// </summary>
    public partial class GeneralSettingsView : UserControl
    {
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        public GeneralSettingsView()
        {
            // Loads GeneralSettingsView.xaml. This view has no further code-behind logic.
            InitializeComponent();
        }
    }
}
