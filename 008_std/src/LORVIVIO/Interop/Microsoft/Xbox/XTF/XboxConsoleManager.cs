using System;
using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.Microsoft.Xbox.XTF
{
    public partial class XboxConsoleManager : IDisposable
    {
        private unsafe XboxConsoleManagerImpl* m_impl;
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            // Passing false releases nothing here.
            if (A_0)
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
