using System;
using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.Microsoft.Xbox.XTF
{
    public partial class XboxInputClient : IDisposable
    {
        private unsafe XboxInputClientImpl* m_impl;

        private unsafe void Destroy()
        {
            Release();
            Module1.delete((void*)this.m_impl, 8ul);
        }

        protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When disposing is false, nothing native is released or freed.
            if (disposing)
            {
                // Release runs before delete, while m_impl still points to a live object.
                Release();
                Module1.delete((void*)this.m_impl, 8ul);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup already ran, so finalization is skipped.
            GC.SuppressFinalize(this);
        }
    }
}
