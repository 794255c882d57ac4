/*
 * Code-behind for a recording list item user control; its constructor only calls
 * InitializeComponent to load the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML
{
    /// <summary>
    /// Interaction logic for RecordingListItemView.xaml
    /// </summary>
    public partial class RecordingListItemView : UserControl
    {
        public RecordingListItemView()
        {
            InitializeComponent();
        }
    }
}
