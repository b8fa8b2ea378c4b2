/*
 * Holds one pad's state in PlayStation form: a 32-bit SCE button mask, sticks as bytes with 128 at
 * centre, and L2 and R2 as bytes. UpdateFromGamePad copies the port index and input flags from any
 * IGamePad, then reads the device through SceGamePad or XboxGamePad. SCE values are taken as they
 * are, and XInput values are converted with Utils. RemotePadLayout later turns this state back
 * into XInput form for the UDP packet.
 */
namespace LORVIVIO.Editor.Controls.GamePads.GamePadLayout
{
    using LORVIVIO.Interop.SCE;
    using LORVIVIO.Interop.Microsoft.XInput;

    /// <summary>
    /// 
    /// </summary>
    public class PlayStationGamePadLayout : IGamePadLayout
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
        public uint Buttons { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public byte LX { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public byte LY { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public byte RX { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public byte RY { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        private byte _l2;

        /// <summary>
        /// Backed by a plain field rather than an auto-property because GetAnalogButtons fills it
        /// by ref.
        /// </summary>
        public byte L2
        {
            get
            {
                return _l2;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private byte _r2;

        public byte R2
        {
            get
            {
                return _r2;
            }
        }

        #endregion // Properties and Associated Members

        #region Constructors
        /// <summary>
        /// 
        /// </summary>
        public PlayStationGamePadLayout()
        {
            // Sticks start at 128, the middle of 0 to 255, so a layout that is never filled maps
            // to about 128 out of 32767 in RemotePadLayout.
            LX = LY = RX = RY = 128;
        }
        #endregion // Constructors

        #region IGamePadLayout Implementation
        /// <summary>
        /// 
        /// </summary>
        public void UpdateFromGamePad(IGamePad gamePad)
        {
            // These three are set for every pad type. Buttons, sticks and triggers change only for
            // the two handled types, so any other IGamePad leaves them as they were.
            PadIndex = gamePad.GamePadPortIndex;
            HasPendingInputThisUpdate = gamePad.HasPendingInputThisUpdateImmediate;
            HasInputChangedThisUpdate = gamePad.HasInputChangedThisUpdate;

            if (gamePad is SceGamePad)
            {
                SceGamePad sceGamePad = (SceGamePad)gamePad;

                Buttons = sceGamePad.GamePad.GetButtons();

                LORVIVIO.Interop.SCE.AnalogStick left = new LORVIVIO.Interop.SCE.AnalogStick();
                LORVIVIO.Interop.SCE.AnalogStick right = new LORVIVIO.Interop.SCE.AnalogStick();
                sceGamePad.GamePad.GetAnalogSticks(left, right);
                LX = left.x;
                LY = left.y;
                RX = right.x;
                RY = right.y;

                sceGamePad.GamePad.GetAnalogButtons(ref _l2, ref _r2);
            }
            else if (gamePad is XboxGamePad)
            {
                XboxGamePad xboxGamePad = (XboxGamePad)gamePad;

                // XInput bits are mapped onto the SCE mask; bits with no pair in Utils are
                // dropped.
                Buttons = Utils.ConvertXInputButtonsToSCEButtons(xboxGamePad.GamePad.GetButtons());

                LORVIVIO.Interop.Microsoft.XInput.AnalogStick left = new LORVIVIO.Interop.Microsoft.XInput.AnalogStick();
                LORVIVIO.Interop.Microsoft.XInput.AnalogStick right = new LORVIVIO.Interop.Microsoft.XInput.AnalogStick();
                xboxGamePad.GamePad.GetAnalogSticks(left, right);
                // Full-range shorts become bytes: short.MinValue gives 0 and short.MaxValue gives
                // 255.
                LX = (byte)Utils.RemapRange(left.x, short.MinValue, short.MaxValue, 0, 255);
                // The output ends are swapped for Y: short.MaxValue gives 255 + 1 × (0 − 255) = 0,
                // and short.MinValue gives 255, so the Y sense flips.
                LY = (byte)Utils.RemapRange(left.y, short.MinValue, short.MaxValue, 255, 0);
                RX = (byte)Utils.RemapRange(right.x, short.MinValue, short.MaxValue, 0, 255);
                RY = (byte)Utils.RemapRange(right.y, short.MinValue, short.MaxValue, 255, 0);

                // XInput triggers are read as bytes and stored without conversion.
                xboxGamePad.GamePad.GetAnalogButtons(ref _l2, ref _r2);
            }
        }
        #endregion // IGamePadLayout Implementation
    } // PlayStationGamePadLayout
} // LORVIVIO.Editor.Controls.GamePads.GamePadLayout
