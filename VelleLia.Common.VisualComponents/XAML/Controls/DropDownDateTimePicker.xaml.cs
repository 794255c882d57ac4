/*
 * A drop-down date and time picker. A toggle button opens and closes a popup, and the OK button
 * closes it. The selected, start and end date-times are dependency properties, so they can be
 * bound. The DateTimeSelectionChanged event forwards its handlers to the inner picker's routed
 * event instead of raising its own.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

#endregion

namespace VelleLia.Common.VisualComponents.XAML.Controls
{
  /// <summary>
  /// Interaction logic for DropDownDateTimePicker.xaml
  /// </summary>
  public partial class DropDownDateTimePicker : UserControl
  {
    /// <summary>
    /// With null metadata, each of these properties defaults to default(DateTime) and has no change
    /// callback.
    /// </summary>
    public static readonly DependencyProperty SelectedDateTimeProperty =
      DependencyProperty.Register("SelectedDateTime", typeof(DateTime), typeof(DropDownDateTimePicker), null);

    public static readonly DependencyProperty CalenderStartDateTimeProperty =
      DependencyProperty.Register("CalenderStartDateTime", typeof(DateTime), typeof(DropDownDateTimePicker), null);

    public static readonly DependencyProperty CalenderEndDateTimeProperty =
      DependencyProperty.Register("CalenderEndDateTime", typeof(DateTime), typeof(DropDownDateTimePicker), null);

    /// <summary>
    /// Registered as a bubbling event. The public DateTimeSelectionChanged accessor below attaches
    /// handlers to DateTimePicker's event instead.
    /// </summary>
    public static readonly RoutedEvent DateTimeSelectionChangedEvent =
        EventManager.RegisterRoutedEvent("DateTimeSelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownDateTimePicker));

    public DropDownDateTimePicker()
    {
      InitializeComponent();
    }

    #region Methods

    void OnDateTimeSelectionChangedInternal(object sender, RoutedEventArgs e)
    {
    }

    void OnDropDownButtonClick(object sender, RoutedEventArgs e)
    {
      // Toggling lets the same button both open and close the popup.
      popupSelection.IsOpen = !popupSelection.IsOpen;
    }

    void OnOkClick(object sender, RoutedEventArgs e)
    {
      popupSelection.IsOpen = false;
    }

    #endregion

    #region Properties

    public DateTime SelectedDateTime
    {
      get { return (DateTime)GetValue(SelectedDateTimeProperty); }
      set { SetValue(SelectedDateTimeProperty, value); }
    }

    public DateTime CalenderStartDateTime
    {
      get { return (DateTime)GetValue(CalenderStartDateTimeProperty); }
      set { SetValue(CalenderStartDateTimeProperty, value); }
    }

    public DateTime CalenderEndDateTime
    {
      get { return (DateTime)GetValue(CalenderEndDateTimeProperty); }
      set { SetValue(CalenderEndDateTimeProperty, value); }
    }

    #endregion

    /// <summary>
    /// Handlers are added to the inner dtpDateTimePicker, so they receive that control's routed
    /// event.
    /// </summary>
    public event RoutedEventHandler DateTimeSelectionChanged
    {
      add { dtpDateTimePicker.AddHandler(DateTimePicker.DateTimeSelectionChangedEvent, value); }
      remove { dtpDateTimePicker.RemoveHandler(DateTimePicker.DateTimeSelectionChangedEvent, value); }
    }

    void OnPopupClosed(object sender, EventArgs e)
    {
      // Unchecks the toggle whenever the popup closes, including after OK, so the button's look
      // matches the closed popup.
      btnDropDown.IsChecked = false;
    }

    void OnPopupOpen(object sender, EventArgs e)
    {

    }
  }
}
