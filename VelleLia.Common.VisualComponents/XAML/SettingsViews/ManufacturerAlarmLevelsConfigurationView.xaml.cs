/*
 * Code-behind for a WPF user control that adds no behavior beyond loading its XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML.SettingsViews
{
	/// <summary>
	/// Interaction logic for ManufacturerAlarmLevelsConfigurationView.xaml
	/// </summary>
	public partial class ManufacturerAlarmLevelsConfigurationView : UserControl
	{
		public ManufacturerAlarmLevelsConfigurationView()
		{
			// Builds the control's elements from the XAML; without this call the control would
			// show nothing.
			InitializeComponent();
		}
	}
}
