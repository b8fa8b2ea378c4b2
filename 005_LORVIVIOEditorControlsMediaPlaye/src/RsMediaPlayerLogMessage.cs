using System;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    /// <summary>
    /// Media player simple string log event.
    /// </summary>
    public class RsMediaPlayerLogMessage : EventArgs, IRsMediaPlayerLogEvent
    {
        /// <summary>
        /// Gets the event log type.
        /// </summary>
        public RsMediaPlayerLogMessageType Type => RsMediaPlayerLogMessageType.Message;

        /// <summary>
        /// Gets the log message.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Instantiates a new instance fo the <see cref="RsMediaPlayerLogMessage"/> class.
        /// </summary>
        /// <param name="text"></param>
        public RsMediaPlayerLogMessage(string text) => Text = text;
    }
}
