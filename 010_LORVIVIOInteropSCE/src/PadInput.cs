/*
 * Wraps one SCE pad behind the native block m_data. Connect opens a handle for m_id through
 * ConnectHandle and then reads once through Update, which keeps the last two reads so it can flag
 * changes and refresh the controller type and trigger effect states. The getters copy fields out
 * of the latest read, and the Set methods pass vibration, light bar and trigger effect parameters
 * to the open handle. Disconnect closes the handle and clears the reads. Destroy also frees the
 * block, after which Connect, Disconnect, IsConnected and Update return false.
 */
using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.SCE
{
    /// <summary>
    /// Pad input handler for the SCE: connection, reads and output to the device.
    /// </summary>
    public partial class Pad
    {
        /// <summary>
        /// Band around the stick centre that counts as no input.
        /// </summary>
        private const uint ThumbstickDeadzone = 10;

        /// <summary>
        /// The native members behind m_data: the handle and the last two reads.
        /// </summary>
        private unsafe NativePadData* Native
        {
            // Has no null check of its own; only Connect, Disconnect, IsConnected, Update,
            // ConnectHandle and Destroy test m_data before using it.
            get { return (NativePadData*)m_data; }
        }

        /// <summary>
        /// Opens the handle only if none is open, then returns Update's result, so it is false when
        /// m_data is null, when the open failed and the handle stayed negative, or when the read
        /// fails.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Connect()
        {
            if (m_data == null)
            {
                return false;
            }

            // A closed handle (after Disconnect or a failed open) is opened again.
            if (Native->handle < 0)
            {
                ConnectHandle();
            }

            return Update();
        }

        /// <summary>
        /// The handle is set to -1 even when the close fails; the return value only says whether
        /// scePadClose returned a non-negative result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Disconnect()
        {
            if (m_data == null || Native->handle < 0)
            {
                return false;
            }

            int result = Module1.scePadClose(Native->handle);
            Native->handle = -1;
            Native->current = default(ScePadData);
            Native->previous = default(ScePadData);
            m_controllerType = ControllerType.NotConnected;
            m_hasInputChanged = false;
            return result >= 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsConnected()
        {
            // Reads no device, so it reflects the last Update and needs both an open handle and a
            // set connected flag in that read.
            return m_data != null && Native->handle >= 0 && Native->current.connected != 0;
        }

        /// <summary>
        /// Reads the device state; false when no handle is open or the read fails.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Update()
        {
            if (m_data == null || Native->handle < 0)
            {
                return false;
            }

            // Keeps the old read before it is overwritten, so the byte comparison below sees both.
            Native->previous = Native->current;
            if (Module1.scePadReadState(Native->handle, &Native->current) < 0)
            {
                // A failed read zeroes the latest state, so the getters then return zeros and the
                // next successful read is compared against this zeroed block.
                Native->current = default(ScePadData);
                m_controllerType = ControllerType.NotConnected;
                m_hasInputChanged = false;
                return false;
            }

            // Any byte of the read that differs from the previous one is a change.
            byte* current = (byte*)&Native->current;
            byte* previous = (byte*)&Native->previous;
            m_hasInputChanged = false;
            for (int i = 0; i < sizeof(ScePadData); i++)
            {
                if (current[i] != previous[i])
                {
                    m_hasInputChanged = true;
                    break;
                }
            }

            int type = 0;
            // The type stays 0 when the read reports no connection or the type query fails;
            // otherwise the queried value is cast straight to ControllerType.
            if (Native->current.connected == 0 || Module1.scePadGetControllerType(Native->handle, &type) < 0)
            {
                type = 0;
            }
            m_controllerType = (ControllerType)type;

            for (int i = 0; i < 2; i++)
            {
                m_triggerEffectStates[i] = (TriggerEffectState)Native->current.triggerEffectState[i];
            }

            // True means only that the read succeeded, not that a pad is connected; IsConnected
            // checks that.
            return true;
        }

        /// <summary>
        /// The held buttons, Buttons values ORed.
        /// </summary>
        public unsafe uint GetButtons()
        {
            return Native->current.buttons;
        }

        /// <summary>
        /// Fills objects the caller owns from the latest read, copying each axis byte unchanged.
        /// </summary>
        public unsafe void GetAnalogSticks(AnalogStick left, AnalogStick right)
        {
            left.x = Native->current.leftStick.x;
            left.y = Native->current.leftStick.y;
            right.x = Native->current.rightStick.x;
            right.y = Native->current.rightStick.y;
        }

        /// <summary>
        /// Allocates two new sticks and fills them through the overload above.
        /// </summary>
        public void GetAnalogSticks(out AnalogStick left, out AnalogStick right)
        {
            left = new AnalogStick();
            right = new AnalogStick();
            GetAnalogSticks(left, right);
        }

        public unsafe void GetAnalogButtons(ref byte l2, ref byte r2)
        {
            l2 = Native->current.l2;
            r2 = Native->current.r2;
        }

        /// <summary>
        /// One entry per finger on the touch pad.
        /// </summary>
        public unsafe void GetTouchData(out TouchData[] touches)
        {
            // Sizes the array from touchNum. Index 0 reads touch0 and every later index reads
            // touch1, so touchNum 2 gives touch0 then touch1, and 0 gives an empty array.
            touches = new TouchData[Native->current.touchNum];
            for (int i = 0; i < touches.Length; i++)
            {
                ScePadTouch touch = i == 0 ? Native->current.touch0 : Native->current.touch1;
                touches[i] = new TouchData { x = touch.x, y = touch.y, id = touch.id };
            }
        }

        /// <summary>
        /// Uses whatever handle is stored, and the native call's result is discarded; the same
        /// holds for the light bar methods below.
        /// </summary>
        public unsafe void SetVibration(byte largeMotor, byte smallMotor)
        {
            ScePadVibrationParam param;
            param.largeMotor = largeMotor;
            param.smallMotor = smallMotor;
            Module1.scePadSetVibration(Native->handle, &param);
        }

        public unsafe void SetLightBarColor(byte red, byte green, byte blue)
        {
            ScePadLightBarParam param;
            param.r = red;
            param.g = green;
            param.b = blue;
            Module1.scePadSetLightBar(Native->handle, &param);
        }

        public unsafe void ResetLightBarColor()
        {
            Module1.scePadResetLightBar(Native->handle);
        }

        /// <summary>
        /// A null command leaves that trigger's effect as it is.
        /// </summary>
        public unsafe void SetTriggerEffects(TriggerEffectCommand left, TriggerEffectCommand right)
        {
            // Starts from a zeroed parameter, so an omitted command stays zero. Bit 0x01 selects
            // command0 from left and 0x02 selects command1 from right; with only right given, the
            // mask is 0x02.
            ScePadTriggerEffectParam param = new ScePadTriggerEffectParam();
            if (left != null)
            {
                param.triggerMask |= 0x01;
                param.command0 = ToNative(left);
            }
            if (right != null)
            {
                param.triggerMask |= 0x02;
                param.command1 = ToNative(right);
            }
            Module1.scePadSetTriggerEffect(Native->handle, &param);
        }

        /// <summary>
        /// Copies Mode as an int, then the fields of whichever of the three effect classes Effect
        /// is; any other Effect, or null, leaves only mode set.
        /// </summary>
        private static ScePadTriggerEffectCommand ToNative(TriggerEffectCommand command)
        {
            ScePadTriggerEffectCommand native = new ScePadTriggerEffectCommand();
            native.mode = (int)command.Mode;
            if (command.Effect is TriggerEffectFeedback)
            {
                TriggerEffectFeedback feedback = (TriggerEffectFeedback)command.Effect;
                native.position = feedback.Position;
                native.strength = feedback.Strength;
            }
            else if (command.Effect is TriggerEffectWeapon)
            {
                TriggerEffectWeapon weapon = (TriggerEffectWeapon)command.Effect;
                native.startPosition = weapon.StartPosition;
                native.endPosition = weapon.EndPosition;
                native.strength = weapon.Strength;
            }
            else if (command.Effect is TriggerEffectVibration)
            {
                TriggerEffectVibration vibration = (TriggerEffectVibration)command.Effect;
                native.position = vibration.Position;
                native.amplitude = vibration.Amplitude;
                native.frequency = vibration.Frequency;
            }
            return native;
        }

        /// <summary>
        /// Opens the handle for this pad's user; it stays negative when the open fails.
        /// </summary>
        private unsafe void ConnectHandle()
        {
            if (m_data == null)
            {
                return;
            }

            // Passes m_id cast to int and zero or null for the other arguments. A negative result
            // is stored as it is, which Connect and Update treat as no open handle.
            Native->handle = Module1.scePadOpen((int)m_id, 0, 0, null);
        }

        /// <summary>
        /// Closes the handle and frees the native block.
        /// </summary>
        private unsafe void Destroy()
        {
            if (m_data == null)
            {
                return;
            }

            // Closes through Disconnect while m_data is still valid, since Disconnect reads the
            // handle from it; nulling m_data afterwards makes the guarded methods return false.
            Disconnect();
            Module1.delete(m_data, 280ul);
            m_data = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool HasButtonsInput()
        {
            return Native->current.buttons != 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool HasTriggerInput()
        {
            return Native->current.l2 != 0 || Native->current.r2 != 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool HasThumbstickInput()
        {
            // The right stick is tested only when the left one is inside the deadzone.
            return ComputeThumbstickDeadzoneInput(Native->current.leftStick.x, Native->current.leftStick.y, ThumbstickDeadzone) ||
                ComputeThumbstickDeadzoneInput(Native->current.rightStick.x, Native->current.rightStick.y, ThumbstickDeadzone);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool HasTouchInput()
        {
            // Any reported finger counts, with no deadzone.
            return Native->current.touchNum > 0;
        }
    }
}
