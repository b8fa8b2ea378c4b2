/*
 * Owns one mpv interop wrapper, loaded from the given library path, and one OpenGL interop
 * wrapper; it creates both in the constructor and disposes both together through the standard
 * dispose pattern.
 */
using System;
using LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore.Interop;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    public class RsInteropHelper : IDisposable
    {
        private bool disposedValue;

        public RsMpvInterop MpvInterop { get; private set; }

        public RsOpenGlInterop OpenGlInterop { get; private set; }

        public RsInteropHelper(string mpvDllPath)
        {
            MpvInterop = new RsMpvInterop(mpvDllPath);
            OpenGlInterop = new RsOpenGlInterop();
        }

        /// <summary>
        /// Runs its body once, and later calls do nothing. Only the disposing path releases and
        /// nulls the wrappers, so after Dispose both properties return null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    MpvInterop.Dispose();
                    OpenGlInterop.Dispose();
                    MpvInterop = null;
                    OpenGlInterop = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
