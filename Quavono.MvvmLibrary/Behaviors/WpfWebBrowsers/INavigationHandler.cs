namespace Quavono.MvvmLibrary.Behaviors.WpfWebBrowsers
{
    /// <summary>
    /// Handler contract for the web browser behavior.
    /// </summary>
    public interface INavigationHandler
    {
        /// <summary>
        /// Creates the error report zip.
        /// </summary>
        void CreateErrorReportZip();
    }
}
