/*
 * Code-behind for an error list item user control; its constructor only calls InitializeComponent
 * to load the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML.ErrorViews
{
    /// <summary>
    /// Interaction logic for ErrorListItemView.xaml
    /// </summary>
    public partial class ErrorListItemView : UserControl
    {
        public ErrorListItemView()
        {
            InitializeComponent();
        }
    }
}
