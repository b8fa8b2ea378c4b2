using Mpv.NET.API;
using Mpv.NET.API.Interop;
using LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore.Interop;
using System;
using System.Threading;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    /// <summary>
    /// Waits on mpv's events on its own thread and hands each to the callback. A failure in the callback
    /// is reported through <see cref="EventLoopExceptionOccured"/> and the loop carries on.
    /// </summary>
    public class RsMediaPlayerEventLoop : IMpvEventLoop
    {
        private readonly RsMpvInterop _functions;
        private readonly IntPtr _handle;
        private Thread _thread;
        private volatile bool _running;

        /// <summary>
        /// Raised on the event loop thread with the exception the callback threw.
        /// </summary>
        public event EventHandler<Exception> EventLoopExceptionOccured;

        public bool IsRunning => _running;

        public MpvEventLoopCallback Callback { get; set; }

        public RsMediaPlayerEventLoop(MpvEventLoopCallback callback, RsMpvInterop functions, IntPtr handle)
        {
            Callback = callback;
            _functions = functions;
            _handle = handle;
        }

        public void Start()
        {
            _running = true;
            _thread = new Thread(Loop) { IsBackground = true, Name = "RsMediaPlayer event loop" };
            _thread.Start();
        }

        public void Stop()
        {
            if (!_running)
                return;

            _running = false;
            _functions.Wakeup(_handle);
            if (_thread != Thread.CurrentThread)
                _thread.Join();
        }

        public void Dispose()
        {
            Stop();
        }

        private void Loop()
        {
            while (_running)
            {
                MpvEvent mpvEvent = MpvMarshal.PtrToStructure<MpvEvent>(_functions.WaitEvent(_handle, -1));
                if (mpvEvent.ID == MpvEventID.None)
                    continue;

                try
                {
                    Callback?.Invoke(mpvEvent);
                }
                catch (Exception e)
                {
                    EventLoopExceptionOccured?.Invoke(this, e);
                }

                if (mpvEvent.ID == MpvEventID.Shutdown)
                    _running = false;
            }
        }
    }
}
