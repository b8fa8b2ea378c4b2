using System;
using System.Runtime.InteropServices;
using Mpv.NET.API.Interop;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore.Interop
{
    /// <summary>
    /// Copies structures to and from native memory. Memory allocated here comes from the COM task
    /// allocator and is freed with Marshal.FreeCoTaskMem.
    /// </summary>
    public static class MarshalHelpers
    {
        public static IntPtr StructureToPtr<T>(T structure) where T : struct
        {
            IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(T)));
            Marshal.StructureToPtr(structure, ptr, false);
            return ptr;
        }

        /// <summary>
        /// Copies the structures one after another into a single block.
        /// </summary>
        public static IntPtr StructureArrayToPtr<T>(T[] structures) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr ptr = Marshal.AllocCoTaskMem(size * structures.Length);
            for (int i = 0; i < structures.Length; i++)
            {
                Marshal.StructureToPtr(structures[i], ptr + i * size, false);
            }
            return ptr;
        }

        /// <summary>
        /// Reads count structures laid out one after another at ptr.
        /// </summary>
        public static T[] PtrArrayToStructure<T>(IntPtr ptr, int count) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            T[] result = new T[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = MpvMarshal.PtrToStructure<T>(ptr + i * size);
            }
            return result;
        }

        /// <summary>
        /// Reads count UTF-8 strings from an array of string pointers; all null when ptr is IntPtr.Zero.
        /// </summary>
        public static string[] PtrArrayToString(IntPtr ptr, int count)
        {
            string[] result = new string[count];
            if (ptr != IntPtr.Zero)
            {
                for (int i = 0; i < count; i++)
                {
                    result[i] = MpvMarshal.GetManagedUTF8StringFromPtr(Marshal.ReadIntPtr(ptr, i * IntPtr.Size));
                }
            }
            return result;
        }
    }
}
