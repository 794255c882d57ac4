/*
 * Code-behind for a user control whose content and behaviour come entirely from its XAML.
 */
namespace VelleLia.Common.VisualComponents.XAML
{
    using System.Windows.Controls;

    public partial class WarningLevelsConfigurationView : UserControl
    {
        #region Constructors and Destructors

        public WarningLevelsConfigurationView()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
