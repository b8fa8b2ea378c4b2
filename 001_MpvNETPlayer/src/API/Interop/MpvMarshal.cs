using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Mpv.NET.API.Interop
{
    /// <summary>
    /// Conversions between managed values and the UTF-8 strings and structures mpv uses.
    /// </summary>
    public static class MpvMarshal
    {
        /// <summary>
        /// Zero-terminated UTF-8 bytes of the string, for name and value arguments.
        /// </summary>
        public static byte[] GetUtf8Bytes(string s)
        {
            return Encoding.UTF8.GetBytes(s + "\0");
        }

        /// <summary>
        /// Copies the string as zero-terminated UTF-8 into memory from the COM task allocator; free it
        /// with Marshal.FreeCoTaskMem.
        /// </summary>
        public static IntPtr GetComPtrFromManagedUTF8String(string s)
        {
            byte[] bytes = GetUtf8Bytes(s);
            IntPtr ptr = Marshal.AllocCoTaskMem(bytes.Length);
            Marshal.Copy(bytes, 0, ptr, bytes.Length);
            return ptr;
        }

        /// <summary>
        /// Reads a zero-terminated UTF-8 string; null for IntPtr.Zero.
        /// </summary>
        public static string GetManagedUTF8StringFromPtr(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
                return null;

            int length = 0;
            while (Marshal.ReadByte(ptr, length) != 0)
                length++;

            byte[] bytes = new byte[length];
            Marshal.Copy(ptr, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }

        public static T PtrToStructure<T>(IntPtr ptr) where T : struct
        {
            return (T)Marshal.PtrToStructure(ptr, typeof(T));
        }
    }
}
