using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML
{
    // PATH: .\xaml\HelpViews\HelpViewGeneral.xaml.cs
    /// <summary>
    /// This class handles the general view content designed in the xml
    /// </summary>
    public partial class HelpViewGeneral : UserControl
    {
        /// <summary>
        /// Main constructor for this object
        /// </summary>
        public HelpViewGeneral()
        {
            // Loads the XAML-declared content; must run before any element is used.
            InitializeComponent();
        }
    }
}
