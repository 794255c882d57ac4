/*
 * Code-behind whose constructor builds the parameter data view from its markup.
 */
using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML
{
	public partial class ParameterDataView : UserControl
    {
        public ParameterDataView()
        {
            this.InitializeComponent();
        }
    }
}
