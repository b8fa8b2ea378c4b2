using Mpv.NET.API;
using Mpv.NET.API.Interop;
using LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore.Interop;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    /// <summary>
    /// Draws mpv's video through its render API into an OpenGL framebuffer on a WGL context of a hidden
    /// window, reads the pixels back and shows them in a WPF <see cref="Image"/>. All GL work runs on the
    /// dispatcher thread; mpv's update callback only posts a render there.
    /// </summary>
    public class RsMediaPlayerOpenGlRenderer : IDisposable
    {
        #region Nested Types
        /// <summary>
        /// The OpenGL objects used for rendering.
        /// </summary>
        public class OpenGlState
        {
            public IntPtr WindowHandle;
            public IntPtr DeviceContext;
            public IntPtr RenderContext;
            public uint Framebuffer;
            public uint Renderbuffer;
            public uint Width;
            public uint Height;
        }

        /// <summary>
        /// Device-independent bitmap: 32 bits per pixel BGRA rows, top row first, in unmanaged memory.
        /// </summary>
        public class Dib : IDisposable
        {
            public int Width { get; }
            public int Height { get; }
            public int Stride => Width * 4;
            public int Size => Stride * Height;
            public IntPtr Bits { get; private set; }

            public Dib(int width, int height)
            {
                Width = width;
                Height = height;
                Bits = Marshal.AllocHGlobal(Math.Max(Size, 1));
            }

            public void Dispose()
            {
                if (Bits != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(Bits);
                    Bits = IntPtr.Zero;
                }
            }
        }
        #endregion // Nested Types

        #region Native (user32, gdi32)
        [StructLayout(LayoutKind.Sequential)]
        private struct PIXELFORMATDESCRIPTOR
        {
            public ushort nSize;
            public ushort nVersion;
            public uint dwFlags;
            public byte iPixelType;
            public byte cColorBits;
            public byte cRedBits, cRedShift, cGreenBits, cGreenShift, cBlueBits, cBlueShift, cAlphaBits, cAlphaShift;
            public byte cAccumBits, cAccumRedBits, cAccumGreenBits, cAccumBlueBits, cAccumAlphaBits;
            public byte cDepthBits;
            public byte cStencilBits;
            public byte cAuxBuffers;
            public byte iLayerType;
            public byte bReserved;
            public uint dwLayerMask;
            public uint dwVisibleMask;
            public uint dwDamageMask;
        }

        private const uint PFD_DRAW_TO_WINDOW = 0x00000004;
        private const uint PFD_SUPPORT_OPENGL = 0x00000020;
        private const uint PFD_DOUBLEBUFFER = 0x00000001;
        private const byte PFD_TYPE_RGBA = 0;
        private const uint GL_RGBA8 = 0x8058;

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int ChoosePixelFormat(IntPtr hdc, ref PIXELFORMATDESCRIPTOR ppfd);

        [DllImport("gdi32.dll")]
        private static extern bool SetPixelFormat(IntPtr hdc, int format, ref PIXELFORMATDESCRIPTOR ppfd);
        #endregion // Native (user32, gdi32)

        #region Fields
        private readonly RsInteropHelper _functions;
        private RsOpenGlInterop _gl => _functions.OpenGlInterop;
        private RsMpvInterop _mpvFunctions => _functions.MpvInterop;
        private Dispatcher _dispatcher;
        /// <summary>
        /// The WPF objects (Image, HwndSource, WriteableBitmap) are held as object, so that the player,
        /// which holds a renderer, still loads where WPF is missing (Mono).
        /// </summary>
        private object _image;
        private object _window;
        private object _bitmap;
        private object _lastRenderedSource;
        private OpenGlState _glState;
        private Dib _dib;
        private IntPtr _renderContext;
        /// <summary>
        /// Kept in fields so the garbage collector does not free delegates mpv still calls.
        /// </summary>
        private RsMpvInterop.MpvRenderUpdateFn _updateCallback;
        private RsMpvInterop.MpvGetProcAddressFn _getProcAddress;
        private bool _renderPending;
        private bool _forceClear;
        private bool _disposed;
        #endregion // Fields

        #region Events
        /// <summary>
        /// Raised after a frame is drawn and read back, before it is shown.
        /// </summary>
        public event EventHandler<RsMediaPlayerRenderedEventArgs> Rendered;

        /// <summary>
        /// Raised after a frame is shown in the image.
        /// </summary>
        public event EventHandler<RsMediaPlayerPresentedEventArgs> Presented;
        #endregion // Events

        /// <summary>
        /// The bitmap of the last frame shown, or null before the first.
        /// </summary>
        public BitmapSource LastRenderedSource => (BitmapSource)_lastRenderedSource;

        public RsMediaPlayerOpenGlRenderer(RsInteropHelper functions)
        {
            _functions = functions;
        }

        /// <summary>
        /// Makes the WGL context and the mpv render context; call on the dispatcher's thread.
        /// </summary>
        public void Initialize(Mpv.NET.API.Mpv mpv, Dispatcher dispatcher, Image image)
        {
            _dispatcher = dispatcher;
            _image = image;
            _glState = new OpenGlState();

            HwndSource window = new HwndSource(new HwndSourceParameters("RsMediaPlayerOpenGlRenderer") { Width = 1, Height = 1, WindowStyle = 0 });
            _window = window;
            _glState.WindowHandle = window.Handle;
            _glState.DeviceContext = GetDC(_glState.WindowHandle);

            PIXELFORMATDESCRIPTOR pfd = new PIXELFORMATDESCRIPTOR
            {
                nSize = (ushort)Marshal.SizeOf(typeof(PIXELFORMATDESCRIPTOR)),
                nVersion = 1,
                dwFlags = PFD_DRAW_TO_WINDOW | PFD_SUPPORT_OPENGL | PFD_DOUBLEBUFFER,
                iPixelType = PFD_TYPE_RGBA,
                cColorBits = 32,
                cDepthBits = 24,
                cStencilBits = 8,
            };
            SetPixelFormat(_glState.DeviceContext, ChoosePixelFormat(_glState.DeviceContext, ref pfd), ref pfd);

            _glState.RenderContext = _gl.wglCreateContext(_glState.DeviceContext);
            _gl.wglMakeCurrent(_glState.DeviceContext, _glState.RenderContext);
            _gl.LoadContextDependentFunctions();

            uint[] names = new uint[1];
            _gl.glGenFramebuffers(1, names);
            _glState.Framebuffer = names[0];
            _gl.glGenRenderbuffers(1, names);
            _glState.Renderbuffer = names[0];
            ResizeTarget(1, 1);

            _getProcAddress = (ctx, name) => _gl.TryLoadAnyGlFnPtr(name);
            IntPtr apiType = MpvMarshal.GetComPtrFromManagedUTF8String("opengl");
            IntPtr initParams = MarshalHelpers.StructureToPtr(new RsMpvInterop.mpv_opengl_init_params
            {
                GetProcAddress = Marshal.GetFunctionPointerForDelegate(_getProcAddress),
            });
            IntPtr parameters = MarshalHelpers.StructureArrayToPtr(new[]
            {
                new RsMpvInterop.mpv_render_param { Type = RsMpvInterop.MpvRenderParamType.ApiType, Data = apiType },
                new RsMpvInterop.mpv_render_param { Type = RsMpvInterop.MpvRenderParamType.OpenGlInitParams, Data = initParams },
                new RsMpvInterop.mpv_render_param { Type = RsMpvInterop.MpvRenderParamType.Invalid },
            });

            try
            {
                MpvError err = _mpvFunctions.RenderContextCreate(out _renderContext, mpv.Handle, parameters);
                if (err != MpvError.Success)
                {
                    throw new MpvAPIException($"Failed to create the mpv render context ({err}).");
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(parameters);
                Marshal.FreeCoTaskMem(initParams);
                Marshal.FreeCoTaskMem(apiType);
            }

            _updateCallback = ctx => RequestRender();
            _mpvFunctions.RenderContextSetUpdateCallback(_renderContext, _updateCallback, IntPtr.Zero);
        }

        /// <summary>
        /// The size of the video; the framebuffer follows it from the next frame.
        /// </summary>
        public void SetRenderSize(uint width, uint height)
        {
            if (_glState == null || width == 0 || height == 0)
                return;

            _gl.wglMakeCurrent(_glState.DeviceContext, _glState.RenderContext);
            ResizeTarget(width, height);
            RequestRender();
        }

        /// <summary>
        /// The next frame shown is blank, as after the media is unloaded.
        /// </summary>
        public void SetForceClear()
        {
            _forceClear = true;
            RequestRender();
        }

        #region Implementation
        private void ResizeTarget(uint width, uint height)
        {
            _glState.Width = width;
            _glState.Height = height;

            _gl.glBindRenderbuffer(RsOpenGlInterop.GL_RENDERBUFFER, _glState.Renderbuffer);
            _gl.glRenderbufferStorage(RsOpenGlInterop.GL_RENDERBUFFER, GL_RGBA8, width, height);
            _gl.glBindFramebuffer(RsOpenGlInterop.GL_FRAMEBUFFER, _glState.Framebuffer);
            _gl.glFramebufferRenderbuffer(RsOpenGlInterop.GL_FRAMEBUFFER, RsOpenGlInterop.GL_COLOR_ATTACHMENT0,
                RsOpenGlInterop.GL_RENDERBUFFER, _glState.Renderbuffer);

            _dib?.Dispose();
            _dib = new Dib((int)width, (int)height);
            _bitmap = new WriteableBitmap((int)width, (int)height, 96, 96, PixelFormats.Bgr32, null);
        }

        /// <summary>
        /// Called from any thread; coalesces requests into one render on the dispatcher.
        /// </summary>
        private void RequestRender()
        {
            if (_renderPending)
                return;

            _renderPending = true;
            _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Render));
        }

        private void Render()
        {
            _renderPending = false;
            if (_disposed)
                return;

            bool newFrame = (_mpvFunctions.RenderContextUpdate(_renderContext) & RsMpvInterop.MPV_RENDER_UPDATE_FRAME) != 0;
            if (!newFrame && !_forceClear)
                return;

            _gl.wglMakeCurrent(_glState.DeviceContext, _glState.RenderContext);
            _gl.glBindFramebuffer(RsOpenGlInterop.GL_FRAMEBUFFER, _glState.Framebuffer);

            if (_forceClear)
            {
                _forceClear = false;
                _gl.glClearColor(0, 0, 0, 1);
                _gl.glClear(RsOpenGlInterop.GL_COLOR_BUFFER_BIT);
            }
            else
            {
                RenderFrame();
            }

            // mpv leaves the default framebuffer bound after drawing, so the readback binds ours again.
            // Not flipped, so row 0 of the framebuffer is the top of the image, as the bitmap wants.
            _gl.glBindFramebuffer(RsOpenGlInterop.GL_FRAMEBUFFER, _glState.Framebuffer);
            _gl.glReadBuffer(RsOpenGlInterop.GL_COLOR_ATTACHMENT0);
            _gl.glReadPixels(0, 0, _glState.Width, _glState.Height, RsOpenGlInterop.GL_BGRA, RsOpenGlInterop.GL_UNSIGNED_BYTE, _dib.Bits);

            WriteableBitmap bitmap = (WriteableBitmap)_bitmap;
            bitmap.WritePixels(new Int32Rect(0, 0, _dib.Width, _dib.Height), _dib.Bits, _dib.Size, _dib.Stride);
            Rendered?.Invoke(this, new RsMediaPlayerRenderedEventArgs(_glState, _dib, bitmap));

            ((Image)_image).Source = bitmap;
            _lastRenderedSource = bitmap;
            Presented?.Invoke(this, new RsMediaPlayerPresentedEventArgs(bitmap));
        }

        private void RenderFrame()
        {
            IntPtr fbo = MarshalHelpers.StructureToPtr(new RsMpvInterop.mpv_opengl_fbo
            {
                Fbo = (int)_glState.Framebuffer,
                W = (int)_glState.Width,
                H = (int)_glState.Height,
            });
            IntPtr parameters = MarshalHelpers.StructureArrayToPtr(new[]
            {
                new RsMpvInterop.mpv_render_param { Type = RsMpvInterop.MpvRenderParamType.OpenGlFbo, Data = fbo },
                new RsMpvInterop.mpv_render_param { Type = RsMpvInterop.MpvRenderParamType.Invalid },
            });

            _mpvFunctions.RenderContextRender(_renderContext, parameters);

            Marshal.FreeCoTaskMem(parameters);
            Marshal.FreeCoTaskMem(fbo);
        }
        #endregion // Implementation

        /// <summary>
        /// Frees the render context (before the mpv instance it belongs to), then the GL objects and the
        /// window.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            if (_renderContext != IntPtr.Zero)
            {
                _mpvFunctions.RenderContextSetUpdateCallback(_renderContext, null, IntPtr.Zero);
                _mpvFunctions.RenderContextFree(_renderContext);
                _renderContext = IntPtr.Zero;
            }

            if (_glState != null)
            {
                _gl.wglMakeCurrent(_glState.DeviceContext, _glState.RenderContext);
                _gl.glDeleteFramebuffers(1, new[] { _glState.Framebuffer });
                _gl.glDeleteRenderbuffers(1, new[] { _glState.Renderbuffer });
                _gl.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
                _gl.wglDeleteContext(_glState.RenderContext);
                ReleaseDC(_glState.WindowHandle, _glState.DeviceContext);
                _glState = null;
            }

            ((HwndSource)_window)?.Dispose();
            _window = null;
            _dib?.Dispose();
            _dib = null;
        }
    }
}
