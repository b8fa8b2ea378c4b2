/*
 * Reads one XInput user's controller into an unmanaged PadData buffer and serves buttons, sticks
 * and triggers from that buffer. Initialise enables XInput, then each Update overwrites the buffer
 * and sets the change flag by comparing packet numbers. The getters return whatever the last
 * Update or Disconnect left there, and Disconnect clears it as a lost controller does.
 */
using System;
using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.Microsoft.XInput
{
    public partial class Pad
    {
        /// <summary>
        /// XInput's documented dead zones (XINPUT_GAMEPAD_LEFT_THUMB_DEADZONE,
        /// XINPUT_GAMEPAD_RIGHT_THUMB_DEADZONE, XINPUT_GAMEPAD_TRIGGER_THRESHOLD).
        /// </summary>
        private const uint LeftThumbDeadzone = 7849;
        private const uint RightThumbDeadzone = 8689;
        private const byte TriggerThreshold = 30;

        private const uint ERROR_SUCCESS = 0;

        /// <summary>
        /// The packet number of the previous read.
        /// </summary>
        uint m_lastPacketNumber;

        public unsafe Pad(UserId id)
        {
            m_id = id;
            // The buffer lives in unmanaged memory so XInputGetState can write through the
            // pointer. It is zeroed so getters called before the first Update read neutral values.
            m_data = (PadData*)Marshal.AllocHGlobal(sizeof(PadData));
            *m_data = default(PadData);
            m_connected = false;
            m_hasInputChanged = false;
        }

        public static void Initialise()
        {
            Module1.XInputEnable(true);
        }

        /// <summary>
        /// Reads the state; false when no controller is connected for this user.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Update()
        {
            m_connected = Module1.XInputGetState((uint)m_id, m_data) == ERROR_SUCCESS;
            if (!m_connected)
            {
                *m_data = default(PadData);
                // Zeroing here makes every getter report no buttons, centred sticks and released
                // triggers while no controller is connected.
                m_hasInputChanged = false;
                return false;
            }

            // The packet number changes only when the controller's state does.
            m_hasInputChanged = m_data->dwPacketNumber != m_lastPacketNumber;
            // The next Update compares against this. The field starts at 0, so the first connected
            // read with a nonzero packet counts as changed.
            m_lastPacketNumber = m_data->dwPacketNumber;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Disconnect()
        {
            m_connected = false;
            m_hasInputChanged = false;
            // Resetting to 0 makes the next connected Update with a nonzero packet report changed
            // input.
            m_lastPacketNumber = 0;
            *m_data = default(PadData);
            return true;
        }

        /// <summary>
        /// The held buttons, XInput button bits.
        /// </summary>
        public unsafe uint GetButtons()
        {
            return m_data->wButtons;
        }

        public unsafe void GetAnalogSticks(AnalogStick left, AnalogStick right)
        {
            left.x = m_data->sThumbLX;
            left.y = m_data->sThumbLY;
            right.x = m_data->sThumbRX;
            right.y = m_data->sThumbRY;
        }

        public void GetAnalogSticks(out AnalogStick left, out AnalogStick right)
        {
            // Gives the caller fresh sticks and fills them through the overload above.
            left = new AnalogStick();
            right = new AnalogStick();
            GetAnalogSticks(left, right);
        }

        public unsafe void GetAnalogButtons(ref byte leftTrigger, ref byte rightTrigger)
        {
            // Raw trigger bytes from the last read; TriggerThreshold is not applied here.
            leftTrigger = m_data->bLeftTrigger;
            rightTrigger = m_data->bRightTrigger;
        }

        public unsafe void SetVibration(ushort leftMotorSpeed, ushort rightMotorSpeed)
        {
            XINPUT_VIBRATION vibration;
            vibration.wLeftMotorSpeed = leftMotorSpeed;
            vibration.wRightMotorSpeed = rightMotorSpeed;
            Module1.XInputSetState((uint)m_id, &vibration);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool HasButtonsInput()
        {
            return m_data->wButtons != 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool HasTriggerInput()
        {
            // The comparison is strict: a trigger at 30 is not input, 31 is.
            return m_data->bLeftTrigger > TriggerThreshold || m_data->bRightTrigger > TriggerThreshold;
        }

        /// <summary>
        /// Each short is widened to int before Math.Abs. For -32768 this yields 32768, where
        /// Math.Abs on a short would throw OverflowException.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool HasThumbstickInput()
        {
            // The magnitude needs only the size of each axis.
            return ComputeThumbstickDeadzoneInput((uint)Math.Abs((int)m_data->sThumbLX), (uint)Math.Abs((int)m_data->sThumbLY), LeftThumbDeadzone) ||
                ComputeThumbstickDeadzoneInput((uint)Math.Abs((int)m_data->sThumbRX), (uint)Math.Abs((int)m_data->sThumbRY), RightThumbDeadzone);
        }
    }
}
