/*
 * Contract for a chart zoom controller that takes axis range changes, resets ranges, and exposes
 * zoom, pan and navigation-control flags, each with a change event.
 */
using System;
using DevExpress.Xpf.Charts;

namespace Quavono.MvvmLibrary.Behaviors.Charts.DevExpress.Zoom
{
    public interface IZoomController
    {
        void AxisRangeChanged(Axis2D axis);

        void ResetAxisRange();

        bool NavigationControlsVisible { get; }

        event EventHandler NavigationControlsVisibleChanged;

        bool ZoomEnabled { get; }

        event EventHandler ZoomEnabledChanged;

        bool PanEnabled { get; }

        event EventHandler PanEnabledChanged;
    }
}
