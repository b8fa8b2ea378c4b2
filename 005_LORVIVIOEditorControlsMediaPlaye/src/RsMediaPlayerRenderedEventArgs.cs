using System.Windows.Media.Imaging;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    /// <summary>
    /// Provides data for the event that is raised upon rendering a video frame.
    /// </summary>
    public class RsMediaPlayerRenderedEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the OpenGL state used for rendering.
        /// </summary>
        public RsMediaPlayerOpenGlRenderer.OpenGlState OpenGlState
        {
            // All three properties are get-only and set once in the constructor, so handlers see
            // one consistent snapshot of state, DIB and bitmap.
            get;
        }

        /// <summary>
        /// Gets the device-independent bitmap of the rendered frame.
        /// </summary>
        public RsMediaPlayerOpenGlRenderer.Dib Dib
        {
            get;
        }

        /// <summary>
        /// Gets the bitmap of the rendered frame.
        /// </summary>
        public BitmapSource BitmapSource
        {
            get;
        }

        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RsMediaPlayerRenderedEventArgs" /> class.
        /// </summary>
        /// <param name="openGlState">The OpenGL state used for rendering.</param>
        /// <param name="dib">The device-independent bitmap of the rendered frame.</param>
        /// <param name="bitmapSource">The bitmap of the rendered frame.</param>
        public RsMediaPlayerRenderedEventArgs(
            RsMediaPlayerOpenGlRenderer.OpenGlState openGlState,
            RsMediaPlayerOpenGlRenderer.Dib dib,
            BitmapSource bitmapSource)
        {
            // Each argument is stored as given, with no validation and no null check. Handlers
            // must allow for null in any of the three values.
            OpenGlState = openGlState;
            Dib = dib;
            BitmapSource = bitmapSource;
        }

        #endregion // Constructors
    }
}
