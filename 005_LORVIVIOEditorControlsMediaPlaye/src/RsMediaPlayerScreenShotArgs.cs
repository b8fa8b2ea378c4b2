/*
 * Event arguments that carry one captured frame from the player as image data.
 */
using System;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    public class RsMediaPlayerScreenShotArgs : EventArgs
    {
        public IRsPlayerImageData ImageData { get; }

        public RsMediaPlayerScreenShotArgs(IRsPlayerImageData imageData) => ImageData = imageData;
    }
}
