/*
 * Code-behind for the contact help view. Its constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace VelleLia.Common.VisualComponents.XAML
{
  /// <summary>
  /// Interaction logic for HelpViewContact.xaml
  /// </summary>
  public partial class HelpViewContact : UserControl
  {
    public HelpViewContact()
    {
      InitializeComponent();
    }
  }
}
