using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer
{
    /// <summary>
    /// The screenshot and connection-URL members of the remote viewer utilities.
    /// </summary>
    public static partial class RemoteViewerUtils
    {
        /// <summary>
        /// A frozen copy of the bitmap's pixels, so the bitmap (and any memory it wraps) can be
        /// released once this returns.
        /// </summary>
        public static BitmapSource ConvertBitmapToBitmapSource(Bitmap bitmap)
        {
            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(rect, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                BitmapSource source = BitmapSource.Create(
                    data.Width,
                    data.Height,
                    bitmap.HorizontalResolution,
                    bitmap.VerticalResolution,
                    PixelFormats.Bgra32,
                    null,
                    data.Scan0,
                    data.Stride * data.Height,
                    data.Stride);
                source.Freeze();
                return source;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        /// <summary>
        /// A bitmap holding its own copy of the source's pixels, so the source (and any stream it
        /// was decoded from) can be released once this returns.
        /// </summary>
        public static Bitmap ConvertBitmapSourceToBitmap(BitmapSource bitmapSource)
        {
            FormatConvertedBitmap converted = new FormatConvertedBitmap(bitmapSource, PixelFormats.Bgra32, null, 0);
            Bitmap bitmap = new Bitmap(converted.PixelWidth, converted.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            bitmap.SetResolution((float)bitmapSource.DpiX, (float)bitmapSource.DpiY);
            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(rect, ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                converted.CopyPixels(System.Windows.Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }

            return bitmap;
        }

        /// <summary>
        /// The remote viewing URL of the host on the platform, with the options as query
        /// parameters (e.g. orbis://hostname?skip_bandwidth_test=false&amp;adaptive_streaming=true).
        /// </summary>
        public static string CreateSceConnectionUrl(LORVIVIO.Platform.Platform platform, string hostName, IDictionary<string, string> options)
        {
            string scheme;
            switch (platform)
            {
                case LORVIVIO.Platform.Platform.Orbis:
                case LORVIVIO.Platform.Platform.PS4DevkitNeo:
                    scheme = "orbis";
                    break;
                case LORVIVIO.Platform.Platform.Prospero:
                    scheme = "prospero";
                    break;
                default:
                    throw new NotSupportedException($"No SCE remote viewing on platform {platform}.");
            }

            string url = $"{scheme}://{hostName}";
            if (options != null && options.Count > 0)
            {
                url += "?" + String.Join("&", options.Select(x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value)));
            }

            return url;
        }
    } // LORVIVIO.Editor.Controls.ConsoleRemoteViewer.RemoteViewerUtils {Class}
} // LORVIVIO.Editor.Controls.ConsoleRemoteViewer {Namespace}
