/*
 * Code-behind whose constructor builds the error view from its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML.ErrorViews
{
	public partial class ErrorView : UserControl
	{
		public ErrorView()
		{
			this.InitializeComponent();
		}
	}
}
