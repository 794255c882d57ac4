/*
 * Code-behind for the remote update user control; its constructor only calls InitializeComponent
 * to load the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML
{
    /// <summary>
    /// Interaction logic for RemoteUpdateView.xaml
    /// </summary>
    public partial class RemoteUpdateView : UserControl
    {
        public RemoteUpdateView()
        {
            InitializeComponent();
        }
    }
}
