// Stand-in for DevExpress.Xpf.Charts (not available from any package registry): maps the chart
// XML namespace used in XAML to the stand-in types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/charts", "DevExpress.Xpf.Charts")]
