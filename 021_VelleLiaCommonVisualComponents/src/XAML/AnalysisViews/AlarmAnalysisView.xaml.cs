using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Charts;

namespace VelleLia.Common.VisualComponents.XAML.AnalysisViews
{
    public partial class AlarmAnalysisView : UserControl
    {
        /// <summary>
        /// The code-behind only loads the content defined in XAML.
        /// </summary>
        public AlarmAnalysisView()
        {
            this.InitializeComponent();
        }
    }
}
