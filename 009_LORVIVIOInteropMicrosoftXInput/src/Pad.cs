/*
 * Holds a pad's state in a native memory block and frees it through the standard dispose pattern.
 * Connect returns the result of Update, and the query methods report stored flags or combine the
 * input checks.
 */
using System;
using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.Microsoft.XInput
{
    public partial class Pad : IDisposable
    {
        /// <summary>
        /// Unmanaged memory released with Marshal.FreeHGlobal; Dispose(true) sets it to null
        /// afterwards.
        /// </summary>
        unsafe PadData* m_data;
        UserId m_id;
        bool m_connected;
        bool m_hasInputChanged;

        unsafe void Destroy()
        {
            Marshal.FreeHGlobal((IntPtr)m_data);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Connect()
        {
            return Update();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsConnected()
        {
            return m_connected;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasAnyInput()
        {
            // Evaluation short-circuits, so the trigger and thumbstick checks run only when no
            // earlier check reported input.
            return HasButtonsInput() || HasTriggerInput() || HasThumbstickInput();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasInputChanged()
        {
            return m_hasInputChanged;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool ComputeThumbstickDeadzoneInput(uint x, uint y, uint deadzone)
        {
            // For x = 3 and y = 4 the length is 5.
            var length = (float)Math.Sqrt(x * x + y * y);
            // The comparison is strict: a deadzone of 4 gives true, but a deadzone of 5 gives
            // false.
            return (length > deadzone);
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The native block is released only on the explicit dispose path, and cleared so
                // that a second Dispose frees nothing (FreeHGlobal ignores zero).
                Marshal.FreeHGlobal((IntPtr)m_data);
                m_data = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppresses finalization because the native block has already been released.
            GC.SuppressFinalize(this);
        }
    }
}
