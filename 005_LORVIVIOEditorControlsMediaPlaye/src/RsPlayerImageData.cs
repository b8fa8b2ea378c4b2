/*
 * Describes a raw frame buffer by its pixel pointer, format, dimensions and stride, and can turn
 * it into a GDI+ Bitmap. The mpv subclass only stores the values it is given.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    public abstract class RsPlayerImageDataBase : IRsPlayerImageData
    {
        public abstract TimeSpan Time { get; }
        public abstract IntPtr Data { get; }
        public abstract PixelFormat Format { get; }
        public abstract int Width { get; }
        public abstract int Height { get; }
        public abstract int Stride { get; }
        public abstract int Size { get; }

        /// <summary>
        /// The Bitmap wraps the memory at Data without copying it, so the buffer must stay alive
        /// and unchanged while the bitmap is in use. GDI+ also requires Stride to be a multiple of
        /// four.
        /// </summary>
        public Bitmap MakeBitmap()
        {
            return new Bitmap(Width, Height, Stride, Format, Data);
        }
    }

    public class RsPlayerMpvImageData : RsPlayerImageDataBase
    {
        public override TimeSpan Time { get; }
        public override IntPtr Data { get; }
        public override PixelFormat Format { get; }
        public override int Width { get; }
        public override int Height { get; }
        public override int Stride { get; }
        public override int Size { get; }

        public RsPlayerMpvImageData(TimeSpan time, IntPtr data, PixelFormat format, int width, int height, int stride, int size)
        {
            Time = time;
            Data = data;
            Format = format;
            Width = width;
            Height = height;
            Stride = stride;
            Size = size;
        }
    }
}
