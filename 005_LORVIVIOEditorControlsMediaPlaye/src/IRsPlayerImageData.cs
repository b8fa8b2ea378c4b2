using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    /// <summary>
    /// A captured frame: its media time and its raw pixels.
    /// </summary>
    public interface IRsPlayerImageData
    {
        TimeSpan Time { get; }
        IntPtr Data { get; }
        PixelFormat Format { get; }
        int Width { get; }
        int Height { get; }
        int Stride { get; }
        int Size { get; }

        Bitmap MakeBitmap();
    }
}
