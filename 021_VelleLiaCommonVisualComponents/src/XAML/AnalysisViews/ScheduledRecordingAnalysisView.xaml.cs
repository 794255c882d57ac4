using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML.AnalysisViews
{
    /// <summary>
    /// Interaction logic for ScheduledRecordingAnalysisView.xaml
    /// </summary>
    public partial class ScheduledRecordingAnalysisView : UserControl
    {
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        public ScheduledRecordingAnalysisView()
        {
            // Loads ScheduledRecordingAnalysisView.xaml. This view has no further code-behind
            // logic.
            InitializeComponent();
        }
    }
}
