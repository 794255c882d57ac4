using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace VelleLia.Common.VisualComponents.XAML.DeviceViews
{
  /// <summary>
  /// Interaction logic for EncoderStateControl.xaml
  /// </summary>
  public partial class EncoderStateControl : UserControl
  {
    /// <summary>
    /// Status is shown through the visual states Offline, Green, FlashingGreen, FlashingRed and
    /// Red.
    /// </summary>
    public EncoderStateControl()
    {
      this.InitializeComponent();
    }
  }
}
