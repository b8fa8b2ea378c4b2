namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    public enum RsMediaPlayerLogMessageType
    {
        Message,
        Exception,
        Mpv
    }

    /// <summary>
    /// A log entry from the media player.
    /// </summary>
    public interface IRsMediaPlayerLogEvent
    {
        RsMediaPlayerLogMessageType Type { get; }

        string Text { get; }
    }
}
