// Stand-in for DevExpress.Xpf.Charts.ChartControl: a plain control that renders no chart; it lets
// views declare the element and holds the data bound to it.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Charts
{
    /// <summary>
    /// Chart element placeholder; draws only what a plain Control draws.
    /// </summary>
    public class ChartControl : Control
    {
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(object), typeof(ChartControl));

        /// <summary>
        /// The data the chart's series are drawn from; held as given, nothing is drawn.
        /// </summary>
        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
    }
}
