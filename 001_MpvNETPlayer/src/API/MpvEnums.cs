namespace Mpv.NET.API
{
    /// <summary>
    /// Data formats of mpv properties and nodes (mpv_format in client.h).
    /// </summary>
    public enum MpvFormat
    {
        None = 0,
        String = 1,
        OsdString = 2,
        Flag = 3,
        Int64 = 4,
        Double = 5,
        Node = 6,
        NodeArray = 7,
        NodeMap = 8,
        ByteArray = 9
    }

    /// <summary>
    /// Error codes returned by the mpv API (mpv_error in client.h); everything below zero is a failure.
    /// </summary>
    public enum MpvError
    {
        Success = 0,
        EventQueueFull = -1,
        NoMem = -2,
        Uninitialized = -3,
        InvalidParameter = -4,
        OptionNotFound = -5,
        OptionFormat = -6,
        OptionError = -7,
        PropertyNotFound = -8,
        PropertyFormat = -9,
        PropertyUnavailable = -10,
        PropertyError = -11,
        Command = -12,
        LoadingFailed = -13,
        AoInitFailed = -14,
        VoInitFailed = -15,
        NothingToPlay = -16,
        UnknownFormat = -17,
        Unsupported = -18,
        NotImplemented = -19,
        Generic = -20
    }

    /// <summary>
    /// Log levels of mpv_request_log_messages and log message events (mpv_log_level in client.h).
    /// </summary>
    public enum MpvLogLevel
    {
        None = 0,
        Fatal = 10,
        Error = 20,
        Warn = 30,
        Info = 40,
        V = 50,
        Debug = 60,
        Trace = 70
    }

    /// <summary>
    /// Why a file ended (mpv_end_file_reason in client.h).
    /// </summary>
    public enum MpvEndFileReason
    {
        EndOfFile = 0,
        Stop = 2,
        Quit = 3,
        Error = 4,
        Redirect = 5
    }

    /// <summary>
    /// The events this wrapper handles (mpv_event_id in client.h).
    /// </summary>
    public enum MpvEventID
    {
        None = 0,
        Shutdown = 1,
        LogMessage = 2,
        EndFile = 7,
        FileLoaded = 8,
        PlaybackRestart = 21,
        PropertyChange = 22
    }
}
