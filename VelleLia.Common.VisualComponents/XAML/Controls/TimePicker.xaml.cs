/*
 * A WPF control that edits the time of day of its Time dependency property through hour and minute
 * text boxes and increase and decrease buttons. Any change to Time, whether from code, a binding
 * or the control itself, refreshes the boxes and raises the bubbling TimeSelectionChanged routed
 * event. The buttons step whichever box last received focus. Losing focus commits a typed value
 * when it parses and lies in range; otherwise the box is restored.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML.Controls
{
    /// <summary>
    /// Interaction logic for TimePicker.xaml
    /// </summary>
    public partial class TimePicker : UserControl
    {
        public TimePicker()
        {
            InitializeComponent();
            // The hours box is the default target, so the buttons step hours before any box has
            // been focused.
            _focusedTextBox = _txtHours;
        }

        /// <summary>
        /// Runs whenever Time actually changes value; assigning an equal DateTime triggers neither
        /// the box refresh nor the event.
        /// </summary>
        private static void OnTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TimePicker).UpdateTextBoxes();
            (d as TimePicker).RaiseTimeSelectionChangedEvent();
        }

        public System.DateTime Time
        {
            get { return (System.DateTime)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        /// <summary>
        /// No default value is given, so Time starts as default(DateTime).
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register(
                "Time", typeof(System.DateTime), typeof(TimePicker), new UIPropertyMetadata(OnTimePropertyChanged));


        //Create a custom routed event
        public static readonly RoutedEvent TimeSelectionChangedEvent =
            EventManager.RegisterRoutedEvent("TimeSelectionChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(TimePicker));

        //Provide CLR accessors for the event
        public event RoutedEventHandler TimeSelectionChanged
        {
            add { AddHandler(TimeSelectionChangedEvent, value); }
            remove { RemoveHandler(TimeSelectionChangedEvent, value); }
        }

        // This method raises the TimeSelectionChanged event
        private void RaiseTimeSelectionChangedEvent()
        {
            var newEventArgs = new RoutedEventArgs(TimeSelectionChangedEvent, this);
            // The event bubbles, so handlers on ancestor elements receive it too.
            RaiseEvent(newEventArgs);
        }

        private TextBox _focusedTextBox;

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // A sender that is not a TextBox leaves this null, which ModifyFocusedTextBox treats
            // like any box other than hours or minutes.
            _focusedTextBox = sender as TextBox;
        }

        private void OnIncreaseValueClicked(object sender, RoutedEventArgs e)
        {
            ModifyFocusedTextBox(1);
        }

        private void ModifyFocusedTextBox(int modifier)
        {
            // Until a time is set, Time is DateTime.MinValue, before which no step may go: a time on
            // that first day moves a day ahead first (the boxes show no date), so 00:00 minus one
            // hour gives 23:00.
            if (Time < System.DateTime.MinValue.AddDays(1))
                Time = Time.AddDays(1);

            // Steps carry across the date, e.g. 23:00 plus one hour becomes 00:00 on the next day,
            // which the boxes display as 00.
            if (_focusedTextBox == _txtHours)
            {
                Time += System.TimeSpan.FromHours(modifier);
            }
            else if (_focusedTextBox == _txtMinutes)
            {
                Time += System.TimeSpan.FromMinutes(modifier);
            }
            else
            {
                // Any focus other than the hours or minutes box steps seconds.
                Time += System.TimeSpan.FromSeconds(modifier);
            }

            UpdateTextBoxes();
        }

        private void UpdateTextBoxes()
        {
            // Either box can still be null when Time changes before InitializeComponent has
            // created the named parts.
            if(_txtHours!=null)
                _txtHours.Text = Time.Hour.ToString().PadLeft(2, '0');

            if (_txtMinutes != null)
                _txtMinutes.Text = Time.Minute.ToString().PadLeft(2, '0');
        }

        private void OnDecreaseValueClicked(object sender, RoutedEventArgs e)
        {
            ModifyFocusedTextBox(-1);
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox == null) return;

            int value = 0;
            // The date and seconds are kept, and only the hour or minute is replaced; the
            // assignment triggers the change callback, which re-pads the box text.
            if (textBox == _txtHours)
            {
                // Unparsable or out-of-range text is replaced by the current hour without padding,
                // e.g. "25" becomes "7" when Time is 07:30.
                if (!int.TryParse(textBox.Text, out value))
                    textBox.Text = Time.Hour.ToString();
                else if (value >= 0 && value <= 23)
                {
                    // If the typed hour equals the current one, Time does not change, so the box
                    // keeps the text as typed, e.g. "7" instead of "07".
                    Time = new System.DateTime(Time.Year, Time.Month, Time.Day, value, Time.Minute, Time.Second);
                }
                else
                    textBox.Text = Time.Hour.ToString();
            }
            else if (textBox == _txtMinutes)
            {
                if (!int.TryParse(textBox.Text, out value))
                    textBox.Text = Time.Minute.ToString();
                else if (value >= 0 && value <= 59)
                {
                    Time = new System.DateTime(Time.Year, Time.Month, Time.Day, Time.Hour, value, Time.Second);
                }
                else
                    textBox.Text = Time.Minute.ToString();
            }
        }
    }
}
