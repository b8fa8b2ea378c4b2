/*
 * Six-byte lightbar command from the console: an RGB colour and two one-byte flags.
 * ConsoleRemoteInput applies the colour when Update is set, and calls ResetLightBarColor when only
 * Reset is set.
 */
using System.Runtime.InteropServices;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteOutput
{
    /// <summary>
    /// Lightbar Layout for PadLayoutV1.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 6)]
    public struct SceLightbarLayout
    {
        [FieldOffset(0)]
        public byte Red;

        [FieldOffset(1)]
        public byte Green;

        [FieldOffset(2)]
        public byte Blue;

        [FieldOffset(3), MarshalAs(UnmanagedType.I1)]
        public bool Update;

        [FieldOffset(4), MarshalAs(UnmanagedType.I1)]
        public bool Reset;

        [FieldOffset(5)]
        public byte Reserved;
    }
}
