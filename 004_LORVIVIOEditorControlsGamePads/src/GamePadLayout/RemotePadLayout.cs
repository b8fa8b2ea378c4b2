/*
 * Defines the 16-byte packet that ConsoleRemoteXInput sends and builds it from either layout type.
 * GetRemotePadLayout converts PlayStation values into XInput form and scales triggers to a byte.
 * It also stamps each packet with the pad index and a per-pad serial number taken from a static
 * counter array. ResetPadSerialNumbers restarts those counters and is called on each new
 * connection.
 */
namespace LORVIVIO.Editor.Controls.GamePads.GamePadLayout
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// 
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [System.Serializable]
    internal struct RemotePadLayout
    {
        #region Members
        /// <summary>
        /// One counter per pad index 0 to 3, shared by every packet built in the process. An index
        /// of 4 or more throws IndexOutOfRangeException in GetRemotePadLayout.
        /// </summary>
        private static uint[] PadSerialNumbers = new uint[4];

        public uint PadIndexAndSerialNumber;
        public ushort Buttons;
        public byte LeftTrigger;
        public byte RightTrigger;
        public short LeftThumbstickX;
        public short LeftThumbstickY;
        public short RightThumbstickX;
        public short RightThumbstickY;
        #endregion // Members

        #region Internal Functions
        /// <summary>
        /// 
        /// </summary>
        internal void SetPadIndexAndSerialNumber(byte padIndex, uint serialNumber)
        {
            // The pad index takes the low two bits and the serial number the rest; for example,
            // index 3 with serial 5 gives (5 << 2) | 3 = 23. An index above 3 spills into the
            // serial bits, and the top two serial bits are shifted out.
            PadIndexAndSerialNumber = (serialNumber << 2) | padIndex;
        }

        /// <summary>
        /// 
        /// </summary>
        internal static void ResetPadSerialNumbers()
        {
            // A new array replaces the old one, so all four counters read 0.
            PadSerialNumbers = new uint[4];
        }

        /// <summary>
        /// 
        /// </summary>
        internal static RemotePadLayout GetRemotePadLayout(IGamePadLayout gamePadLayout)
        {
            RemotePadLayout remotePad = new RemotePadLayout();
            // The counter is read and then incremented, so a pad's packets carry serials 0, 1, 2
            // and so on from the last reset.
            remotePad.SetPadIndexAndSerialNumber((byte)gamePadLayout.PadIndex, PadSerialNumbers[gamePadLayout.PadIndex]++);

            if (gamePadLayout is XboxGamePadLayout)
            {
                XboxGamePadLayout xboxGamePadLayout = (XboxGamePadLayout)gamePadLayout;
                remotePad.Buttons = xboxGamePadLayout.Buttons;
                // The 0 to 1023 trigger values are scaled down to a byte; e.g. 1023 maps to 255.
                remotePad.LeftTrigger = (byte)Utils.RemapRange(xboxGamePadLayout.LeftTrigger, 0, 1023, 0, 255);
                remotePad.RightTrigger = (byte)Utils.RemapRange(xboxGamePadLayout.RightTrigger, 0, 1023, 0, 255);
                remotePad.LeftThumbstickX = xboxGamePadLayout.LeftThumbstickX;
                remotePad.LeftThumbstickY = xboxGamePadLayout.LeftThumbstickY;
                remotePad.RightThumbstickX = xboxGamePadLayout.RightThumbstickX;
                remotePad.RightThumbstickY = xboxGamePadLayout.RightThumbstickY;
            }
            else if (gamePadLayout is PlayStationGamePadLayout)
            {
                PlayStationGamePadLayout playStationGamePadLayout= (PlayStationGamePadLayout)gamePadLayout;
                remotePad.Buttons = (ushort)Utils.ConvertSCEButtonsToXInputButtons(playStationGamePadLayout.Buttons);
                // L2 and R2 already span 0 to 255, so this remap only clamps and keeps the value.
                remotePad.LeftTrigger = (byte)Utils.RemapRange(playStationGamePadLayout.L2, 0, 255, 0, 255);
                remotePad.RightTrigger = (byte)Utils.RemapRange(playStationGamePadLayout.R2, 0, 255, 0, 255);
                // Bytes become shorts, with 0 mapping to short.MinValue and 255 to short.MaxValue.
                // The Y lines swap the output ends, so a byte of 0 gives short.MaxValue.
                remotePad.LeftThumbstickX = (short)Utils.RemapRange(playStationGamePadLayout.LX, 0, 255, short.MinValue, short.MaxValue);
                remotePad.LeftThumbstickY = (short)Utils.RemapRange(playStationGamePadLayout.LY, 0, 255, short.MaxValue, short.MinValue);
                remotePad.RightThumbstickX = (short)Utils.RemapRange(playStationGamePadLayout.RX, 0, 255, short.MinValue, short.MaxValue);
                remotePad.RightThumbstickY = (short)Utils.RemapRange(playStationGamePadLayout.RY, 0, 255, short.MaxValue, short.MinValue);
            }
            else
            {
                // Any layout other than the two known types is rejected here rather than sent
                // half-filled.
                throw new System.NotSupportedException();
            }

            return remotePad;
        }
        #endregion // Internal Functions
    } // RemotePadLayout
} // LORVIVIO.Editor.Controls.GamePads.GamePadLayout
