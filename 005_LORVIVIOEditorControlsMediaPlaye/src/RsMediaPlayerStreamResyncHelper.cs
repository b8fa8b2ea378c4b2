/*
 * Keeps playback near the end of the media's current duration by checking the player on a fixed
 * interval and switching between normal and catch-up speed. Two System.Timers timers fire on pool
 * threads. Each handler queues its work onto the player's command dispatcher, so the tick logic
 * reads and writes the boundary and counter there. A second timer periodically restores a widened
 * boundary to its target. Nothing runs until Enabled is set to true.
 */
using System;
using System.Timers;
using System.Windows.Threading;

using Timer = System.Timers.Timer;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    public class RsMediaPlayerStreamResyncHelper
    {
        /// <summary>
        /// Factor applied to the remaining time when repeated catch-up widens the boundary.
        /// </summary>
        public readonly float ResyncBoundaryMultiplier = 1.5f;
        public readonly int SpeedNormalMultiplier = 1;
        public readonly int SpeedCatchupMultiplier = 100;
        public readonly TimeSpan DefaultResyncTestInterval = TimeSpan.FromSeconds(1);
        public readonly TimeSpan DefaultResyncBoundaryResetInterval = TimeSpan.FromMinutes(2);
        public readonly TimeSpan DefaultResyncBoundaryTarget = TimeSpan.FromSeconds(0.25);

        private Dispatcher _dispatcher;
        private RsMediaPlayerCore _player;
        private Timer _streamResyncTimer;
        private Timer _streamResyncBoundaryResetTimer;
        /// <summary>
        /// _resyncBoundaryTarget is the configured threshold. _resyncBoundary is the working
        /// threshold, which a tick may widen and the reset timer restores.
        /// </summary>
        private TimeSpan _resyncBoundaryTarget;
        private TimeSpan _resyncBoundary;
        /// <summary>
        /// Counts consecutive ticks that needed catch-up, and is reset once playback is within the
        /// boundary.
        /// </summary>
        private int _resyncCount;
        private bool _enabled;

        public TimeSpan ResyncBoundaryTarget
        {
            get => _resyncBoundaryTarget;
            // Setting the target also replaces the working boundary at once, rather than waiting
            // for the reset timer.
            set
            {
                _resyncBoundaryTarget = value;
                _resyncBoundary = value;
            }
        }

        public TimeSpan ResyncTestInterval
        {
            get => TimeSpan.FromMilliseconds(_streamResyncTimer.Interval);
            set => _streamResyncTimer.Interval = value.TotalMilliseconds;
        }

        public TimeSpan ResyncBoundaryResetInterval
        {
            get => TimeSpan.FromMilliseconds(_streamResyncBoundaryResetTimer.Interval);
            set => _streamResyncBoundaryResetTimer.Interval = value.TotalMilliseconds;
        }

        public bool Enabled
        {
            get => _enabled;
            set => SetEnabled(value);
        }

        /// <summary>
        /// The constructor does not start the timers, and AutoReset only makes them repeat once
        /// they run. Setting Enabled to true starts both.
        /// </summary>
        public RsMediaPlayerStreamResyncHelper(RsMediaPlayerCore player, Dispatcher playerCommandDispatcher)
        {
            _player = player ?? throw new ArgumentNullException(nameof(player));
            _dispatcher = playerCommandDispatcher ?? throw new ArgumentNullException(nameof(playerCommandDispatcher));
            _resyncCount = 0;
            _enabled = false;
            _resyncBoundaryTarget = DefaultResyncBoundaryTarget;
            _resyncBoundary = _resyncBoundaryTarget;
            _streamResyncTimer = new Timer(DefaultResyncTestInterval.TotalMilliseconds);
            _streamResyncTimer.AutoReset = true;
            _streamResyncTimer.Elapsed += _streamResyncTimer_Elapsed;

            _streamResyncBoundaryResetTimer = new Timer(DefaultResyncBoundaryResetInterval.TotalMilliseconds);
            _streamResyncBoundaryResetTimer.AutoReset = true;
            _streamResyncBoundaryResetTimer.Elapsed += _streamResyncBoundaryResetTimer_Elapsed;
        }

        #region Event Handlers

        private void _streamResyncTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            CheckBeginInvoke(() =>
            {
                // Checked again here because Enabled may have been turned off between the timer
                // firing and the dispatcher running this action.
                if (!_enabled)
                    return;
                var playerState = _player.GetState();
                if (!playerState._isPlaying)
                    return;

                var remainingTime = playerState._duration - playerState._position;
                // Example with the 0.25 s target and 2 s left on each tick: ticks with a count of
                // 0, 1 and 2 keep the boundary at 0.25 s. The fourth tick sees a count of 3 and
                // widens the boundary to 3 s, so a later tick with 2.5 s left drops back to normal
                // speed and resets the count.
                if(remainingTime > _resyncBoundary)
                {
                    _player.SetSpeedAsync(SpeedCatchupMultiplier);
                    if(_resyncCount > 2)
                        _resyncBoundary = TimeSpan.FromMilliseconds(remainingTime.TotalMilliseconds * ResyncBoundaryMultiplier);
                    else
                        _resyncBoundary = _resyncBoundaryTarget;
                    ++_resyncCount;
                }
                else
                {
                    // Within the boundary, normal speed is requested on every tick, not only when
                    // the speed changes.
                    _player.SetSpeedAsync(SpeedNormalMultiplier);
                    _resyncCount = 0;
                }
            });
        }

        private void _streamResyncBoundaryResetTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            CheckBeginInvoke(() =>
            {
                // Undoes any widening made after repeated catch-ups.
                _resyncBoundary = _resyncBoundaryTarget;
            });
        }

        #endregion // Event Handlers

        #region Implementation

        /// <summary>
        /// Starts or stops both timers together. A call with the current value does nothing.
        /// </summary>
        private void SetEnabled(bool enabled)
        {
            if (_enabled != enabled)
            {
                _enabled = enabled;
                _streamResyncTimer.Enabled = _enabled;
                _streamResyncBoundaryResetTimer.Enabled = _enabled;
            }
        }

        /// <summary>
        /// Runs the action inline when already on the dispatcher thread, and otherwise queues it
        /// without waiting.
        /// </summary>
        private void CheckBeginInvoke(Action action)
        {
            if (_dispatcher.CheckAccess())
                action();
            else
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        #endregion // Implementation
    }
}
