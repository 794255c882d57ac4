/*
 * Code-behind for the scheduled recordings view. It has no logic of its own beyond loading its
 * XAML layout in the constructor.
 */
#region Using directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VelleLia.Common.VisualComponents.ViewModels.Accessories;

#endregion

namespace VelleLia.Common.VisualComponents.XAML
{
  /// <summary>
  /// Interaction logic for ScheduledRecordingsView.xaml
  /// </summary>
  public partial class ScheduledRecordingsView : UserControl
  {
    public ScheduledRecordingsView()
      : base()
    {
      InitializeComponent();
    }
  }
}
