/*
 * Code-behind for a user control whose content comes entirely from its XAML; it only loads that
 * markup.
 */
using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML.AnalysisViews
{
    /// <summary>
    /// Interaction logic for RecordingSlotsView.xaml
    /// </summary>
    public partial class RecordingSlotsView : UserControl
    {
        public RecordingSlotsView()
        {
            InitializeComponent();
        }
    }
}
