using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace LORVIVIO.Editor.Controls
{
    /// <summary>
    /// Hosts a child window inside the WPF tree. A game or remote viewing API renders into the
    /// window given by <see cref="HostHandle"/>.
    /// </summary>
    public class RsGameViewportHost : HwndHost
    {
        #region Constants
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;
        private const int WS_CLIPCHILDREN = 0x02000000;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the handle of the hosted child window; zero until WPF has built it.
        /// </summary>
        public IntPtr HostHandle { get; private set; }
        #endregion

        #region HwndHost Overrides
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            HostHandle = CreateWindowEx(0, "static", string.Empty, WS_CHILD | WS_VISIBLE | WS_CLIPCHILDREN,
                0, 0, (int)ActualWidth, (int)ActualHeight, hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            return new HandleRef(this, HostHandle);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            DestroyWindow(hwnd.Handle);
            HostHandle = IntPtr.Zero;
        }
        #endregion

        #region Native Methods
        [DllImport("user32.dll", EntryPoint = "CreateWindowEx", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style,
            int x, int y, int width, int height, IntPtr hwndParent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll", EntryPoint = "DestroyWindow", SetLastError = true)]
        private static extern bool DestroyWindow(IntPtr hwnd);
        #endregion
    } // LORVIVIO.Editor.Controls.RsGameViewportHost {Class}
} // LORVIVIO.Editor.Controls {Namespace}
