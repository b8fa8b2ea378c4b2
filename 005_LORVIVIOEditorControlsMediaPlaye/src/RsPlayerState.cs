using System;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    /// <summary>
    /// Snapshot of the player. A struct, so <see cref="RsMediaPlayerCore.GetState"/> and the event
    /// arguments hand out copies.
    /// </summary>
    public struct RsPlayerState
    {
        public bool _isLoaded;
        public bool _isPlaying;
        public bool _isEof;
        public bool _isSeeking;
        public bool _loop;
        public TimeSpan _position;
        public TimeSpan _duration;
        public int _frameCount;
        public int _currentFrame;
        public string _mediaTitle;
        public string _mediaPath;
        public double _speed;
        /// <summary>
        /// 0 to 100.
        /// </summary>
        public int _volume;
        public long _width;
        public long _height;
    }

    /// <summary>
    /// Event data carrying the player state at the time of the event.
    /// </summary>
    public class RsMediaPlayerCorePlayerStateArgs : EventArgs
    {
        public RsPlayerState State { get; }

        public RsMediaPlayerCorePlayerStateArgs(RsPlayerState state) => State = state;
    }

    public enum RsPlayerTrackEntryType
    {
        Video,
        Audio,
        Subtitle
    }
}
