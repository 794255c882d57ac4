/*
 * Code-behind for the alarm overview view: expanding its expander clears the view model's selected
 * alarm, then collapses the expander again straight away.
 */
namespace VelleLia.Common.VisualComponents.XAML
{
    /// <summary>
    /// Interaktionslogik für AlarmOverviewView.xaml
    /// </summary>
    public partial class AlarmOverviewView
    {
        #region Constructors

        public AlarmOverviewView()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Methods and command responses

        private void AlarmDetailsView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void Expander_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.DataContext as VelleLia.Common.VisualComponents.ViewModels.AlarmOverviewViewModel).SelectedAlarm = null;
            // Undoing the expansion here turns each click on the expander into a reset of the
            // selected alarm rather than an open panel.
            this.Expander.IsExpanded = false;
        }

        #endregion
    }
}
