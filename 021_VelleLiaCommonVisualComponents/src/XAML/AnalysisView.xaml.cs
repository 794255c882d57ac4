using System.Windows;
using System.Windows.Controls;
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
            // Builds the control from XAML. Its only content is the history analysis view,
            // reachable through the historyAnalysisView field.
            InitializeComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// Событие изменение вкладки
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        #endregion            
    }
}
