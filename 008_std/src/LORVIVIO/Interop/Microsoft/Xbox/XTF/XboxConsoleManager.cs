using System;
using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.Microsoft.Xbox.XTF
{
    public partial class XboxConsoleManager : IDisposable
    {
        private unsafe XboxConsoleManagerImpl* m_impl;

        /// <summary>
        /// Allocates the native manager; Create must succeed before it is used.
        /// </summary>
        public unsafe XboxConsoleManager()
        {
            m_impl = (XboxConsoleManagerImpl*)Module1.@new(32ul);
            Module1.XboxConsoleManagerImpl_Construct(m_impl);
        }

        /// <summary>
        /// Creates the Xbox Tools Framework console manager.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Create()
        {
            return Module1.XboxConsoleManagerImpl_Create(m_impl);
        }

        /// <summary>
        /// Calls callback once for each console the manager knows, with its game address; false
        /// when the consoles could not be enumerated.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GetConsoles(Action<XboxConsoleData> callback)
        {
            return Module1.XboxConsoleManagerImpl_EnumerateConsoles(m_impl, address => callback(new XboxConsoleData(address)));
        }

        /// <summary>
        /// Replaces data with the default console's; false, leaving data as it was, when there is
        /// no default console.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GetDefaultConsole(ref XboxConsoleData data)
        {
            string address;
            if (!Module1.XboxConsoleManagerImpl_GetDefaultConsole(m_impl, out address))
            {
                return false;
            }
            data = new XboxConsoleData(address);
            return true;
        }

        /// <summary>
        /// Releases the XTF console manager and frees the native manager; later calls do nothing.
        /// </summary>
        private unsafe void DisposeUnmanagedResources()
        {
            if (m_impl == null)
            {
                return;
            }
            Module1.XboxConsoleManagerImpl_Release(m_impl);
            Module1.delete(m_impl, 32ul);
            m_impl = null;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Passing false releases nothing here.
            if (disposing)
            {
                DisposeUnmanagedResources();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Skip finalization once resources have been released explicitly.
            GC.SuppressFinalize(this);
        }
    }
}
