using System;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    /// <summary>
    /// Provides data for the event that is raised when a track is returned.
    /// </summary>
    public class RsMediaPlayerTrackInfoArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the track information.
        /// </summary>
        public RsPlayerTrackInfo TrackInfo
        {
            // Get-only, so the track information cannot be replaced after the event arguments are
            // created.
            get;
        }

        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RsMediaPlayerTrackInfoArgs" /> class.
        /// </summary>
        /// <param name="info">The track information.</param>
        public RsMediaPlayerTrackInfoArgs(RsPlayerTrackInfo info)
        {
            // The argument is stored without a null check, so TrackInfo is null whenever null is
            // passed in.
            TrackInfo = info;
        }

        #endregion // Constructors
    }
}
