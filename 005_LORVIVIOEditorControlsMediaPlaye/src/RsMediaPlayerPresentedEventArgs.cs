using System.Windows.Media.Imaging;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    /// <summary>
    /// Provides data for the event that is raised upon presenting a video frame.
    /// </summary>
    public class RsMediaPlayerPresentedEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the bitmap of the presented frame.
        /// </summary>
        public BitmapSource BitmapSource
        {
            // Get-only auto-property, so it can be assigned only in the constructor and stays
            // fixed for the lifetime of the instance.
            get;
        }

        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RsMediaPlayerPresentedEventArgs" /> class.
        /// </summary>
        /// <param name="bitmapSource">The bitmap of the presented frame.</param>
        public RsMediaPlayerPresentedEventArgs(BitmapSource bitmapSource)
        {
            // No null check is made, so a null bitmap is stored and handed to handlers as is. The
            // stored reference is the caller's object, not a copy.
            BitmapSource = bitmapSource;
        }

        #endregion // Constructors
    }
}
