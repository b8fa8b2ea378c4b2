/*
 * Six-byte packed touch point: two 16-bit coordinates at offsets 0 and 2, an ID byte, and a
 * one-byte flag saying whether the point holds data.
 */
using System.Runtime.InteropServices;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput
{
    /// <summary>
    /// Container for Touch Pad input.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 6)]
    public struct SceTouchLayout
    {
        [FieldOffset(0)]
        public ushort X;

        [FieldOffset(2)]
        public ushort Y;

        [FieldOffset(4)]
        public byte ID;

        [FieldOffset(5), MarshalAs(UnmanagedType.I1)]
        public bool HasData;
    }
}
