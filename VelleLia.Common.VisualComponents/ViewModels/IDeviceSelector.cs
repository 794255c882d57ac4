/*
 * Contract for a view model that lists devices as SessionViewModel entries and holds the one
 * currently selected.
 */
using VelleLia.Common.VisualComponents.ViewModels.DeviceSelection;
using System.Collections.ObjectModel;

namespace VelleLia.Common.VisualComponents.ViewModels
{
    public interface IDeviceSelector
    {
        ObservableCollection<SessionViewModel> AvailableDevices { get; }
        SessionViewModel SelectedDevice
        {
            get;
            set;
        }
    }
}
