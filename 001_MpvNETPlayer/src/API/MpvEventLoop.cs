/*
 * Runs one background thread that waits on mpv's event queue with no timeout and hands every event
 * other than None to Callback on that thread. Stop does nothing until Start has set _running. Stop
 * clears the flag and wakes the blocked wait so the thread can see it.
 */
using System;
using System.Threading;

namespace Mpv.NET.API
{
    /// <summary>
    /// The default event loop of <see cref="Mpv"/>: one background thread waiting on mpv_wait_event.
    /// </summary>
    public class MpvEventLoop : IMpvEventLoop
    {
        private readonly IMpvFunctions _functions;
        private readonly IntPtr _handle;
        private Thread _thread;
        /// <summary>
        /// Volatile so the loop thread sees the write Stop makes.
        /// </summary>
        private volatile bool _running;

        public MpvEventLoopCallback Callback { get; set; }

        public MpvEventLoop(MpvEventLoopCallback callback, IMpvFunctions functions, IntPtr handle)
        {
            Callback = callback;
            _functions = functions;
            _handle = handle;
        }

        public void Start()
        {
            _running = true;
            _thread = new Thread(Loop) { IsBackground = true, Name = "mpv event loop" };
            _thread.Start();
        }

        public void Stop()
        {
            if (!_running)
                return;

            _running = false;
            _functions.Wakeup(_handle);
            // A callback that calls Stop runs on the loop thread, which would wait forever joining
            // itself.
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
                MpvEvent @event = Interop.MpvMarshal.PtrToStructure<MpvEvent>(_functions.WaitEvent(_handle, -1));
                if (@event.ID == MpvEventID.None)
                    continue;

                InvokeCallback(@event);
                // Shutdown is still delivered before the loop ends; a later Stop then returns at
                // once.
                if (@event.ID == MpvEventID.Shutdown)
                    _running = false;
            }
        }

        /// <summary>
        /// Hands one event to the callback, on the loop thread.
        /// </summary>
        protected virtual void InvokeCallback(MpvEvent @event)
        {
            Callback?.Invoke(@event);
        }
    }
}
