using Mpv.NET.API;
using System;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    /// <summary>
    /// Media player MPV log event.
    /// </summary>
    public class RsMediaPlayerLogMpv : EventArgs, IRsMediaPlayerLogEvent
    {
        /// <summary>
        /// Gets the event log type.
        /// </summary>
        public RsMediaPlayerLogMessageType Type => RsMediaPlayerLogMessageType.Mpv;

        /// <summary>
        /// Gets the log message.
        /// </summary>
        public string Text => $"<{MpvLog.LogLevel}>[{MpvLog.Prefix}]{MpvLog.Text}";

        /// <summary>
        /// Gets the contained MPV log.
        /// </summary>
        public MpvLogMessage MpvLog { get; }

        /// <summary>
        /// Instantiates a new instance of the <see cref="RsMediaPlayerLogMpv"/> class.
        /// </summary>
        /// <param name="mpvLog"></param>
        public RsMediaPlayerLogMpv(MpvLogMessage mpvLog) => MpvLog = mpvLog;
    }
}
