using System;
using System.Runtime.InteropServices;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore.Interop
{
    /// <summary>
    /// Loads native libraries and resolves their exports through the Windows loader (kernel32).
    /// </summary>
    public static class RsMicrosoftInterop
    {
        private const string Kernel32 = "kernel32.dll";

        /// <summary>
        /// IntPtr.Zero when the library cannot be loaded.
        /// </summary>
        [DllImport(Kernel32, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport(Kernel32, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool FreeLibrary(IntPtr hModule);

        [DllImport(Kernel32, CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

        /// <summary>
        /// The address of the named export, or IntPtr.Zero when the module does not have it.
        /// </summary>
        public static IntPtr LoadNativeFnPtr(IntPtr module, string fnName)
        {
            return GetProcAddress(module, fnName);
        }
    }
}
