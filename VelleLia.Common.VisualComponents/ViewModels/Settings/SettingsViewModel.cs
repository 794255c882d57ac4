using System.Windows;
using Quavono.MvvmLibrary.ViewModels;
using VelleLia.Common.Configuration;

namespace VelleLia.Common.VisualComponents.ViewModels.Settings
{
    /// <summary>
    /// Viewmodel for the general settings tab.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Gets the visibility of the VelleLia tab.
        /// </summary>
        public Visibility VelleLiaTabVisibility
        {
            get
            {
                // Read from config on every get, and this class raises no change notification for
                // it. Hidden keeps the tab's layout space.
                return Config.Instance.ShowVelleLiaTab
                           ? Visibility.Visible
                           : Visibility.Hidden;
            }
        }
    }
}
