/*
 * Code-behind whose constructor builds the new recording view from its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML
{
	public partial class NewRecordingView : UserControl
	{
		public NewRecordingView()
		{
			this.InitializeComponent();
		}
	}
}
