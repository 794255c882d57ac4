using VelleLia.AdsDiagnostics.Core.Sessions;
using VelleLia.Common.Model.SignalValues.Groups;
using VelleLia.Common.VisualComponents.ViewModels.SignalValues;

namespace VelleLia.Common.VisualComponents.ViewModels
{
    /// <summary>
    /// Value group that also exposes Min, Max and Mean; the offline constructor sets all three to
    /// null and they have private setters.
    /// </summary>
    public class ExtendedValueGroupViewModel<T> : DefaultValueGroupViewModel<T>
    {
        public ExtendedValueGroupViewModel(ExtendedValueGroup<T> valueGroup) : base(valueGroup)
        {
            Min = new SignalValueViewModel<T>(valueGroup.Min);
            Max = new SignalValueViewModel<T>(valueGroup.Max);
            Mean = new SignalValueViewModel<T>(valueGroup.Mean);
        }

        public ExtendedValueGroupViewModel(OfflineValueGroup<T> v) : base(v)
        {
            Min = null;
            Max = null;
            Mean = null;
        }

        public SignalValueViewModel<T> Min { get; private set; }

        public SignalValueViewModel<T> Max { get; private set; }

        public SignalValueViewModel<T> Mean { get; private set; }
    }
}
