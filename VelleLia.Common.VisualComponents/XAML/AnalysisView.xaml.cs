using System.Windows;
using System.Windows.Controls;
using Quavono.MvvmLibrary.Behaviors.TabControls;
using VelleLia.Common.VisualComponents.XAML.AnalysisViews;

namespace VelleLia.Common.VisualComponents.XAML
{
    /// <summary>
    /// Interaction logic for AnalysisView.xaml
    /// </summary>
    public partial class AnalysisView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Инициализация компонентов
        /// </summary>
        public AnalysisView()
        {
            // Builds the control from XAML: the history, alarm and recordings analysis tabs. The
            // history analysis view is reachable through the historyAnalysisView field.
            InitializeComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// Событие изменение вкладки
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The view model of the selected tab's view is activated, if it wants to be. Selection
            // changes of lists inside the tabs bubble up here too and are skipped.
            if (e.OriginalSource != sender)
                return;

            TabItem selectedTab = (sender as TabControl).SelectedItem as TabItem;
            IActive active = (selectedTab.Content as FrameworkElement).DataContext as IActive;
            if (active != null)
                active.Activate(sender);
        }

        #endregion            
    }
}
