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
            // Loads ScheduledRecordingAnalysisView.xaml; the chart is connected after it.
            InitializeComponent();
            ChartConnector.Connect(this, _chart, _controlPanel);
        }
    }
}
