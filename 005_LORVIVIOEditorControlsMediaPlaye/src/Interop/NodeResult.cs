/*
 * Wraps an mpv_node, either read from a native pointer or passed in by value, and exposes its
 * payload through typed accessors that check the node's format first and throw MpvAPIException on
 * a mismatch. When built from a pointer, the struct is copied out once at construction and the
 * pointer is kept only for release. Dispose frees the node's contents through the stored interop
 * functions, then releases the pointer block with FreeCoTaskMem. A node passed by value owns no
 * pointer, so disposing it frees nothing.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Mpv.NET.API;
using Mpv.NET.API.Interop;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore.Interop
{
    public class NodeResult : IDisposable
    {
        #region IDispose
        private bool _disposedValue = false; // To detect redundant calls

        #endregion

        RsMpvInterop _functions;
        IntPtr _nativePtr;
        /// <summary>
        /// Stays null when the native pointer was zero; Format then reports None and every typed
        /// accessor throws.
        /// </summary>
        RsMpvInterop.mpv_node? _node;

        public MpvError ReturnCode { get; }

        public MpvFormat Format => (_node?.Format ?? MpvFormat.None);

        public string DataString
        {
            get
            {
                if (Format == MpvFormat.String)
                {
                    // Reads through the string pointer held in the node, so it should be called
                    // before Dispose releases the node contents.
                    return MpvMarshal.GetManagedUTF8StringFromPtr(_node.Value.StringRaw);
                }
                else
                {
                    throw new MpvAPIException("Data is not a string");
                }
            }
        }

        public int DataFlag
        {
            get
            {
                if (Format == MpvFormat.Flag)
                {
                    return _node.Value.FlagRaw;
                }
                else
                {
                    throw new MpvAPIException("Data is not a flag");
                }
            }
        }

        public long DataLong
        {
            get
            {
                if (Format == MpvFormat.Int64)
                {
                    return _node.Value.LongRaw;
                }
                else
                {
                    throw new MpvAPIException("Data is not a long");
                }
            }
        }

        public double DataDouble
        {
            get
            {
                if (Format == MpvFormat.Double)
                {
                    return _node.Value.DoubleRaw;
                }
                else
                {
                    throw new MpvAPIException("Data is not a double");
                }
            }
        }

        public RsMpvInterop.mpv_node_list? DataNode
        {
            get
            {
                // Both formats carry an mpv_node_list; a zero list pointer returns null instead of
                // throwing.
                if (Format == MpvFormat.NodeArray || Format == MpvFormat.NodeMap)
                {
                    if (_node.Value.NodeListRaw == IntPtr.Zero)
                    {
                        return null;
                    }
                    return MpvMarshal.PtrToStructure<RsMpvInterop.mpv_node_list>(_node.Value.NodeListRaw);
                }
                else
                {
                    throw new MpvAPIException("Data is not a node array or node map");
                }
            }
        }

        public RsMpvInterop.mpv_byte_array? DataByteArray
        {
            get
            {
                if (Format == MpvFormat.ByteArray)
                {
                    // As with DataNode, a zero pointer gives null rather than an exception.
                    if (_node.Value.MpvByteArrayRaw == IntPtr.Zero)
                    {
                        return null;
                    }
                    return MpvMarshal.PtrToStructure<RsMpvInterop.mpv_byte_array>(_node.Value.MpvByteArrayRaw);
                }
                else
                {
                    throw new MpvAPIException("Data is not a byte array");
                }
            }
        }

        /// <summary>
        /// Create a NodeResult from a given return code
        /// </summary>
        /// <param name="functions"></param>
        /// <param name="returnCode"></param>
        private NodeResult(RsInteropHelper functions, MpvError returnCode)
        {
            // Only the MpvInterop part of the helper is kept, because Dispose needs it to free
            // node contents.
            _functions = functions.MpvInterop;
            ReturnCode = returnCode;
        }

        /// <summary>
        /// Create a NodeResult from an unmanaged pointer and a return code.
        /// </summary>
        /// <param name="functions"></param>
        /// <param name="returnCode"></param>
        /// <param name="nativePtr"></param>
        public NodeResult(RsInteropHelper functions, MpvError returnCode, IntPtr nativePtr) : this(functions, returnCode)
        {
            _nativePtr = nativePtr;
            if (_nativePtr != IntPtr.Zero)
            {
                // Accessors read this copy, while _nativePtr is kept solely so Dispose can release
                // the native memory.
                _node = MpvMarshal.PtrToStructure<RsMpvInterop.mpv_node>(_nativePtr);
            }
        }

        /// <summary>
        /// Create a NodeResult with no need for return code.
        /// This is so that I can pass an mpv_node around as a method parameter.
        /// </summary>
        /// <param name="functions"></param>
        /// <param name="node"></param>
        public NodeResult(RsInteropHelper functions, RsMpvInterop.mpv_node node) : this(functions, MpvError.Success)
        {
            // No native memory is owned here, so Dispose frees nothing and the caller keeps
            // responsibility for any memory the node points to.
            _nativePtr = IntPtr.Zero;
            _node = node;
        }

        #region IDisposable Support

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (_nativePtr != IntPtr.Zero)
                {
                    // Contents are released while the node block is still allocated; the block
                    // itself is freed only afterwards.
                    _functions.FreeNodeContents(_nativePtr);
                    Marshal.FreeCoTaskMem(_nativePtr);
                }
                // Set even when there was no pointer, so a second Dispose call or a later
                // finalizer run does nothing.
                _disposedValue = true;
            }
        }

        ~NodeResult()
        {
            // The disposing flag is not consulted, so the finalizer releases native memory the
            // same way an explicit Dispose does.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Skips the finalizer once memory is released, since running it again would only hit
            // the already-disposed guard.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
