using System.Collections.Generic;
using System.Linq;
using System;
using System.Runtime.InteropServices;
using Mpv.NET.API;
using Mpv.NET.API.Interop;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore.Interop
{
    /// <summary>
    /// This class dynamically allocates memory for a structure mpv_node which is then passed to mpv_* methods.
    /// Dynamically allocated memory must be released so this class implements IDisposable to dispose of the allocated memory when it is done being used.
    /// This class is optimized for use within a using statement
    /// </summary>
    public class NodeRequest : IDisposable
    {
        /// <summary>
        /// Format decides which raw field is live and what CleanupExisting must free.
        /// </summary>
        RsMpvInterop.mpv_node _node;
        IntPtr _nativeListNodeArray;
        IntPtr _nativeNode;

        private bool _disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Create a NodeRequest and set the underlying mpv_node to NONE
        /// </summary>
        public NodeRequest()
        {
            _nativeListNodeArray = IntPtr.Zero;
            _nativeNode = IntPtr.Zero;
            _node = new RsMpvInterop.mpv_node
            {
                Format = MpvFormat.None
            };
        }

        /// <summary>
        /// Create a NodeRequest from a string
        /// </summary>
        /// <param name="data"></param>
        public NodeRequest(string data) : this()
        {
            SetString(data);
        }

        /// <summary>
        /// Create a NodeRequest from a list of NodeRequests
        /// </summary>
        /// <param name="data"></param>
        public NodeRequest(List<NodeRequest> data) : this()
        {
            SetNodeList(data);
        }

        /// <summary>
        /// Destructor, only gets called by garbage collector, after leaving scope in a using statement this should already be cleaned up.
        /// </summary>
        ~NodeRequest()
        {
            // Frees the unmanaged allocations when Dispose was never called.
            Dispose(false);
        }

        /// <summary>
        /// Set the underlying mpv_node to the string provided.
        /// </summary>
        /// <param name="data"></param>
        public void SetString(string data)
        {
            SetFormat(MpvFormat.String);
            // Freed with Marshal.FreeCoTaskMem in CleanupExisting, so this buffer must come from
            // the COM task allocator.
            _node.StringRaw = MpvMarshal.GetComPtrFromManagedUTF8String(data);
        }

        public void SetFlag(int data)
        {
            SetFormat(MpvFormat.Flag);
            _node.FlagRaw = data;
        }

        public void SetLong(long data)
        {
            SetFormat(MpvFormat.Int64);
            _node.LongRaw = data;
        }

        public void SetDouble(double data)
        {
            SetFormat(MpvFormat.Double);
            _node.DoubleRaw = data;
        }

        /// <summary>
        /// Set the underlying mpv_node to an mpv_node_list created from a list of NodeRequests
        /// </summary>
        /// <param name="nodes"></param>
        public void SetNodeList(List<NodeRequest> nodes)
        {
            // Frees any earlier value first, including a string or list from a previous Set call.
            SetFormat(MpvFormat.NodeArray);

            // Child structs are copied by value, so their string and list pointers are shared. The
            // children must stay undisposed while this node is in use, and later changes to them
            // are not seen here.
            var nodeList = nodes.Select(x => x._node).ToArray();
            _nativeListNodeArray = MarshalHelpers.StructureArrayToPtr(nodeList);

            var list = new RsMpvInterop.mpv_node_list();
            list.Num = nodes.Count;
            list.NodeArray = _nativeListNodeArray;
            _node.NodeListRaw = MarshalHelpers.StructureToPtr(list);
        }

        /// <summary>
        /// Get a pointer to an unmanaged object that the underlying mpv_node struct has been copied to.
        /// This is to pre-empt calling a mpv_command_node command which requires an mpv_node
        /// </summary>
        /// <returns></returns>
        public IntPtr GetNativePtr()
        {
            // Taken once from _node on the first call and reused until CleanupExisting clears it.
            if (_nativeNode == IntPtr.Zero)
            {
                _nativeNode = MarshalHelpers.StructureToPtr(_node);
            }
            return _nativeNode;
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // Moving to None releases whatever the current format owns.
                SetFormat(MpvFormat.None);
                _disposedValue = true;
            }
        }
        #endregion

        private void SetFormat(MpvFormat format)
        {
            if (_node.Format != MpvFormat.None)
            {
                CleanupExisting();
            }
            _node.Format = format;
        }

        private void CleanupExisting()
        {
            switch (_node.Format)
            {
                // Flag, Int64 and Double are stored inline and need no freeing.
                case MpvFormat.String: Marshal.FreeCoTaskMem(_node.StringRaw); break;
                case MpvFormat.NodeArray:
                    // The element array and the list struct are separate allocations. Child
                    // strings are left to their own NodeRequests.
                    Marshal.FreeCoTaskMem(_nativeListNodeArray);
                    Marshal.FreeCoTaskMem(_node.NodeListRaw);
                    break;
                case MpvFormat.OsdString:
                case MpvFormat.Node:
                case MpvFormat.NodeMap:
                case MpvFormat.ByteArray:
                    // No setter in this class produces these formats.
                    throw new MpvAPIException($"Unexpected data type({_node.Format}) in {nameof(NodeRequest)}");
            }

            // Zeroed so GetNativePtr copies the current value instead of returning freed memory.
            if (_nativeNode != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(_nativeNode);
                _nativeNode = IntPtr.Zero;
            }
        }
    }
}
