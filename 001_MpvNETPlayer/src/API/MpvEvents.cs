using Mpv.NET.API.Interop;
using System;
using System.Runtime.InteropServices;

namespace Mpv.NET.API
{
    /// <summary>
    /// mpv_event as returned by mpv_wait_event. Data points into mpv's memory and stays valid only until
    /// the next mpv_wait_event, so the event classes below copy what they need at once.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MpvEvent
    {
        public MpvEventID ID;
        public MpvError Error;
        public ulong ReplyUserData;
        public IntPtr Data;
    }

    /// <summary>
    /// mpv_event_end_file (the leading members this wrapper reads).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MpvEventEndFile
    {
        public MpvEndFileReason Reason;
    }

    /// <summary>
    /// Copy of an mpv_event_property. The value is read under its own format; the other Data members keep
    /// their defaults, which is also all a property that is unavailable (format None) gives.
    /// </summary>
    public class MpvEventProperty
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Native
        {
            public IntPtr Name;
            public MpvFormat Format;
            public IntPtr Data;
        }

        public MpvFormat Format { get; }

        public string DataString { get; }

        public long DataLong { get; }

        public double DataDouble { get; }

        public MpvEventProperty(IntPtr ptr)
        {
            Native native = MpvMarshal.PtrToStructure<Native>(ptr);
            Format = native.Format;

            if (native.Data == IntPtr.Zero)
                return;

            switch (Format)
            {
                case MpvFormat.String:
                    DataString = MpvMarshal.GetManagedUTF8StringFromPtr(Marshal.ReadIntPtr(native.Data));
                    break;

                case MpvFormat.Int64:
                    DataLong = Marshal.ReadInt64(native.Data);
                    break;

                case MpvFormat.Double:
                    DataDouble = BitConverter.Int64BitsToDouble(Marshal.ReadInt64(native.Data));
                    break;
            }
        }
    }

    /// <summary>
    /// Copy of an mpv_event_log_message.
    /// </summary>
    public class MpvLogMessage
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Native
        {
            public IntPtr Prefix;
            public IntPtr Level;
            public IntPtr Text;
            public MpvLogLevel LogLevel;
        }

        public string Prefix { get; }

        public string Text { get; }

        public MpvLogLevel LogLevel { get; }

        public MpvLogMessage(IntPtr ptr)
        {
            Native native = MpvMarshal.PtrToStructure<Native>(ptr);
            Prefix = MpvMarshal.GetManagedUTF8StringFromPtr(native.Prefix);
            Text = MpvMarshal.GetManagedUTF8StringFromPtr(native.Text);
            LogLevel = native.LogLevel;
        }
    }

    public class MpvLogMessageEventArgs : EventArgs
    {
        public MpvLogMessage Message { get; }

        public MpvLogMessageEventArgs(MpvLogMessage message) => Message = message;
    }

    public class MpvPropertyChangeEventArgs : EventArgs
    {
        public MpvEventProperty EventProperty { get; }

        /// <summary>
        /// The user data the property was observed with.
        /// </summary>
        public ulong ReplyUserData { get; }

        public MpvPropertyChangeEventArgs(MpvEventProperty eventProperty, ulong replyUserData)
        {
            EventProperty = eventProperty;
            ReplyUserData = replyUserData;
        }
    }

    public class MpvEndFileEventArgs : EventArgs
    {
        public MpvEventEndFile EventEndFile { get; }

        public MpvEndFileEventArgs(MpvEventEndFile eventEndFile) => EventEndFile = eventEndFile;
    }
}
