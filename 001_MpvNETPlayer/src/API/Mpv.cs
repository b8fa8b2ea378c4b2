/*
 * Wraps one mpv handle that is created and initialised through the host's function table, then
 * starts a background event loop whose callback turns each mpv event into a .NET event. Commands
 * and property calls turn names and values into zero-terminated UTF-8, call the function table
 * with Handle, and pass each error code through Guard, which throws MpvAPIException for negative
 * codes. Event handlers run on the loop's thread, not the caller's. Dispose stops the loop before
 * it destroys the handle.
 */
using Mpv.NET.API.Interop;
using System;
using System.Runtime.InteropServices;

namespace Mpv.NET.API
{
    /// <summary>
    /// One mpv instance: created and initialised on the functions the host provides, with commands,
    /// properties and its events raised from the event loop's thread.
    /// </summary>
    public class Mpv : IDisposable
    {
        private IMpvEventLoop _eventLoop;
        /// <summary>
        /// Makes a second Dispose a no-op rather than destroying the handle twice.
        /// </summary>
        private bool _disposed;

        private readonly IMpvFunctions _functions;

        /// <summary>
        /// The mpv_handle of this instance.
        /// </summary>
        public IntPtr Handle { get; private set; }

        /// <summary>
        /// Setting a new loop stops the current one and starts the new one.
        /// </summary>
        public IMpvEventLoop EventLoop
        {
            get => _eventLoop;
            set
            {
                // Disposing the old loop first stops its thread, so this setter never leaves two
                // loops waiting on Handle; assigning null only stops the current loop.
                _eventLoop?.Dispose();
                _eventLoop = value;
                _eventLoop?.Start();
            }
        }

        public event EventHandler<MpvLogMessageEventArgs> LogMessage;
        public event EventHandler PlaybackRestart;
        public event EventHandler<MpvPropertyChangeEventArgs> PropertyChange;
        public event EventHandler FileLoaded;
        public event EventHandler<MpvEndFileEventArgs> EndFile;

        public Mpv(IMpvFunctions functions)
        {
            _functions = functions ?? throw new ArgumentNullException(nameof(functions));

            Handle = _functions.Create();
            if (Handle == IntPtr.Zero)
                throw new MpvAPIException("Failed to create mpv context.");

            Guard(_functions.Initialize(Handle), "initialise mpv");
            // The loop starts at once, so events can be raised before the constructor returns, and
            // handlers attached afterwards miss them.
            EventLoop = new MpvEventLoop(EventCallback, _functions, Handle);
        }

        #region Commands and properties
        public void Command(params string[] args)
        {
            // One extra slot stays IntPtr.Zero as the NULL terminator mpv_command expects:
            // Command("loadfile", "a.mp4") builds three pointers, the last one zero.
            IntPtr[] strings = new IntPtr[args.Length + 1];
            for (int i = 0; i < args.Length; i++)
                strings[i] = MpvMarshal.GetComPtrFromManagedUTF8String(args[i]);

            IntPtr array = Marshal.AllocCoTaskMem(IntPtr.Size * strings.Length);
            try
            {
                Marshal.Copy(strings, 0, array, strings.Length);
                Guard(_functions.Command(Handle, array), "command " + string.Join(" ", args));
            }
            finally
            {
                // Runs even when Guard throws; only the first args.Length slots are freed because
                // the terminator was never allocated.
                Marshal.FreeCoTaskMem(array);
                for (int i = 0; i < args.Length; i++)
                    Marshal.FreeCoTaskMem(strings[i]);
            }
        }

        public void SetPropertyString(string name, string value)
        {
            Guard(_functions.SetPropertyString(Handle, MpvMarshal.GetUtf8Bytes(name), MpvMarshal.GetUtf8Bytes(value)), "set property " + name);
        }

        public string GetPropertyString(string name)
        {
            IntPtr ptr = _functions.GetPropertyString(Handle, MpvMarshal.GetUtf8Bytes(name));
            if (ptr == IntPtr.Zero)
                throw new MpvAPIException($"Failed to get property {name}.");

            try
            {
                return MpvMarshal.GetManagedUTF8StringFromPtr(ptr);
            }
            finally
            {
                // The string has already been copied into managed memory, so mpv's buffer is freed
                // here even if decoding throws.
                _functions.Free(ptr);
            }
        }

        public void SetPropertyLong(string name, long value)
        {
            // BitConverter gives the eight bytes in machine byte order, the layout mpv reads as a
            // native int64.
            Guard(_functions.SetProperty(Handle, MpvMarshal.GetUtf8Bytes(name), MpvFormat.Int64, BitConverter.GetBytes(value)), "set property " + name);
        }

        public long GetPropertyLong(string name)
        {
            // mpv writes the value into this eight-byte buffer, which is decoded only after Guard
            // has passed.
            byte[] data = new byte[sizeof(long)];
            Guard(_functions.GetProperty(Handle, MpvMarshal.GetUtf8Bytes(name), MpvFormat.Int64, data), "get property " + name);
            return BitConverter.ToInt64(data, 0);
        }

        public void SetPropertyDouble(string name, double value)
        {
            Guard(_functions.SetProperty(Handle, MpvMarshal.GetUtf8Bytes(name), MpvFormat.Double, BitConverter.GetBytes(value)), "set property " + name);
        }

        public double GetPropertyDouble(string name)
        {
            byte[] data = new byte[sizeof(double)];
            Guard(_functions.GetProperty(Handle, MpvMarshal.GetUtf8Bytes(name), MpvFormat.Double, data), "get property " + name);
            return BitConverter.ToDouble(data, 0);
        }

        /// <summary>
        /// Changes of the property arrive through <see cref="PropertyChange"/> with the given user data.
        /// </summary>
        public void ObserveProperty(string name, MpvFormat format, ulong replyUserData)
        {
            Guard(_functions.ObserveProperty(Handle, replyUserData, MpvMarshal.GetUtf8Bytes(name), format), "observe property " + name);
        }

        public void UnobserveProperty(ulong registeredReplyUserData)
        {
            int result = _functions.UnobserveProperty(Handle, registeredReplyUserData);
            // A non-negative result counts the properties removed, so zero, when no observer
            // matched this user data, is not an error; only negatives go to Guard.
            if (result < 0)
                Guard((MpvError)result, "unobserve property");
        }

        /// <summary>
        /// Messages at this level and above arrive through <see cref="LogMessage"/>.
        /// </summary>
        public void RequestLogMessages(MpvLogLevel logLevel)
        {
            // Level names go to mpv in lower case, with "no" turning messages off: Warn becomes
            // "warn" and V becomes "v".
            string level = logLevel == MpvLogLevel.None ? "no" : logLevel.ToString().ToLowerInvariant();
            Guard(_functions.RequestLogMessages(Handle, MpvMarshal.GetUtf8Bytes(level)), "request log messages");
        }
        #endregion // Commands and properties

        /// <summary>
        /// Raises the event matching each mpv event; the event loop calls it on its own thread.
        /// </summary>
        private void EventCallback(MpvEvent @event)
        {
            // Each case builds its args from @event.Data before returning, since that memory is
            // valid only until the loop's next wait; IDs without a case, such as Shutdown, raise
            // nothing.
            switch (@event.ID)
            {
                case MpvEventID.LogMessage:
                    LogMessage?.Invoke(this, new MpvLogMessageEventArgs(new MpvLogMessage(@event.Data)));
                    break;

                case MpvEventID.PlaybackRestart:
                    PlaybackRestart?.Invoke(this, EventArgs.Empty);
                    break;

                case MpvEventID.PropertyChange:
                    PropertyChange?.Invoke(this, new MpvPropertyChangeEventArgs(new MpvEventProperty(@event.Data), @event.ReplyUserData));
                    break;

                case MpvEventID.FileLoaded:
                    FileLoaded?.Invoke(this, EventArgs.Empty);
                    break;

                case MpvEventID.EndFile:
                    EndFile?.Invoke(this, new MpvEndFileEventArgs(MpvMarshal.PtrToStructure<MpvEventEndFile>(@event.Data)));
                    break;
            }
        }

        private void Guard(MpvError error, string what)
        {
            // Success and any positive value pass; a negative code throws with mpv's text and the
            // enum name, so PropertyNotFound (-8) while reading "volume" gives a message ending
            // "(PropertyNotFound).".
            if (error < MpvError.Success)
                throw new MpvAPIException($"Failed to {what}: {_functions.ErrorString(error)} ({error}).");
        }

        /// <summary>
        /// Stops the event loop and destroys the mpv instance.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;

            // The loop goes first: Stop wakes its thread and, off that thread, joins it, so
            // nothing is left inside WaitEvent when the handle is destroyed; Handle is then
            // zeroed.
            _eventLoop?.Dispose();
            _functions.TerminateDestroy(Handle);
            Handle = IntPtr.Zero;
            _disposed = true;
        }
    }
}
