using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Charts;

namespace VelleLia.Common.VisualComponents.XAML.AnalysisViews
{
    public partial class AlarmAnalysisView : UserControl
    {
        /// <summary>
        /// Loads the content defined in XAML; the code-behind connects its chart.
        /// </summary>
        public AlarmAnalysisView()
        {
            this.InitializeComponent();
            ChartConnector.Connect(this, _chart, _controlPanel);
        }
    }
}
