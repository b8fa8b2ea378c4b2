using System;
using System.Runtime.InteropServices;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer
{
    /// <summary>
    /// Conversions between the layout objects and the bytes the console reads and sends.
    /// </summary>
    public static partial class RemoteViewerUtils
    {
        /// <summary>
        /// The marshalled bytes of a layout object; its StructLayout decides size and offsets.
        /// </summary>
        public static byte[] ObjectToByteArray(object data)
        {
            int size = Marshal.SizeOf(data);
            byte[] bytes = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // Bytes no field covers read as zero.
                Marshal.Copy(bytes, 0, buffer, size);
                Marshal.StructureToPtr(data, buffer, false);
                Marshal.Copy(buffer, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }

            return bytes;
        }

        /// <summary>
        /// The layout object the bytes hold. Fewer bytes than the type's size are accepted and
        /// the missing tail reads as zero; bytes past the type's size are ignored.
        /// </summary>
        public static T ObjectFromByteArray<T>(byte[] data)
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(new byte[size], 0, buffer, size);
                Marshal.Copy(data, 0, buffer, Math.Min(data.Length, size));
                return (T)Marshal.PtrToStructure(buffer, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
