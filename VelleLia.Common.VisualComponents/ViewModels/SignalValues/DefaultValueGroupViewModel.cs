/*
 * Value group view model whose two constructors pass a live or an offline value group straight to
 * the base class, with T used for both type arguments.
 */
using VelleLia.AdsDiagnostics.Core.Sessions;
using VelleLia.Common.Model.SignalValues.Groups;

namespace VelleLia.Common.VisualComponents.ViewModels.SignalValues
{
    public class DefaultValueGroupViewModel<T> : BasicValueGroupViewModel<T, T>
    {
        public DefaultValueGroupViewModel(DefaultValueGroup<T> valueGroup) : base(valueGroup)
        {
        }

        public DefaultValueGroupViewModel(OfflineValueGroup<T> offlineValueGroup) : base(offlineValueGroup)
        {
        }
    }
}
