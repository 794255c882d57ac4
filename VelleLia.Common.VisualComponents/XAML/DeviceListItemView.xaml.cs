/*
 * Code-behind for the device list item view, whose constructor only loads its XAML layout through
 * InitializeComponent.
 */
namespace VelleLia.Common.VisualComponents.XAML
{
    /// <summary>
    /// Interaktionslogik für DeviceListItemView.xaml
    /// </summary>
    public partial class DeviceListItemView
    {
        #region Constructors

        public DeviceListItemView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
