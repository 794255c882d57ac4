/*
 * Combines a date picker and a time picker into one DateTime held in the SelectedDateTime
 * dependency property. When the user changes either part, the date's year, month and day are
 * merged with the time's hour and minute, with seconds set to zero, and the result is written to
 * the property. The property's change callback then pushes the value back into both child pickers
 * and raises the bubbling DateTimeSelectionChanged event. After a date is picked, any mouse
 * capture still held inside the date picker is released.
 */
#region using

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

#endregion

namespace VelleLia.Common.VisualComponents.XAML.Controls
{
	/// <summary>
	/// Interaction logic for DateTimePicker.xaml
	/// </summary>
	public partial class DateTimePicker : UserControl
	{
        #region DependencyProperties

        /// <summary>
        /// WPF runs the change callback only when the stored value actually differs, so setting an
        /// equal DateTime neither resyncs the pickers nor raises DateTimeSelectionChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedDateTimeProperty = DependencyProperty.Register("SelectedDateTime", typeof(DateTime), typeof(DateTimePicker),
            new UIPropertyMetadata(OnSelectedDateTimePropertyChanged));

        public static readonly DependencyProperty CalenderStartDateTimeProperty = DependencyProperty.Register("CalenderStartDateTime", typeof(DateTime), typeof(DateTimePicker));

        public static readonly DependencyProperty CalenderEndDateTimeProperty = DependencyProperty.Register("CalenderEndDateTime", typeof(DateTime), typeof(DateTimePicker));

        #endregion

        #region RoutedEvent

        /// <summary>
        /// Bubbling routing lets any ancestor element handle a selection change without a direct
        /// reference to this control.
        /// </summary>
        public static readonly RoutedEvent DateTimeSelectionChangedEvent =
            EventManager.RegisterRoutedEvent("DateTimeSelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DateTimePicker));

        public event RoutedEventHandler DateTimeSelectionChanged
        {
            add { AddHandler(DateTimeSelectionChangedEvent, value); }
            remove { RemoveHandler(DateTimeSelectionChangedEvent, value); }
        }

        #endregion

        public DateTimePicker()
		{
			this.InitializeComponent();
		}

        #region Event Handling

        /// <summary>
        /// The value is updated first, then capture is released, so the new date is stored even if
        /// releasing capture has no effect.
        /// </summary>
        private void OnSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSelectedDateTime();
            ReleaseCalendarMousecapture();
        }

        private void OnTimeSelectionChanged(object sender, RoutedEventArgs e)
        {
            UpdateSelectedDateTime();
        }

        /// <summary>
        /// With no date selected nothing is written, so a time change alone does not alter
        /// SelectedDateTime until a date exists.
        /// </summary>
        private void UpdateSelectedDateTime()
        {
            if (!_datePicker.SelectedDate.HasValue)
                return;

            // Seconds are always zero, so a time of 14:37:52 is stored as 14:37:00. The assignment
            // triggers the property callback, which writes the value back to both pickers; any
            // recomputed equal value raises no further callback.
            SelectedDateTime = new DateTime(
                _datePicker.SelectedDate.Value.Year,
                _datePicker.SelectedDate.Value.Month,
                _datePicker.SelectedDate.Value.Day,
                _timePicker.Time.Hour,
                _timePicker.Time.Minute,
                0);
        }

        /// <summary>
        /// The casts assume the sender is a DateTimePicker, which holds because the property is
        /// registered with this class as owner.
        /// </summary>
        private static void OnSelectedDateTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DateTimePicker)._datePicker.SelectedDate = (DateTime)e.NewValue;
            (d as DateTimePicker)._timePicker.Time = (DateTime)e.NewValue;
            (d as DateTimePicker).RaiseDateTimeSelectionChangedEvent();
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

        #region Hilfsmethoden

        #region Event Methoden
        /// <summary>
        /// Called from the property callback, so it fires once per real change of SelectedDateTime,
        /// whether set by user input, code or a binding.
        /// </summary>
        private void RaiseDateTimeSelectionChangedEvent()
        {
            RoutedEventArgs newEventArgs =
                new RoutedEventArgs(DateTimeSelectionChangedEvent, this);

            RaiseEvent(newEventArgs);
        }
        #endregion

        /// <summary>
        /// Walks the visual tree depth first, following only the first child that holds capture or
        /// contains it. It releases capture at the element that holds it and then stops.
        /// </summary>
        public static void ReleaseChildMousecapture(UIElement element)
        {
            for (int idx = 0; idx < VisualTreeHelper.GetChildrenCount(element); idx++)
            {
                UIElement child = VisualTreeHelper.GetChild(element, idx) as UIElement;
                
                if (child != null)
                {
                    if (child.IsMouseCaptured)
                    {
                        child.ReleaseMouseCapture();
                        return;
                    }
                    else if(child.IsMouseCaptureWithin)
                    {
                        ReleaseChildMousecapture(child);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Releases capture held by the date picker itself or by one of its visual descendants;
        /// when none is held it does nothing.
        /// </summary>
        private void ReleaseCalendarMousecapture()
        {
            if (_datePicker.IsMouseCaptured)
                _datePicker.ReleaseMouseCapture();
            else if (_datePicker.IsMouseCaptureWithin)
                ReleaseChildMousecapture(_datePicker);
        }

        #endregion
	}
}
