using System;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    /// <summary>
    /// Media player exception log event.
    /// </summary>
    public class RsMediaPlayerLogException : EventArgs, IRsMediaPlayerLogEvent
    {
        /// <summary>
        /// Gets the event log type.
        /// </summary>
        public RsMediaPlayerLogMessageType Type => RsMediaPlayerLogMessageType.Exception;

        /// <summary>
        /// Gets the exception string.
        /// </summary>
        public string Text => Ex?.ToString();

        /// <summary>
        /// Gets the contained exception.
        /// </summary>
        public Exception Ex { get; }

        /// <summary>
        /// Instantiates a new instance of the <see cref="RsMediaPlayerLogException"/> class.
        /// </summary>
        /// <param name="e"></param>
        public RsMediaPlayerLogException(Exception e) => Ex = e;
    }
}
