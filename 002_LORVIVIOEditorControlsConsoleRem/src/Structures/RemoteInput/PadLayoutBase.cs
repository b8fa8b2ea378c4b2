namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput
{
	using System.Runtime.InteropServices;
	using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.GamePads;

	/// <summary>
	/// Fixed 16-byte wire layout read by the console; every FieldOffset plus size must stay within
	/// Size, and reordering fields changes the binary format.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public class PadLayoutBase
	{
		#region Fields
		/// <summary>
		/// One running update count per pad index, so PadIndex must be 0 to 3 or the array lookup
		/// throws.
		/// </summary>
		private static uint[] PadRemoteUpdateCounts = new uint[4];
		#endregion Fields

		#region Properties
		[FieldOffset(0)]
		public uint PadIndexAndRemoteUpdateCount;

		[FieldOffset(4)]
		public ushort Buttons; // 2 bytes

		[FieldOffset(6)]
		public byte LeftTrigger; // 8bits

		[FieldOffset(7)]
		public byte RightTrigger; // 8bits

		[FieldOffset(8)]
		public short LeftThumbstickX; // 16 bits

		[FieldOffset(10)]
		public short LeftThumbstickY; // 16 bits

		[FieldOffset(12)]
		public short RightThumbstickX; // 16 bits

		[FieldOffset(14)]
		public short RightThumbstickY; // 16
		#endregion Properties

		#region Methods
		/// <summary>
		/// Packed pad index and update count. 
		/// </summary>
		internal void SetPadIndexAndSerialNumber(byte padIndex, uint updateCount)
		{
			// Low two bits hold the pad index and the rest the count, so only the low 30 bits of
			// the count survive; e.g. count 5 on pad 2 packs to 5*4+2 = 22.
			this.PadIndexAndRemoteUpdateCount = updateCount << 2 | padIndex;
		}

		internal static void ResetUpdateCount()
		{
			// Replacing the array restarts every pad from zero, so the next packet for each pad is
			// treated as a change.
			PadRemoteUpdateCounts = new uint[4];
		}

		internal static PadLayoutBase GetPad(IGamePadLayout gamePadLayout)
		{
			PadLayoutBase padLayout = new PadLayoutBase();
			PadLayoutBase.SetupPadLayout(gamePadLayout, padLayout);

			return padLayout;
		}

		/// <summary>
		/// Fills the header and common fields; only Xbox and PlayStation layouts are accepted,
		/// anything else throws NotSupportedException.
		/// </summary>
		protected static void SetupPadLayout(IGamePadLayout gamePadLayout, PadLayoutBase basePadLayout)
		{
			// We want to ensure we don't send repeated Changed events when stuff isn't changing...
			uint updateCount = 0;
			// If we won't be changing anything then set the update count to (highly probably already) what the remote is using
			// so we won't force an update ( On the remote we use the combination of update count and pad index to tell if there's been
			// a change from the remote which will cause an update to be forced there too ). That is the count sent last, one
			// below the stored next count.
			if ((PadRemoteUpdateCounts[gamePadLayout.PadIndex] != 0) && (gamePadLayout.HasInputChangedThisUpdate == false))
			{
				updateCount = PadRemoteUpdateCounts[gamePadLayout.PadIndex] - 1;
			}
			else
			{
				// Post-increment sends the old value and stores the next one; e.g. stored 3 sends
				// 3 and leaves 4 for the next changed update.
				updateCount = PadRemoteUpdateCounts[gamePadLayout.PadIndex]++;
			}
			basePadLayout.SetPadIndexAndSerialNumber((byte)gamePadLayout.PadIndex, updateCount);

			// Fill in the common data
			if (gamePadLayout is XboxGamePadLayout)
			{
				XboxGamePadLayout xboxInput = (XboxGamePadLayout)gamePadLayout;
				basePadLayout.Buttons = xboxInput.Buttons;
				// Xbox triggers arrive as 0 to 1023 here and are squeezed into a byte; e.g. 512
				// maps to about 127.
				basePadLayout.LeftTrigger = (byte)Utils.RemapRange(xboxInput.LeftTrigger, XboxGamePadLayout.TriggerMin, XboxGamePadLayout.TriggerMax, 0, 255);
				basePadLayout.RightTrigger = (byte)Utils.RemapRange(xboxInput.RightTrigger, XboxGamePadLayout.TriggerMin, XboxGamePadLayout.TriggerMax, 0, 255);
				basePadLayout.LeftThumbstickX = xboxInput.LeftThumbstickX;
				basePadLayout.LeftThumbstickY = xboxInput.LeftThumbstickY;
				basePadLayout.RightThumbstickX = xboxInput.RightThumbstickX;
				basePadLayout.RightThumbstickY = xboxInput.RightThumbstickY;
			}
			else if (gamePadLayout is PlayStationGamePadLayout)
			{
				PlayStationGamePadLayout playStationInput = (PlayStationGamePadLayout)gamePadLayout;
				// The console layout uses XInput button bits, so PlayStation buttons are
				// translated and truncated to 16 bits.
				basePadLayout.Buttons = (ushort)Utils.ConvertSCEButtonsToXInputButtons(playStationInput.Buttons);
				basePadLayout.LeftTrigger = playStationInput.L2;
				basePadLayout.RightTrigger = playStationInput.R2;
				// Sticks remap 0 to 255 onto the full short range; e.g. 128 becomes about 128.
				basePadLayout.LeftThumbstickX = (short)Utils.RemapRange(playStationInput.LX, 0, 255, -32768, 32767);
				// Swapping out_Min and out_Max inverts the axis, so 0 maps to 32767 and 255 to
				// -32768.
				basePadLayout.LeftThumbstickY = (short)Utils.RemapRange(playStationInput.LY, 0, 255, 32767, -32768); // +Y on DS4 is up on the stick, however +Y on XInput is down on the stick, so Y on DS4 is flipped in respect to the XInput API
				basePadLayout.RightThumbstickX = (short)Utils.RemapRange(playStationInput.RX, 0, 255, -32768, 32767);
				basePadLayout.RightThumbstickY = (short)Utils.RemapRange(playStationInput.RY, 0, 255, 32767, -32768);
			}
			else
			{
				throw new System.NotSupportedException();
			}
		}
		#endregion Methods
	}
}
