/*
 * Code-behind for a WPF user control that shows one alarm parameter with its unit and its customer
 * and manufacturer low and high alarm levels. Each value is a dependency property, and its static
 * change callback copies the new value straight into a named XAML element: text blocks prefixed
 * _tb and text boxes prefixed _txt. Each customer level has both a read-only text block and an
 * edit text box, and which one shows depends on the matching Configured flag and on EditMode. Both
 * the Configured callbacks and the EditMode callback recompute that visibility, so the result is
 * the same whichever property is set last. Manufacturer levels have only a text block, shown or
 * hidden by their own Configured flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelleLia.Common.VisualComponents.XAML
{
    /// <summary>
    /// Interaction logic for AlarmConfigurationView.xaml
    /// </summary>
    public partial class AlarmConfigurationView : UserControl
    {
        public AlarmConfigurationView()
        {
            // InitializeComponent creates the named elements that every change callback writes to,
            // so it must stay the first step here.
            InitializeComponent();
        }

        /// <summary>
        /// Metadata with only a callback gives a default of null, and WPF calls the callback only
        /// when the value actually changes, so _tbParameterName keeps its XAML text until Parameter
        /// is first set to a different value.
        /// </summary>
        public static DependencyProperty ParameterProperty = DependencyProperty.Register("Parameter", typeof(string), typeof(AlarmConfigurationView), new UIPropertyMetadata(OnParameterChanged));
        public string Parameter
        {
            get { return (string)GetValue(ParameterProperty); }
            set { SetValue(ParameterProperty, value); }
        }

        /// <summary>
        /// Static and shared by all instances; d is the instance whose value changed, and since the
        /// property is registered on this type the cast yields that instance.
        /// </summary>
        private static void OnParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AlarmConfigurationView)._tbParameterName.Text = (string)e.NewValue;
        }

        public static DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(string), typeof(AlarmConfigurationView), new UIPropertyMetadata(OnUnitChanged));
        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        private static void OnUnitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AlarmConfigurationView)._tbUnit.Text = (string)e.NewValue;
        }

        public static DependencyProperty CustomerAlarmLevelLowProperty = DependencyProperty.Register("CustomerAlarmLevelLow", typeof(string), typeof(AlarmConfigurationView), new UIPropertyMetadata(OnCustomerAlarmLevelLowChanged));
        public string CustomerAlarmLevelLow
        {
            get { return (string)GetValue(CustomerAlarmLevelLowProperty); }
            set { SetValue(CustomerAlarmLevelLowProperty, value); }
        }

        private static void OnCustomerAlarmLevelLowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AlarmConfigurationView)._tbCustomerAlarmLevelLow.Text = (string)e.NewValue;
        }

        /// <summary>
        /// Feeds the edit text box, separate from CustomerAlarmLevelLow, which feeds the read-only
        /// block; this class neither keeps the two in sync nor reads typed text back into the
        /// property.
        /// </summary>
        public static DependencyProperty CustomerAlarmLevelLowEditProperty = DependencyProperty.Register("CustomerAlarmLevelLowEdit", typeof(string), typeof(AlarmConfigurationView), new UIPropertyMetadata(OnCustomerAlarmLevelLowEditChanged));
        public string CustomerAlarmLevelLowEdit
        {
            get { return (string)GetValue(CustomerAlarmLevelLowEditProperty); }
            set { SetValue(CustomerAlarmLevelLowEditProperty, value); }
        }

        private static void OnCustomerAlarmLevelLowEditChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AlarmConfigurationView)._txtCustomerAlarmLevelLow.Text = (string)e.NewValue;
        }

        /// <summary>
        /// Defaults to true, so this callback first runs only when the flag is set to false.
        /// </summary>
        public static DependencyProperty CustomerAlarmLevelLowConfiguredProperty = DependencyProperty.Register("CustomerAlarmLevelLowConfigured", typeof(bool), typeof(AlarmConfigurationView), new UIPropertyMetadata(true, OnCustomerAlarmLevelLowConfiguredChanged));
        public bool CustomerAlarmLevelLowConfigured
        {
            get { return (bool)GetValue(CustomerAlarmLevelLowConfiguredProperty); }
            set { SetValue(CustomerAlarmLevelLowConfiguredProperty, value); }
        }

        private static void OnCustomerAlarmLevelLowConfiguredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // When configured, EditMode picks one element of the pair: in edit mode the text box
            // shows and the block is hidden, otherwise the reverse. When not configured, both are
            // hidden whatever EditMode is. Example: with EditMode true, setting the flag from
            // false to true hides the block and shows the box.
            if ((bool)e.NewValue)
            {
                (d as AlarmConfigurationView)._tbCustomerAlarmLevelLow.Visibility = (d as AlarmConfigurationView).EditMode ? Visibility.Hidden : Visibility.Visible;
                (d as AlarmConfigurationView)._txtCustomerAlarmLevelLow.Visibility = (d as AlarmConfigurationView).EditMode ? Visibility.Visible : Visibility.Hidden;
            }
            else
            {
                (d as AlarmConfigurationView)._tbCustomerAlarmLevelLow.Visibility = Visibility.Hidden;
                (d as AlarmConfigurationView)._txtCustomerAlarmLevelLow.Visibility = Visibility.Hidden;
            }
        }

        public static DependencyProperty CustomerAlarmLevelHighProperty = DependencyProperty.Register("CustomerAlarmLevelHigh", typeof(string), typeof(AlarmConfigurationView), new UIPropertyMetadata(OnCustomerAlarmLevelHighChanged));
        public string CustomerAlarmLevelHigh
        {
            get { return (string)GetValue(CustomerAlarmLevelHighProperty); }
            set { SetValue(CustomerAlarmLevelHighProperty, value); }
        }

        private static void OnCustomerAlarmLevelHighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AlarmConfigurationView)._tbCustomerAlarmLevelHigh.Text = (string)e.NewValue;
        }

        /// <summary>
        /// Same pattern as the low edit value, driving _txtCustomerAlarmLevelHigh.
        /// </summary>
        public static DependencyProperty CustomerAlarmLevelHighEditProperty = DependencyProperty.Register("CustomerAlarmLevelHighEdit", typeof(string), typeof(AlarmConfigurationView), new UIPropertyMetadata(OnCustomerAlarmLevelHighEditChanged));
        public string CustomerAlarmLevelHighEdit
        {
            get { return (string)GetValue(CustomerAlarmLevelHighEditProperty); }
            set { SetValue(CustomerAlarmLevelHighEditProperty, value); }
        }

        private static void OnCustomerAlarmLevelHighEditChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AlarmConfigurationView)._txtCustomerAlarmLevelHigh.Text = (string)e.NewValue;
        }

        public static DependencyProperty CustomerAlarmLevelHighConfiguredProperty = DependencyProperty.Register("CustomerAlarmLevelHighConfigured", typeof(bool), typeof(AlarmConfigurationView), new UIPropertyMetadata(true, OnCustomerAlarmLevelHighConfiguredChanged));
        public bool CustomerAlarmLevelHighConfigured
        {
            get { return (bool)GetValue(CustomerAlarmLevelHighConfiguredProperty); }
            set { SetValue(CustomerAlarmLevelHighConfiguredProperty, value); }
        }

        /// <summary>
        /// Same visibility rule as the low customer level, applied to the high pair.
        /// </summary>
        private static void OnCustomerAlarmLevelHighConfiguredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                (d as AlarmConfigurationView)._tbCustomerAlarmLevelHigh.Visibility = (d as AlarmConfigurationView).EditMode ? Visibility.Hidden : Visibility.Visible;
                (d as AlarmConfigurationView)._txtCustomerAlarmLevelHigh.Visibility = (d as AlarmConfigurationView).EditMode ? Visibility.Visible : Visibility.Hidden;
            }
            else
            {
                (d as AlarmConfigurationView)._tbCustomerAlarmLevelHigh.Visibility = Visibility.Hidden;
                (d as AlarmConfigurationView)._txtCustomerAlarmLevelHigh.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Manufacturer levels have only a display block and no Edit counterpart, so EditMode never
        /// affects them.
        /// </summary>
        public static DependencyProperty ManufacturerAlarmLevelLowProperty = DependencyProperty.Register("ManufacturerAlarmLevelLow", typeof(string), typeof(AlarmConfigurationView), new UIPropertyMetadata(OnManufacturerAlarmLevelLowChanged));
        public string ManufacturerAlarmLevelLow
        {
            get { return (string)GetValue(ManufacturerAlarmLevelLowProperty); }
            set { SetValue(ManufacturerAlarmLevelLowProperty, value); }
        }

        private static void OnManufacturerAlarmLevelLowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AlarmConfigurationView)._tbManufacturerAlarmLevelLow.Text = (string)e.NewValue;

        }

        public static DependencyProperty ManufacturerAlarmLevelLowConfiguredProperty = DependencyProperty.Register("ManufacturerAlarmLevelLowConfigured", typeof(bool), typeof(AlarmConfigurationView), new UIPropertyMetadata(true, OnManufacturerAlarmLevelLowConfiguredChanged));
        public bool ManufacturerAlarmLevelLowConfigured
        {
            get { return (bool)GetValue(ManufacturerAlarmLevelLowConfiguredProperty); }
            set { SetValue(ManufacturerAlarmLevelLowConfiguredProperty, value); }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so an unconfigured level keeps its layout space and
        /// neighbouring fields do not shift.
        /// </summary>
        private static void OnManufacturerAlarmLevelLowConfiguredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AlarmConfigurationView)._tbManufacturerAlarmLevelLow.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
        }

        public static DependencyProperty ManufacturerAlarmLevelHighProperty = DependencyProperty.Register("ManufacturerAlarmLevelHigh", typeof(string), typeof(AlarmConfigurationView), new UIPropertyMetadata(OnManufacturerAlarmLevelHighChanged));
        public string ManufacturerAlarmLevelHigh
        {
            get { return (string)GetValue(ManufacturerAlarmLevelHighProperty); }
            set { SetValue(ManufacturerAlarmLevelHighProperty, value); }
        }

        private static void OnManufacturerAlarmLevelHighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AlarmConfigurationView)._tbManufacturerAlarmLevelHigh.Text = (string)e.NewValue;
        }

        /// <summary>
        /// Defaults to true like the other Configured flags, so the callback first runs when it
        /// becomes false.
        /// </summary>
        public static DependencyProperty ManufacturerAlarmLevelHighConfiguredProperty = DependencyProperty.Register("ManufacturerAlarmLevelHighConfigured", typeof(bool), typeof(AlarmConfigurationView), new UIPropertyMetadata(true, OnManufacturerAlarmLevelHighConfiguredChanged));
        public bool ManufacturerAlarmLevelHighConfigured
        {
            get { return (bool)GetValue(ManufacturerAlarmLevelHighConfiguredProperty); }
            set { SetValue(ManufacturerAlarmLevelHighConfiguredProperty, value); }
        }
        
        private static void OnManufacturerAlarmLevelHighConfiguredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AlarmConfigurationView)._tbManufacturerAlarmLevelHigh.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
        }


        /// <summary>
        /// Defaults to false, and because callbacks run only on change, the element visibilities
        /// from XAML stand until EditMode is first set to true.
        /// </summary>
        public static DependencyProperty EditModeProperty = DependencyProperty.Register("EditMode", typeof(bool), typeof(AlarmConfigurationView), new UIPropertyMetadata(false, OnEditModeChanged));
        public bool EditMode
        {
            get { return (bool)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }

        /// <summary>
        /// Recomputes both customer pairs from the current Configured flags, which mirrors the
        /// Configured callbacks so either order of setting gives the same visibility.
        /// </summary>
        private static void OnEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlarmConfigurationView parent = d as AlarmConfigurationView;

            // Edit mode shows each customer text box only if its level is configured and always
            // hides the read-only blocks.
            if ((bool)e.NewValue)
            {
                // Example: if CustomerAlarmLevelHighConfigured is false, the high text box stays
                // Hidden even in edit mode.
                parent._txtCustomerAlarmLevelHigh.Visibility = parent.CustomerAlarmLevelHighConfigured ? Visibility.Visible : Visibility.Hidden;
                parent._txtCustomerAlarmLevelLow.Visibility = parent.CustomerAlarmLevelLowConfigured ? Visibility.Visible : Visibility.Hidden;
                parent._tbCustomerAlarmLevelHigh.Visibility = Visibility.Hidden;
                parent._tbCustomerAlarmLevelLow.Visibility = Visibility.Hidden;
            }
            else
            {
                // Display mode hides both text boxes and shows each read-only block only if its
                // level is configured.
                parent._txtCustomerAlarmLevelHigh.Visibility = Visibility.Hidden;
                parent._txtCustomerAlarmLevelLow.Visibility = Visibility.Hidden;
                parent._tbCustomerAlarmLevelHigh.Visibility = parent.CustomerAlarmLevelHighConfigured ? Visibility.Visible : Visibility.Hidden;
                parent._tbCustomerAlarmLevelLow.Visibility = parent.CustomerAlarmLevelLowConfigured ? Visibility.Visible : Visibility.Hidden;
            }
        }

    }
}
