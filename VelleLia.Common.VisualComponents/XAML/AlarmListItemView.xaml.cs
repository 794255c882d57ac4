using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML
{
    /// <summary>
    /// Interaction logic for AlarmListItemView.xaml
    /// </summary>
    public partial class AlarmListItemView : UserControl
    {
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        public AlarmListItemView()
        {
            // Loads AlarmListItemView.xaml. This view has no further code-behind logic.
            InitializeComponent();
        }
    }
}
