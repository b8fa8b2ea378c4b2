/*
 * Copies a WPF BitmapSource's pixels into a locked 32-bit GDI+ bitmap and exposes that locked
 * buffer as a timestamped frame. Every property reads the BitmapData returned by the lock, so they
 * give zero, Undefined or IntPtr.Zero when no source was passed or after Dispose. The lock is held
 * for the object's whole lifetime and is released only by Dispose(true).
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    public class RsPlayerRendererImageData : RsPlayerImageDataBase, IDisposable
    {
        private Bitmap _bitmap;
        private BitmapData _bitmapData;
        private bool disposedValue;

        public override TimeSpan Time { get; }

        public override IntPtr Data => _bitmapData?.Scan0 ?? IntPtr.Zero;

        public override PixelFormat Format => _bitmapData?.PixelFormat ?? PixelFormat.Undefined;

        public override int Width => _bitmapData?.Width ?? 0;

        public override int Height => _bitmapData?.Height ?? 0;

        public override int Stride => _bitmapData?.Stride ?? 0;

        /// <summary>
        /// At 32 bits per pixel, a 640 by 480 frame has a stride of 2560, so Size is 2560 * 480 =
        /// 1228800 bytes.
        /// </summary>
        public override int Size => _bitmapData == null ? 0 : _bitmapData.Stride * _bitmapData.Height;

        public RsPlayerRendererImageData(BitmapSource source, TimeSpan time)
        {
            Time = time;
            if (source != null)
            {
                _bitmap = new Bitmap(source.PixelWidth, source.PixelHeight, PixelFormat.Format32bppRgb);
                _bitmapData = _bitmap.LockBits(new Rectangle(System.Drawing.Point.Empty, _bitmap.Size),
                    ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);

                // Int32Rect.Empty copies the whole source, and the buffer size given is the full
                // locked area, stride times height.
                source.CopyPixels(Int32Rect.Empty, _bitmapData.Scan0,
                    _bitmapData.Stride * _bitmapData.Height, _bitmapData.Stride);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // A finalizer run leaves the bitmap to its own finalizer, which may have run
                // already.
                if (disposing && _bitmap != null)
                {
                    // Unlocking first hands the buffer back to the bitmap, so any pointer taken
                    // from Data is invalid from here on.
                    _bitmap.UnlockBits(_bitmapData);
                    _bitmap.Dispose();
                    _bitmapData = null;
                    _bitmap = null;
                }

                disposedValue = true;
            }
        }

        ~RsPlayerRendererImageData()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
