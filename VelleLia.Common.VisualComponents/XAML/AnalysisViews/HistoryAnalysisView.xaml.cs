/*
 * User control for history analysis that, after its XAML has been loaded, hands its chart and
 * control panel to ChartConnector.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Charts;
using Microsoft.Win32;


using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model;
using VelleLia.Common.Model.Conversion;
using VelleLia.Common.Model.Files;
using System.Windows.Controls.Primitives;

namespace VelleLia.Common.VisualComponents.XAML.AnalysisViews
{
    /// <summary>
    /// Interaktionslogik für HistoryAnalysisView.xaml
    /// </summary>
    public partial class HistoryAnalysisView : UserControl
    {
        #region Public Methods

        public HistoryAnalysisView()
        {
            InitializeComponent();
            // This must come after InitializeComponent, because that call creates the _chart and
            // _controlPanel elements passed here.
            ChartConnector.Connect(this, _chart, _controlPanel);
        }

        #endregion
    }
}
