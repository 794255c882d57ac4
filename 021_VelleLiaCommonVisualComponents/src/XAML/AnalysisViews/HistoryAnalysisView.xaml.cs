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
using Quavono.MvvmLibrary.Behaviors.Charts.DevExpress.Zoom;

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
            // Creates the combo boxes and chart declared in the XAML; named elements stay null
            // until this call.
            InitializeComponent();
        }

        #endregion

        #region Chart

        /// <summary>
        /// The X axis of _chart. The charts stand-in has no diagram of its own, so the view holds
        /// the axis that it hands to the view model.
        /// </summary>
        private readonly Axis2D _axisX = new Axis2D();

        /// <summary>
        /// Connects the view model (the zoom controller) to the control panel and hands it the
        /// chart axis, which it needs before any data is charted.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IZoomController zoomController = DataContext as IZoomController;
            if (zoomController == null)
                return;

            zoomController.ZoomEnabledChanged += (s, a) => _controlPanel.EnableZoom = zoomController.ZoomEnabled;
            zoomController.PanEnabledChanged += (s, a) => _controlPanel.EnablePan = zoomController.PanEnabled;
            zoomController.NavigationControlsVisibleChanged += (s, a) =>
            {
                if (zoomController.NavigationControlsVisible)
                    _controlPanel.Show();
                else
                    _controlPanel.Hide();
            };
            zoomController.AxisRangeChanged(_axisX);
        }

        /// <summary>
        /// The axis width sets how many points the view model charts.
        /// </summary>
        private void OnChartSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _axisX.ActualWidth = _chart.ActualWidth;
            (DataContext as IZoomController).AxisRangeChanged(_axisX);
        }

        private void OnResetView(object sender, System.EventArgs e)
        {
            (DataContext as IZoomController).ResetAxisRange();
        }

        #endregion
    }
}
