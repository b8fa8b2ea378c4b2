// Stand-in for XInput (xinput1_4.dll: XInputEnable, XInputGetState, XInputSetState) as
// LORVIVIO.Interop.Microsoft.XInput calls it. It has no hardware: the controllers are the
// XInputDevice objects plugged in by the program (tests, example).
using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.Microsoft.XInput
{
    [StructLayout(LayoutKind.Sequential)]
    public struct XINPUT_VIBRATION
    {
        public ushort wLeftMotorSpeed;
        public ushort wRightMotorSpeed;
    }

    internal static unsafe class Module1
    {
        internal const uint ERROR_SUCCESS = 0;
        internal const uint ERROR_BAD_ARGUMENTS = 160;
        internal const uint ERROR_DEVICE_NOT_CONNECTED = 1167;

        private static bool s_enabled = true;

        /// <summary>
        /// While disabled, reads give a neutral state and vibration is not sent.
        /// </summary>
        internal static void XInputEnable(bool enable)
        {
            s_enabled = enable;
        }

        internal static uint XInputGetState(uint userIndex, PadData* state)
        {
            if (userIndex > 3)
            {
                return ERROR_BAD_ARGUMENTS;
            }
            XInputDevice device = XInputDevice.Find(userIndex);
            if (device == null)
            {
                return ERROR_DEVICE_NOT_CONNECTED;
            }
            if (!s_enabled)
            {
                *state = default(PadData);
                return ERROR_SUCCESS;
            }
            device.Read(state);
            return ERROR_SUCCESS;
        }

        internal static uint XInputSetState(uint userIndex, XINPUT_VIBRATION* vibration)
        {
            if (userIndex > 3)
            {
                return ERROR_BAD_ARGUMENTS;
            }
            XInputDevice device = XInputDevice.Find(userIndex);
            if (device == null)
            {
                return ERROR_DEVICE_NOT_CONNECTED;
            }
            if (s_enabled)
            {
                device.Vibration = *vibration;
            }
            return ERROR_SUCCESS;
        }
    }
}
