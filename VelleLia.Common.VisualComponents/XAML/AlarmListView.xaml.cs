/*
 * Code-behind whose constructor builds the alarm list control from its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML
{
	public partial class AlarmListView : UserControl
	{
		public AlarmListView()
		{
			this.InitializeComponent();
		}
	}
}
