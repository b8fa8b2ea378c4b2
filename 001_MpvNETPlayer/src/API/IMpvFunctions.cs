using System;

namespace Mpv.NET.API
{
    /// <summary>
    /// The mpv client functions <see cref="Mpv"/> and its event loop call; the host loads the library and
    /// provides them. Names and values are zero-terminated UTF-8 (see Interop.MpvMarshal).
    /// </summary>
    public interface IMpvFunctions
    {
        /// <summary>mpv_create; IntPtr.Zero on failure.</summary>
        IntPtr Create();

        /// <summary>mpv_initialize</summary>
        MpvError Initialize(IntPtr ctx);

        /// <summary>mpv_terminate_destroy</summary>
        void TerminateDestroy(IntPtr ctx);

        /// <summary>mpv_error_string</summary>
        string ErrorString(MpvError error);

        /// <summary>mpv_command; args is a NULL-terminated array of string pointers.</summary>
        MpvError Command(IntPtr ctx, IntPtr args);

        /// <summary>mpv_set_property_string</summary>
        MpvError SetPropertyString(IntPtr ctx, byte[] name, byte[] data);

        /// <summary>mpv_get_property_string; the result is freed with <see cref="Free"/>.</summary>
        IntPtr GetPropertyString(IntPtr ctx, byte[] name);

        /// <summary>mpv_set_property with the value's bytes for Int64, Double or Flag.</summary>
        MpvError SetProperty(IntPtr ctx, byte[] name, MpvFormat format, byte[] data);

        /// <summary>mpv_get_property into a buffer of the format's size.</summary>
        MpvError GetProperty(IntPtr ctx, byte[] name, MpvFormat format, byte[] data);

        /// <summary>mpv_free</summary>
        void Free(IntPtr data);

        /// <summary>mpv_observe_property</summary>
        MpvError ObserveProperty(IntPtr ctx, ulong replyUserData, byte[] name, MpvFormat format);

        /// <summary>mpv_unobserve_property; returns the number of properties removed, or an error.</summary>
        int UnobserveProperty(IntPtr ctx, ulong registeredReplyUserData);

        /// <summary>mpv_request_log_messages</summary>
        MpvError RequestLogMessages(IntPtr ctx, byte[] minLevel);

        /// <summary>mpv_wait_event; a negative timeout waits until an event comes.</summary>
        IntPtr WaitEvent(IntPtr ctx, double timeout);

        /// <summary>mpv_wakeup</summary>
        void Wakeup(IntPtr ctx);
    }
}
