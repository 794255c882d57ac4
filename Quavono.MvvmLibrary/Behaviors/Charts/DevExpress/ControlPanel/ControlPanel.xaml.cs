/*
 * Chart control panel whose zoom and pan toggle buttons act as two mutually exclusive modes,
 * reported to listeners through state-change events. Checking one button unchecks the other and
 * raises that mode's off event before its own on event. Each event passes true first when a mode
 * turns on and false first when it turns off. The EnableZoom and EnablePan setters and the reset
 * handler also clear a checked button and raise its off event, so listeners are told when the
 * panel switches a mode off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Quavono.General.Events;

namespace Quavono.MvvmLibrary.Behaviors.Charts.DevExpress.ControlPanel
{

    public partial class ControlPanel : UserControl, IChartControlPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlPanel"/> class.
        /// </summary>
        public ControlPanel()
        {
            InitializeComponent();
        }

        #region IChartControlPanel members

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nothing subscribes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<bool>> ZoomStateChanged = ((d, e) => { });

        public event EventHandler<ValueChangedEventArgs<bool>> PanStateChanged = ((d, e) => { });

        public event EventHandler ResetView = ((d, e) => { });

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
        }



        public bool EnableZoom 
        { 
            get { return _zoomButton.IsEnabled; } 
            set 
            {
                _zoomButton.IsEnabled = value;

                // Only disabling a checked button clears it and raises the off event; enabling, or
                // disabling an unchecked button, raises nothing.
                if (!_zoomButton.IsEnabled && _zoomButton.IsChecked.Value)
                {
                    _zoomButton.IsChecked = false;
                    ZoomStateChanged(this, new ValueChangedEventArgs<bool>(false, true));
                }
                
            }
        }


        public bool EnablePan
        {
            get { return _panButton.IsEnabled; }
            set
            {
                _panButton.IsEnabled = value;
                if (!_panButton.IsEnabled && _panButton.IsChecked.Value)
                {
                    _panButton.IsChecked = false;
                    PanStateChanged(this, new ValueChangedEventArgs<bool>(false, true));
                }
            }
        }

        #endregion

        #region Control logic

        private void OnZoomChecked(object sender, RoutedEventArgs e)
        {
            if (_panButton.IsChecked.Value)
            {
                _panButton.IsChecked = false;
                PanStateChanged(this, new ValueChangedEventArgs<bool>(false, true));
            }

            ZoomStateChanged(this, new ValueChangedEventArgs<bool>(true, false));
        }


        private void OnZoomUnchecked(object sender, RoutedEventArgs e)
        {
            ZoomStateChanged(this, new ValueChangedEventArgs<bool>(false, true));
        }


        private void OnPanChecked(object sender, RoutedEventArgs e)
        {
            if (_zoomButton.IsChecked.Value)
            {
                _zoomButton.IsChecked = false;
                ZoomStateChanged(this, new ValueChangedEventArgs<bool>(false, true));
            }

            PanStateChanged(this, new ValueChangedEventArgs<bool>(true, false));
        }


        private void OnPanUnchecked(object sender, RoutedEventArgs e)
        {
            PanStateChanged(this, new ValueChangedEventArgs<bool>(false, true));
        }


        /// <summary>
        /// ResetView goes out before the buttons are cleared, and both off events are raised even
        /// when a mode was already off.
        /// </summary>
        private void OnResetClicked(object sender, RoutedEventArgs e)
        {
            ResetView(this, EventArgs.Empty);
            _zoomButton.IsChecked = false;
            _panButton.IsChecked = false;
            PanStateChanged(this, new ValueChangedEventArgs<bool>(false, true));
            ZoomStateChanged(this, new ValueChangedEventArgs<bool>(false, true));
        }

        #endregion
    }
}
