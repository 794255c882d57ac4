using System.Windows;
using DevExpress.Xpf.Charts;
using Quavono.MvvmLibrary.Behaviors.Charts.DevExpress.ControlPanel;
using Quavono.MvvmLibrary.Behaviors.Charts.DevExpress.Zoom;

namespace VelleLia.Common.VisualComponents.XAML.AnalysisViews
{
    /// <summary>
    /// Connects an analysis view's chart and control panel to its view model (the zoom
    /// controller). The charts stand-in has no diagram of its own, so the X axis that the view
    /// model needs before any data is charted is held here.
    /// </summary>
    internal static class ChartConnector
    {
        public static void Connect(FrameworkElement view, ChartControl chart, ControlPanel controlPanel)
        {
            var axisX = new Axis2D();

            view.DataContextChanged += (s, e) =>
            {
                IZoomController zoomController = view.DataContext as IZoomController;
                if (zoomController == null)
                    return;

                zoomController.ZoomEnabledChanged += (z, a) => controlPanel.EnableZoom = zoomController.ZoomEnabled;
                zoomController.PanEnabledChanged += (z, a) => controlPanel.EnablePan = zoomController.PanEnabled;
                zoomController.NavigationControlsVisibleChanged += (z, a) =>
                {
                    if (zoomController.NavigationControlsVisible)
                        controlPanel.Show();
                    else
                        controlPanel.Hide();
                };
                zoomController.AxisRangeChanged(axisX);
            };

            // The axis width sets how many points the view model charts.
            chart.SizeChanged += (s, e) =>
            {
                axisX.ActualWidth = chart.ActualWidth;
                (view.DataContext as IZoomController).AxisRangeChanged(axisX);
            };

            controlPanel.ResetView += (s, e) => (view.DataContext as IZoomController).ResetAxisRange();
        }
    }
}
