using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.Microsoft.XInput
{
    /// <summary>
    /// The four XInput users; the value is the XInput user index.
    /// </summary>
    public enum UserId
    {
        User1 = 0,

        User2 = 1,

        User3 = 2,

        User4 = 3
    }

    /// <summary>
    /// One thumbstick, each axis -32768 to 32767 with 0 at rest and up positive.
    /// </summary>
    public class AnalogStick
    {
        public short x;
        public short y;
    }

    /// <summary>
    /// The native state block (XINPUT_STATE): the packet number, which changes with the state,
    /// then the gamepad.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PadData
    {
        public uint dwPacketNumber;
        public ushort wButtons;
        public byte bLeftTrigger;
        public byte bRightTrigger;
        public short sThumbLX;
        public short sThumbLY;
        public short sThumbRX;
        public short sThumbRY;
    }
}
