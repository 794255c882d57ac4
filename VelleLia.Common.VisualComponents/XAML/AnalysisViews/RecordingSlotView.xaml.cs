/*
 * Code-behind for the recording slot view. It has no logic beyond loading the XAML layout in its
 * constructor.
 */
#region Using directives

using System.Windows;
using System.Windows.Controls;
using VelleLia.Common.VisualComponents.ViewModels;

#endregion

namespace VelleLia.Common.VisualComponents.XAML.AnalysisViews
{
  /// <summary>
  /// Interaction logic for RecordingSlotView.xaml
  /// </summary>
  public partial class RecordingSlotView : UserControl
  {
    public RecordingSlotView()
      : base()
    {
      InitializeComponent();
    }
   }
}
