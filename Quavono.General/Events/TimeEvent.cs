using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace Quavono.General.Events
{
    /// <summary>
    /// A new EventArgs containing the time that has been reached
    /// </summary>
    public class TimeEventArgs : EventArgs
    {
        private DateTime dateTime;

        public TimeEventArgs(DateTime time)
        {
            DateTime = time;
        }

        public DateTime DateTime
        {
            get { return dateTime; }
            private set { dateTime = value; }
        }
    }

	/// <summary>
	/// A time event class to rise an event when spesified time reached 
	/// </summary>
    public class TimeEvent
    {
        /// <summary>
        /// A lock object
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// A timer to be used in event
        /// </summary>
        private Timer _timer = new Timer();

        /// <summary>
        /// The take time
        /// </summary>
        private DateTime _currentTarget = DateTime.MinValue;

        /// <summary>
        /// A list with all the times
        /// </summary>
        private List<DateTime> _times = new List<DateTime>();

        /// <summary>
        /// Default contructor
        /// </summary>
        public TimeEvent()
        {
            _timer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
        }

        /// <summary>
        /// The code to be run when a time arrives
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // TimeReached is raised while the lock is held, so a handler that calls AddTime from
            // another thread will wait until the handler returns.
            lock (_lock)
            {
                _timer.Enabled = false;
                // A target further ahead than the timer's longest interval is not reached yet.
                if (_currentTarget <= DateTime.Now)
                {
                    TimeReached(this, new TimeEventArgs(_currentTarget));
                    // Every time taken out of the list is the earliest one. Since AddTime rejects past
                    // times and duplicates, each added time fires exactly once.
                    _times.Remove(_currentTarget);
                }
            }
            // This runs outside the first lock. RestartTimer takes the lock again and arms the
            // timer for the next earliest time, if there is one.
            RestartTimer();
        }

        /// <summary>
        /// Add a new time
        /// </summary>
        /// <param name="time"></param>
        public void AddTime(DateTime time)
        {
            // A time already in the past is ignored, not raised straight away.
            if (time < DateTime.Now)
                return;

            lock (_lock)
            {
                if (_times.Contains(time))
                    return;

                _times.Add(time);
            }
            RestartTimer();
        }

        /// <summary>
		/// The TimeReached event is rised when an added time has past.
        /// </summary>
        public event EventHandler<TimeEventArgs> TimeReached = delegate { };

        /// <summary>
        /// Restart the timer
        /// </summary>
        private void RestartTimer()
        {
            lock (_lock)
            {
                if (_times.Count > 0)
                {
                    _currentTarget = _times.Min();

                    // The timer's interval must be greater than zero, so a target that is already
                    // due or just past is clamped to 1 ms. Timer takes at most Int32.MaxValue ms
                    // (about 24.8 days), so a target further ahead is armed again when that passes.
                    _timer.Interval = Math.Min(Int32.MaxValue, Math.Max(1, (_currentTarget - DateTime.Now).TotalMilliseconds));

                    // When the list is empty the timer stays disabled, since OnTimerElapsed turned
                    // it off.
                    _timer.Enabled = true;
                }
            }
        }
    }
}
