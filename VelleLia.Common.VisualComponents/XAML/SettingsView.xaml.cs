/*
 * Code-behind for the settings view. Its only work is loading the XAML layout in the constructor.
 */
#region Using directives

using System.Windows;
using System.Windows.Controls;
using VelleLia.Common.VisualComponents.ViewModels.Settings;

#endregion

namespace VelleLia.Common.VisualComponents.XAML
{
  /// <summary>
  /// Interaction logic for SettingsView.xaml
  /// </summary>
  public partial class SettingsView : UserControl
  {
    #region Constructors

    public SettingsView()
      : base()
    {
      InitializeComponent();
    }

    #endregion
  }
}
