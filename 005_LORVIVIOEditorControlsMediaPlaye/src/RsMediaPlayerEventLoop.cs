using Mpv.NET.API;
using LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore.Interop;
using System;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    /// <summary>
    /// Waits on mpv's events on its own thread and hands each to the callback. A failure in the callback
    /// is reported through <see cref="EventLoopExceptionOccured"/> and the loop carries on.
    /// </summary>
    public class RsMediaPlayerEventLoop : MpvEventLoop
    {
        /// <summary>
        /// Raised on the event loop thread with the exception the callback threw.
        /// </summary>
        public event EventHandler<Exception> EventLoopExceptionOccured;

        public RsMediaPlayerEventLoop(MpvEventLoopCallback callback, RsMpvInterop functions, IntPtr handle)
            : base(callback, functions, handle)
        {
        }

        protected override void InvokeCallback(MpvEvent mpvEvent)
        {
            try
            {
                base.InvokeCallback(mpvEvent);
            }
            catch (Exception e)
            {
                EventLoopExceptionOccured?.Invoke(this, e);
            }
        }
    }
}
