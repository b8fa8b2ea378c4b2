/*
 * Packed layouts for trigger effects the console sends back, plus enums naming the modes and the
 * affected triggers. TriggerEffectV1 is 11 bytes: a mask byte, then a 5-byte command for each
 * trigger at offsets 1 and 6. Each command is a mode byte followed by four parameter bytes.
 */
using System.Runtime.InteropServices;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteOutput
{
    /// <summary>
    /// SCE_Amicitia Trigger Effects V1.
    /// </summary>
    public enum TriggerEffectMode
    {
        Off = 0,
        SCE_FEEDBACK = 1,
        SCE_WEAPON = 2,
        SCE_VIBRATION = 3
    }

    public enum Trigger
    {
        None = 0,
        Left = 1,
        Right = 2,
        /// <summary>
        /// Both is 3, the two flags combined.
        /// </summary>
        Both = Left | Right
    }

    [StructLayout(LayoutKind.Explicit, Size = 4)]
    public struct TriggerEffectParamLayoutV1
    {
        [FieldOffset(0)]
        public byte Data0;

        [FieldOffset(1)]
        public byte Data1;

        [FieldOffset(2)]
        public byte Data2;

        [FieldOffset(3)]
        public byte Data3;
    }

    [StructLayout(LayoutKind.Explicit, Size = 5)]
    public struct TriggerEffectCommandV1
    {
        /// <summary>
        /// A raw byte keeps this field one byte wide; TriggerEffectMode values 0 to 3 fit in it.
        /// </summary>
        [FieldOffset(0)]
        public byte Mode;

        [FieldOffset(1), MarshalAs(UnmanagedType.Struct)]
        public TriggerEffectParamLayoutV1 ModeData;
    }

    [StructLayout(LayoutKind.Explicit, Size = 11)]
    public struct TriggerEffectV1
    {
        [FieldOffset(0)]
        public byte TriggerMask;

        [FieldOffset(1), MarshalAs(UnmanagedType.Struct)]
        public TriggerEffectCommandV1 LeftTrigger;

        [FieldOffset(6), MarshalAs(UnmanagedType.Struct)]
        public TriggerEffectCommandV1 RightTrigger;
    }
}
