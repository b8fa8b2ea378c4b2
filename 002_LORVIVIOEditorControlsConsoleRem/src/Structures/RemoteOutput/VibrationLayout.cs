/*
 * Four-byte vibration command holding left and right motor speeds as 16-bit values, passed
 * unchanged to IGamePad.SetVibration.
 */
using System.Runtime.InteropServices;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteOutput
{
    /// <summary>
    /// Standard Vibration Layout for PadLayout.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 4)]
    public struct VibrationLayout
    {
        [FieldOffset(0)]
        public ushort LeftMotorSpeed;

        [FieldOffset(2)]
        public ushort RightMotorSpeed;
    }
}
