using System;

namespace Mpv.NET.API
{
    /// <summary>
    /// Receives each event the loop takes from mpv.
    /// </summary>
    public delegate void MpvEventLoopCallback(MpvEvent @event);

    /// <summary>
    /// Waits on an mpv instance's events and hands each to <see cref="Callback"/>.
    /// </summary>
    public interface IMpvEventLoop : IDisposable
    {
        MpvEventLoopCallback Callback { get; set; }

        void Start();

        /// <summary>
        /// Wakes the loop and waits for it to end.
        /// </summary>
        void Stop();
    }
}
