using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using VelleLia.Common.VisualComponents.Accessories;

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
      // The default state raises no change, so its visual state is entered once loaded.
      Loaded += (sender, e) => GoToEncoderState(false);
    }

    /// <summary>
    /// Each state has the visual state of the same name; a value without one keeps the current
    /// visual state.
    /// </summary>
    public static readonly DependencyProperty EncoderStateProperty = DependencyProperty.Register("EncoderState", typeof(EncoderState), typeof(EncoderStateControl),
        new UIPropertyMetadata(EncoderState.Offline, OnEncoderStateChanged));

    public EncoderState EncoderState
    {
      get { return (EncoderState)GetValue(EncoderStateProperty); }
      set { SetValue(EncoderStateProperty, value); }
    }

    private static void OnEncoderStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as EncoderStateControl).GoToEncoderState(true);
    }

    private void GoToEncoderState(bool useTransitions)
    {
      VisualStateManager.GoToState(this, EncoderState.ToString(), useTransitions);
    }
  }
}
