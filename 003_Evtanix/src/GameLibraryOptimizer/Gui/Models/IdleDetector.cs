/*
 * Reports how long the user has gone without keyboard or mouse input, and whether that reaches a
 * threshold, through bindable properties. GetIdleTime asks Windows for the tick of the last input
 * and subtracts it from the current tick. Refresh stores that result in IdleTime and derives
 * IsIdle from IdleThreshold. The constructor refreshes once, then starts a one-second
 * DispatcherTimer that keeps calling Refresh on the dispatcher thread that created the object.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System;

namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    class IdleDetector : INotifyPropertyChanged
    {
        [DllImport("User32.dll")]
        static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        [DllImport("Kernel32.dll")]
        static extern uint GetLastError();
        public static readonly TimeSpan DEFAULT_IDLE_THRESHOLD = new TimeSpan(0, 10, 0);

        TimeSpan _idleThreshold;
        bool _isIdle;
        TimeSpan _idleTime;
        DispatcherTimer _timer;

        /// <summary>
        /// Matches the Win32 layout: cbSize must hold the struct's byte size before
        /// GetLastInputInfo is called, and dwTime receives the millisecond tick of the last input.
        /// </summary>
        internal struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TimeSpan IdleThreshold
        {
            get { return _idleThreshold; }
            set
            {
                if (EqualityComparer<TimeSpan>.Default.Equals(_idleThreshold, value)) return;
                _idleThreshold = value;
                OnPropertyChanged(nameof(IdleThreshold));
            }
        }

        public bool IsIdle
        {
            get { return _isIdle; }
            private set
            {
                if (_isIdle == value) return;
                _isIdle = value;
                OnPropertyChanged(nameof(IsIdle));
            }
        }

        public TimeSpan IdleTime
        {
            get { return _idleTime; }
            private set
            {
                if (EqualityComparer<TimeSpan>.Default.Equals(_idleTime, value)) return;
                _idleTime = value;
                OnPropertyChanged(nameof(IdleTime));
            }
        }

        public IdleDetector(TimeSpan IdleThreshold)
        {
            this.IdleThreshold = IdleThreshold;
            // Refreshing before the timer starts makes IdleTime and IsIdle valid at once, not only
            // after the first tick.
            Refresh();
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += (sender, e) =>
            {
                Refresh();
            };
            _timer.Start();
        }

        public IdleDetector()
            : this(DEFAULT_IDLE_THRESHOLD)
        {
        }

        public void Refresh()
        {
            IdleTime = GetIdleTime();
            // Reaching the threshold exactly counts as idle, so with the default of ten minutes,
            // 600 seconds without input sets IsIdle.
            IsIdle = IdleTime >= IdleThreshold;
        }

        TimeSpan GetIdleTime()
        {
            var lastInput = new LASTINPUTINFO
            {
                cbSize = (uint)Marshal.SizeOf(new LASTINPUTINFO())
            };
            GetLastInputInfo(ref lastInput);

            // Both ticks wrap around, so the difference is taken in int and then cast to uint.
            // TickCount 5000 and dwTime 2000 give 3000 ms. Just after TickCount wraps to
            // int.MinValue+100, with dwTime at int.MaxValue-99, the default unchecked subtraction
            // gives 200 ms instead of a huge negative value.
            return TimeSpan.FromMilliseconds((uint)(Environment.TickCount - (int)lastInput.dwTime));
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the check and the
            // call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
