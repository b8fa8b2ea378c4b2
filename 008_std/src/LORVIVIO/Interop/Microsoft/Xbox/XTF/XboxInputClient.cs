using System;
using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.Microsoft.Xbox.XTF
{
    public partial class XboxInputClient : IDisposable
    {
        private unsafe XboxInputClientImpl* m_impl;

        /// <summary>
        /// Allocates the native client; Create connects it to a console.
        /// </summary>
        public unsafe XboxInputClient()
        {
            m_impl = (XboxInputClientImpl*)Module1.@new(8ul);
            Module1.XboxInputClientImpl_Construct(m_impl);
        }

        /// <summary>
        /// Connects the input client to the console at address.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Create(string address)
        {
            return Module1.XboxInputClientImpl_Create(m_impl, address);
        }

        /// <summary>
        /// Connects a virtual gamepad to the console and sets id to it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool ConnectGamepad(ref ulong id)
        {
            return Module1.XboxInputClientImpl_ConnectGamepad(m_impl, out id);
        }

        /// <summary>
        /// Disconnects the virtual gamepad id.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool DisconnectGamepad(ulong id)
        {
            return Module1.XboxInputClientImpl_DisconnectGamepad(m_impl, id);
        }

        /// <summary>
        /// Disconnects every virtual gamepad on the console, this client's or not.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool DisconnectAllGamepads()
        {
            return Module1.XboxInputClientImpl_DisconnectAllGamepads(m_impl);
        }

        /// <summary>
        /// Sends the report's buttons, thumbsticks and triggers to the virtual gamepad id.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SendGamepadReport(ulong id, XboxGamepadReport report)
        {
            return Module1.XboxInputClientImpl_SendGamepadReport(m_impl, id, report);
        }

        /// <summary>
        /// Releases the connection to the console; the native client stays allocated until Dispose.
        /// </summary>
        public unsafe void Release()
        {
            Module1.XboxInputClientImpl_Release(m_impl);
        }

        private unsafe void Destroy()
        {
            Release();
            Module1.delete(this.m_impl, 8ul);
        }

        protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When disposing is false, nothing native is released or freed; a second Dispose finds
            // m_impl cleared and frees nothing again.
            if (disposing && this.m_impl != null)
            {
                // Release runs before delete, while m_impl still points to a live object.
                Release();
                Module1.delete(this.m_impl, 8ul);
                this.m_impl = null;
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
