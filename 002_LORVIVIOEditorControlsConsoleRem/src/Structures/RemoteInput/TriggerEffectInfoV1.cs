/*
 * Two-byte layout holding one signed byte of state for each trigger, left at offset 0 and right at
 * offset 1.
 */
using System.Runtime.InteropServices;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput
{
    /// <summary>
    /// Trigger state for Server/Client communication.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 2)]
    public struct TriggerEffectInfoV1
    {
        [FieldOffset(0)]
        public sbyte LeftTriggerState;

        [FieldOffset(1)]
        public sbyte RightTriggerState;
    }
}
