/*
 * Code-behind for a user control that only loads its XAML-defined content in the constructor and
 * holds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using VelleLia.Common.VisualComponents.ViewModels;

namespace VelleLia.Common.VisualComponents.XAML
{
    /// <summary>
    /// Interaction logic for HelpViewConnection.xaml
    /// </summary>
    public partial class HelpViewConnection : UserControl
    {
        public HelpViewConnection()
        {
            InitializeComponent();
        }
    }
}
