/*
 * Contract for a chart panel that reports zoom and pan mode changes and reset requests, and can be
 * shown or hidden.
 */
using System;
using Quavono.General.Events;

namespace Quavono.MvvmLibrary.Behaviors.Charts.DevExpress.ControlPanel
{
    public interface IChartControlPanel
    {
        event EventHandler<ValueChangedEventArgs<bool>> ZoomStateChanged;

        event EventHandler<ValueChangedEventArgs<bool>> PanStateChanged;

        event EventHandler ResetView;

        void Show();

        void Hide();
    }
}
