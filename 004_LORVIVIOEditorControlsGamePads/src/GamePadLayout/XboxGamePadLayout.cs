/*
 * Holds one pad's state in XInput form: a 16-bit button mask, sticks as shorts and triggers on a 0
 * to 1023 scale. UpdateFromGamePad copies the port index and input flags from any IGamePad, then
 * reads the device through SceGamePad or XboxGamePad, converting SCE values with Utils.
 * RemotePadLayout copies the buttons and sticks into the packet and scales the triggers back down
 * to bytes. A layout that is never filled keeps all values at zero.
 */
namespace LORVIVIO.Editor.Controls.GamePads.GamePadLayout
{
    using LORVIVIO.Interop.SCE;
    using LORVIVIO.Interop.Microsoft.XInput;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// 
    /// </summary>
    public class XboxGamePadLayout : IGamePadLayout
    {
        #region Properties and Associated Members
        /// <summary>
        /// 
        /// </summary>
        public bool HasPendingInputThisUpdate { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public bool HasInputChangedThisUpdate { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public uint PadIndex { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public ushort Buttons { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public ushort LeftTrigger { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public ushort RightTrigger { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public short LeftThumbstickX { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public short LeftThumbstickY { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public short RightThumbstickX { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public short RightThumbstickY { get; private set; }
        #endregion // Properties and Associated Members

        #region Constructors
        /// <summary>
        /// 
        /// </summary>
        public XboxGamePadLayout()
        {
        }
        #endregion // Constructors

        #region IGamePadLayout Implementation
        /// <summary>
        /// 
        /// </summary>
        public void UpdateFromGamePad(IGamePad gamePad)
        {
            // These three are set for every pad type; the other fields change only for the two
            // handled types.
            PadIndex = gamePad.GamePadPortIndex;
            HasPendingInputThisUpdate = gamePad.HasPendingInputThisUpdateImmediate;
            HasInputChangedThisUpdate = gamePad.HasInputChangedThisUpdate;

            if (gamePad is SceGamePad)
            {
                SceGamePad sceGamePad = (SceGamePad)gamePad;

                // The SCE mask is converted and cut to 16 bits. Every mapped XInput bit together
                // makes 0xF3FF, so nothing is lost in the cast.
                Buttons = (ushort)Utils.ConvertSCEButtonsToXInputButtons(sceGamePad.GamePad.GetButtons());

                LORVIVIO.Interop.SCE.AnalogStick left = new LORVIVIO.Interop.SCE.AnalogStick();
                LORVIVIO.Interop.SCE.AnalogStick right = new LORVIVIO.Interop.SCE.AnalogStick();
                sceGamePad.GamePad.GetAnalogSticks(left, right);
                // Bytes of 0 to 255 become short.MinValue to short.MaxValue. For example, 0 gives
                // −32768 and 255 gives −32768 + 65535 = 32767.
                LeftThumbstickX = (short)Utils.RemapRange(left.x, 0, 255, short.MinValue, short.MaxValue);
                // The output ends are swapped for Y, so a byte of 0 gives short.MaxValue and 255
                // gives short.MinValue.
                LeftThumbstickY = (short)Utils.RemapRange(left.y, 0, 255, short.MaxValue, short.MinValue);
                RightThumbstickX = (short)Utils.RemapRange(right.x, 0, 255, short.MinValue, short.MaxValue);
                RightThumbstickY = (short)Utils.RemapRange(right.y, 0, 255, short.MaxValue, short.MinValue);

                byte l2 = 0;
                byte r2 = 0;
                sceGamePad.GamePad.GetAnalogButtons(ref l2, ref r2);
                // Triggers scale from a byte to 0–1023 with truncation. For example, 128 gives
                // (int)(128 / 255 × 1023) = 513, and RemotePadLayout turns 513 back into 127, not
                // 128.
                LeftTrigger = (ushort)Utils.RemapRange(l2, 0, 255, 0, 1023);
                RightTrigger = (ushort)Utils.RemapRange(r2, 0, 255, 0, 1023);
            }
            else if(gamePad is XboxGamePad)
            {
                XboxGamePad xboxGamePad = (XboxGamePad)gamePad;

                // XInput buttons are kept as they are, only narrowed to 16 bits.
                Buttons = (ushort)xboxGamePad.GamePad.GetButtons();

                LORVIVIO.Interop.Microsoft.XInput.AnalogStick left = new LORVIVIO.Interop.Microsoft.XInput.AnalogStick();
                LORVIVIO.Interop.Microsoft.XInput.AnalogStick right = new LORVIVIO.Interop.Microsoft.XInput.AnalogStick();
                xboxGamePad.GamePad.GetAnalogSticks(left, right);
                // XInput sticks already use the full short range and are copied unchanged.
                LeftThumbstickX = left.x;
                LeftThumbstickY = left.y;
                RightThumbstickX = right.x;
                RightThumbstickY = right.y;

                byte l2 = 0;
                byte r2 = 0;
                xboxGamePad.GamePad.GetAnalogButtons(ref l2, ref r2);
                // XInput triggers also arrive as bytes and get the same 0–1023 scaling as the SCE
                // path.
                LeftTrigger = (ushort)Utils.RemapRange(l2, 0, 255, 0, 1023);
                RightTrigger = (ushort)Utils.RemapRange(r2, 0, 255, 0, 1023);
            }
        }
        #endregion // IGamePadLayout Implementation
    } // XboxGamePadLayout
} // LORVIVIO.Editor.Controls.GamePads.GamePadLayout
