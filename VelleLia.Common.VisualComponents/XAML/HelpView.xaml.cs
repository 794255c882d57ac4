#region Using directives

using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using VelleLia.Common.VisualComponents.ViewModels;

#endregion

namespace VelleLia.Common.VisualComponents.XAML
{
  /// <summary>
  /// Interaction logic for HelpView.xaml
  /// </summary>
  public partial class HelpView : UserControl
  {
    public HelpView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Only writes the target address to the debug output. Navigation is never cancelled here.
    /// </summary>
    private void WebBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
    {
      System.Diagnostics.Debug.WriteLine(e.Uri);
    }

    private void HelpTabs_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
    {
      // Cancel request to not scroll content to top when switching tabs.
      e.Handled = true;
    }
  }
}
