using VelleLia.AdsDiagnostics.Core.Sessions;

namespace VelleLia.Common.VisualComponents.ViewModels.SignalValues
{
    /// <summary>
    /// Value group whose raw and displayed values both have type T.
    /// </summary>
    public class DefaultValueGroupViewModel<T> : BasicValueGroupViewModel<T, T>
    {
        public DefaultValueGroupViewModel(OfflineValueGroup<T> v) : base(v)
        {
        }
    }
}
