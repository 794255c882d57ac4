using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML
{
    /// <summary>
    /// Interaction logic for AlarmDetailsView.xaml
    /// </summary>
    public partial class AlarmDetailsView : UserControl
    {
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        public AlarmDetailsView()
        {
            // Loads AlarmDetailsView.xaml. This view has no further code-behind logic.
            InitializeComponent();
        }
    }
}
