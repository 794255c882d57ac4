// Stand-in for DevExpress.Xpf.Charts.ChartControl: a plain control that renders no chart; it only
// lets views declare the element.
using System.Windows.Controls;

namespace DevExpress.Xpf.Charts
{
    /// <summary>
    /// Chart element placeholder; draws only what a plain Control draws.
    /// </summary>
    public class ChartControl : Control
    {
    }
}
