/*
 * Loads an mpv library at run time and exposes its C functions as managed delegates. The
 * constructor calls LoadLibrary, then resolves each export by name through GetProcAddress and
 * wraps the pointer in a Cdecl delegate; a missing library or export makes it throw
 * MpvAPIException. The IMpvFunctions members forward straight to these private delegates, and the
 * render API is exposed as public delegate properties for an OpenGL renderer. The nested structs
 * mirror mpv's C layouts so nodes and render parameters can be marshalled. The expected order is
 * construct, call, then Dispose, after which the delegates must not be called because the module
 * may be unloaded.
 */
using System;
using System.Runtime.InteropServices;
using Mpv.NET.API;
using Mpv.NET.API.Interop;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore.Interop
{
    /// <summary>
    /// Loads the mpv library found by the player and resolves the client and render functions it uses.
    /// </summary>
    public class RsMpvInterop : IMpvFunctions, IDisposable
    {
        #region Structures (client.h)
        /// <summary>
        /// mpv_node: a union of the values below, then the format that says which one is live.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 16)]
        public struct mpv_node
        {
            /// <summary>
            /// Every field at offset 0 overlays the same 8 bytes. Only the one that matches Format
            /// holds a meaningful value; reading any other reinterprets those bytes.
            /// </summary>
            [FieldOffset(0)] public IntPtr StringRaw;
            /// <summary>
            /// FlagRaw reads only the low 4 bytes of the union.
            /// </summary>
            [FieldOffset(0)] public int FlagRaw;
            [FieldOffset(0)] public long LongRaw;
            [FieldOffset(0)] public double DoubleRaw;
            [FieldOffset(0)] public IntPtr NodeListRaw;
            [FieldOffset(0)] public IntPtr MpvByteArrayRaw;
            /// <summary>
            /// Format sits at offset 8 on both 32-bit and 64-bit processes, because long and double
            /// already make the union 8 bytes wide. Size = 16 pads the struct after this 4-byte
            /// field.
            /// </summary>
            [FieldOffset(8)] public MpvFormat Format;
        }

        /// <summary>
        /// mpv_node_list: Num values, and for a map Num keys.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct mpv_node_list
        {
            /// <summary>
            /// NodeArray points to Num consecutive mpv_node values. On 64-bit, sequential layout
            /// inserts 4 bytes of padding after Num so the pointers stay aligned.
            /// </summary>
            public int Num;
            public IntPtr NodeArray;
            /// <summary>
            /// Keys is an array of Num UTF-8 string pointers. MarshalHelpers.PtrArrayToString
            /// returns all nulls when this is IntPtr.Zero.
            /// </summary>
            public IntPtr Keys;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct mpv_byte_array
        {
            /// <summary>
            /// Data points to Size bytes of raw data.
            /// </summary>
            public IntPtr Data;
            public ulong Size;
        }

        /// <summary>
        /// mpv_render_param (render.h): a type from <see cref="MpvRenderParamType"/> and a pointer to its
        /// data; a list of them ends with type 0.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct mpv_render_param
        {
            /// <summary>
            /// A parameter list is passed as consecutive entries, and the final entry has Type set
            /// to MpvRenderParamType.Invalid.
            /// </summary>
            public int Type;
            public IntPtr Data;
        }

        /// <summary>
        /// mpv_render_param_type values the renderer passes (render.h).
        /// </summary>
        public static class MpvRenderParamType
        {
            /// <summary>
            /// Invalid (0) is the terminator entry of a render parameter list, not a usable type.
            /// </summary>
            public const int Invalid = 0;
            public const int ApiType = 1;
            public const int OpenGlInitParams = 2;
            public const int OpenGlFbo = 3;
            public const int FlipY = 4;
        }

        /// <summary>
        /// mpv_opengl_init_params (render_gl.h).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct mpv_opengl_init_params
        {
            /// <summary>
            /// If this pointer is made from an MpvGetProcAddressFn delegate, that delegate must
            /// stay referenced for as long as mpv may call it. Otherwise the garbage collector can
            /// reclaim it.
            /// </summary>
            public IntPtr GetProcAddress;
            public IntPtr GetProcAddressCtx;
        }

        /// <summary>
        /// mpv_opengl_fbo (render_gl.h).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct mpv_opengl_fbo
        {
            public int Fbo;
            /// <summary>
            /// W and H give the framebuffer size in pixels that mpv renders into.
            /// </summary>
            public int W;
            public int H;
            public int InternalFormat;
        }
        #endregion // Structures (client.h)

        #region Prototypes
        /// <summary>
        /// Every prototype uses Cdecl to match mpv's C exports. Property names are passed as byte
        /// arrays of UTF-8 text, the form that GetProperty builds with MpvMarshal.GetUtf8Bytes.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate IntPtr MpvCreate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate MpvError MpvInitialize(IntPtr ctx);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void MpvTerminateDestroy(IntPtr ctx);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate IntPtr MpvErrorString(MpvError error);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate MpvError MpvCommand(IntPtr ctx, IntPtr args);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate MpvError MpvCommandNode(IntPtr ctx, IntPtr args, IntPtr result);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate MpvError MpvSetPropertyString(IntPtr ctx, byte[] name, byte[] data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate IntPtr MpvGetPropertyString(IntPtr ctx, byte[] name);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate MpvError MpvSetProperty(IntPtr ctx, byte[] name, MpvFormat format, byte[] data);
        /// <summary>
        /// MpvGetProperty and MpvGetPropertyPtr bind the same export. The first writes into a
        /// managed buffer; the second writes into a native block such as an mpv_node.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate MpvError MpvGetProperty(IntPtr ctx, byte[] name, MpvFormat format, byte[] data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate MpvError MpvGetPropertyPtr(IntPtr ctx, byte[] name, MpvFormat format, IntPtr data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void MpvFree(IntPtr data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void MpvFreeNodeContents(IntPtr node);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate MpvError MpvObserveProperty(IntPtr ctx, ulong replyUserData, byte[] name, MpvFormat format);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int MpvUnobserveProperty(IntPtr ctx, ulong registeredReplyUserData);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate MpvError MpvRequestLogMessages(IntPtr ctx, byte[] minLevel);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate IntPtr MpvWaitEvent(IntPtr ctx, double timeout);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void MpvWakeup(IntPtr ctx);

        /// <summary>
        /// The render API (render.h), used by the OpenGL renderer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate MpvError MpvRenderContextCreate(out IntPtr res, IntPtr mpv, IntPtr parameters);
        /// <summary>
        /// mpv may call this update callback from its own thread. The delegate passed in must stay
        /// referenced while the callback is registered.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void MpvRenderUpdateFn(IntPtr cbCtx);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void MpvRenderContextSetUpdateCallback(IntPtr ctx, MpvRenderUpdateFn callback, IntPtr callbackCtx);
        /// <summary>
        /// The return value is a set of bit flags. For example, a result of 1 gives 1 &amp;
        /// MPV_RENDER_UPDATE_FRAME != 0, meaning a new frame should be rendered.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate ulong MpvRenderContextUpdate(IntPtr ctx);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate MpvError MpvRenderContextRender(IntPtr ctx, IntPtr parameters);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void MpvRenderContextFree(IntPtr ctx);
        /// <summary>
        /// get_proc_address of mpv_opengl_init_params.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate IntPtr MpvGetProcAddressFn(IntPtr ctx, [MarshalAs(UnmanagedType.LPStr)] string name);

        /// <summary>
        /// Bit of the mpv_render_context_update result that asks for a new frame.
        /// </summary>
        public const ulong MPV_RENDER_UPDATE_FRAME = 1;
        #endregion // Prototypes

        /// <summary>
        /// The module handle from LoadLibrary; Dispose sets it back to zero.
        /// </summary>
        private IntPtr _dllHandle;
        private bool _disposed;

        /// <summary>
        /// These delegates wrap addresses inside the loaded module. They are valid only while
        /// _dllHandle is loaded.
        /// </summary>
        private MpvCreate _create;
        private MpvInitialize _initialize;
        private MpvTerminateDestroy _terminateDestroy;
        private MpvErrorString _errorString;
        private MpvCommand _command;
        private MpvCommandNode _commandNode;
        private MpvSetPropertyString _setPropertyString;
        private MpvGetPropertyString _getPropertyString;
        private MpvSetProperty _setProperty;
        private MpvGetProperty _getProperty;
        private MpvGetPropertyPtr _getPropertyPtr;
        private MpvFree _free;
        private MpvFreeNodeContents _freeNodeContents;
        private MpvObserveProperty _observeProperty;
        private MpvUnobserveProperty _unobserveProperty;
        private MpvRequestLogMessages _requestLogMessages;
        private MpvWaitEvent _waitEvent;
        private MpvWakeup _wakeup;

        /// <summary>
        /// The render delegates are set once in the constructor and are public so the renderer can
        /// call the render API directly.
        /// </summary>
        public MpvRenderContextCreate RenderContextCreate { get; private set; }
        public MpvRenderContextSetUpdateCallback RenderContextSetUpdateCallback { get; private set; }
        public MpvRenderContextUpdate RenderContextUpdate { get; private set; }
        public MpvRenderContextRender RenderContextRender { get; private set; }
        public MpvRenderContextFree RenderContextFree { get; private set; }

        /// <summary>
        /// Loads the library at the path and resolves every function; throws when either fails.
        /// </summary>
        public RsMpvInterop(string dllPath)
        {
            // LoadLibrary returns IntPtr.Zero on failure; in that case nothing is loaded, and the
            // constructor throws before resolving anything.
            _dllHandle = RsMicrosoftInterop.LoadLibrary(dllPath);
            if (_dllHandle == IntPtr.Zero)
            {
                throw new MpvAPIException($"Failed to load the mpv library {dllPath}.");
            }

            // Each Load call throws on the first export the library lacks, so a successfully
            // constructed instance has every delegate set.
            _create = Load<MpvCreate>("mpv_create");
            _initialize = Load<MpvInitialize>("mpv_initialize");
            _terminateDestroy = Load<MpvTerminateDestroy>("mpv_terminate_destroy");
            _errorString = Load<MpvErrorString>("mpv_error_string");
            _command = Load<MpvCommand>("mpv_command");
            _commandNode = Load<MpvCommandNode>("mpv_command_node");
            _setPropertyString = Load<MpvSetPropertyString>("mpv_set_property_string");
            _getPropertyString = Load<MpvGetPropertyString>("mpv_get_property_string");
            _setProperty = Load<MpvSetProperty>("mpv_set_property");
            _getProperty = Load<MpvGetProperty>("mpv_get_property");
            // This binds mpv_get_property a second time under another signature, so the node
            // overload of GetProperty can pass a native pointer.
            _getPropertyPtr = Load<MpvGetPropertyPtr>("mpv_get_property");
            _free = Load<MpvFree>("mpv_free");
            _freeNodeContents = Load<MpvFreeNodeContents>("mpv_free_node_contents");
            _observeProperty = Load<MpvObserveProperty>("mpv_observe_property");
            _unobserveProperty = Load<MpvUnobserveProperty>("mpv_unobserve_property");
            _requestLogMessages = Load<MpvRequestLogMessages>("mpv_request_log_messages");
            _waitEvent = Load<MpvWaitEvent>("mpv_wait_event");
            _wakeup = Load<MpvWakeup>("mpv_wakeup");

            RenderContextCreate = Load<MpvRenderContextCreate>("mpv_render_context_create");
            RenderContextSetUpdateCallback = Load<MpvRenderContextSetUpdateCallback>("mpv_render_context_set_update_callback");
            RenderContextUpdate = Load<MpvRenderContextUpdate>("mpv_render_context_update");
            RenderContextRender = Load<MpvRenderContextRender>("mpv_render_context_render");
            RenderContextFree = Load<MpvRenderContextFree>("mpv_render_context_free");
        }

        /// <summary>
        /// The class constraint lets the result be cast with `as T`. T must be a delegate type, or
        /// GetDelegateForFunctionPointer throws.
        /// </summary>
        private T Load<T>(string fnName) where T : class
        {
            IntPtr ptr = RsMicrosoftInterop.LoadNativeFnPtr(_dllHandle, fnName);
            if (ptr == IntPtr.Zero)
            {
                throw new MpvAPIException($"Failed to resolve {fnName} in the mpv library.");
            }

            return Marshal.GetDelegateForFunctionPointer(ptr, typeof(T)) as T;
        }

        #region IMpvFunctions
        public IntPtr Create() => _create();
        public MpvError Initialize(IntPtr ctx) => _initialize(ctx);
        public void TerminateDestroy(IntPtr ctx) => _terminateDestroy(ctx);
        /// <summary>
        /// The error text is converted to a managed string right away, and no Free is called on it.
        /// </summary>
        public string ErrorString(MpvError error) => MpvMarshal.GetManagedUTF8StringFromPtr(_errorString(error));
        public MpvError Command(IntPtr ctx, IntPtr args) => _command(ctx, args);
        public MpvError SetPropertyString(IntPtr ctx, byte[] name, byte[] data) => _setPropertyString(ctx, name, data);
        /// <summary>
        /// This returns the raw native pointer. The caller converts it and releases it with Free.
        /// </summary>
        public IntPtr GetPropertyString(IntPtr ctx, byte[] name) => _getPropertyString(ctx, name);
        public MpvError SetProperty(IntPtr ctx, byte[] name, MpvFormat format, byte[] data) => _setProperty(ctx, name, format, data);
        public MpvError GetProperty(IntPtr ctx, byte[] name, MpvFormat format, byte[] data) => _getProperty(ctx, name, format, data);
        public void Free(IntPtr data) => _free(data);
        public MpvError ObserveProperty(IntPtr ctx, ulong replyUserData, byte[] name, MpvFormat format) => _observeProperty(ctx, replyUserData, name, format);
        public int UnobserveProperty(IntPtr ctx, ulong registeredReplyUserData) => _unobserveProperty(ctx, registeredReplyUserData);
        public MpvError RequestLogMessages(IntPtr ctx, byte[] minLevel) => _requestLogMessages(ctx, minLevel);
        public IntPtr WaitEvent(IntPtr ctx, double timeout) => _waitEvent(ctx, timeout);
        public void Wakeup(IntPtr ctx) => _wakeup(ctx);
        #endregion // IMpvFunctions

        #region Node functions
        /// <summary>
        /// mpv_command_node: args and result each point to an mpv_node; the result's contents are freed
        /// with <see cref="FreeNodeContents"/>.
        /// </summary>
        public MpvError CommandNode(IntPtr ctx, IntPtr args, IntPtr result) => _commandNode(ctx, args, result);

        /// <summary>
        /// mpv_get_property into a new mpv_node block (from the COM task allocator) handed back in data.
        /// </summary>
        public MpvError GetProperty(IntPtr ctx, string name, MpvFormat format, out IntPtr data)
        {
            // A zeroed node block is allocated before the call, so it exists even when mpv returns
            // an error. The caller frees its contents with FreeNodeContents, then frees the block
            // itself with Marshal.FreeCoTaskMem.
            data = MarshalHelpers.StructureToPtr(new mpv_node());
            return _getPropertyPtr(ctx, MpvMarshal.GetUtf8Bytes(name), format, data);
        }

        /// <summary>
        /// mpv_free_node_contents: frees what mpv allocated inside the node, not the node itself.
        /// </summary>
        public void FreeNodeContents(IntPtr node) => _freeNodeContents(node);
        #endregion // Node functions

        public void Dispose()
        {
            // The _disposed flag makes later Dispose calls do nothing. Because the class has no
            // finalizer, the library is released only through Dispose.
            if (!_disposed)
            {
                if (_dllHandle != IntPtr.Zero)
                {
                    // The result of FreeLibrary is ignored. The handle is cleared either way so it
                    // is never freed twice.
                    RsMicrosoftInterop.FreeLibrary(_dllHandle);
                    _dllHandle = IntPtr.Zero;
                }
                _disposed = true;
            }
        }
    }
}
