using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.GamePads;
using SDK = LORVIVIO.Interop.SCE;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures
{
	/// <summary>
	/// Struct representing the layout of the pad used byu our Pad Layout struct shared between the PC and console.
	/// </summary>
	/// <remarks> This version of the pad struct doesn't have Platform-specific Buttons,
	/// currently needed because there are differences between DualShock 4 and Xbox One controller buttons. </remarks>
	public class XboxGamePadLayout : IGamePadLayout
	{
		#region Constants

		public const int TriggerMin = 0;
		/// <summary>
		/// Trigger values are scaled up from 0..255 into 0..1023, so 255 becomes 1023.
		/// </summary>
		public const int TriggerMax = 1023;

		#endregion //Constants

		#region Layout data

		/// <summary> Did we receive valid input from the pad this update? </summary>
		public bool HasPendingInputThisUpdate { get; private set; }
		public bool HasInputChangedThisUpdate { get; set; }
		public bool IsEmptyLayout { get; set; }
		public uint PadIndex { get; set; }
		public ushort Buttons { get; private set; }

		public ushort LeftTrigger { get; private set; }

		public ushort RightTrigger { get; private set; }

		public short LeftThumbstickX { get; private set; }

		public short LeftThumbstickY { get; private set; }

		public short RightThumbstickX { get; private set; }

		public short RightThumbstickY { get; private set; }

		#endregion //Layout data

		/// <summary>
		/// Update any relevant data from LocalInputReceivedEvents - this should be called when local input is received and raised by those events.
		/// </summary>
		/// <param name="gamePad"></param>
		public void UpdateFromGamePad(IGamePad gamePad)
		{
			PadIndex = gamePad.GamePadPortIndex;
			HasPendingInputThisUpdate = gamePad.HasPendingInputThisUpdateImmediate;
			HasInputChangedThisUpdate = gamePad.HasInputChangedThisUpdate;
			if (gamePad is SceGamePad)
			{
				var sceGamePad = (SceGamePad)gamePad;
				// SCE button bits are converted to XInput positions. The cast to ushort keeps only
				// the low 16 bits.
				Buttons = (ushort)Utils.ConvertSCEButtonsToXInputButtons(sceGamePad.GamePad.GetButtons());

				SDK.AnalogStick rs, ls;
				sceGamePad.GamePad.GetAnalogSticks(out ls, out rs);
				// The 0..255 stick value maps onto the full signed range, so 0 becomes
				// short.MinValue and 255 becomes short.MaxValue.
				LeftThumbstickX = (short)Utils.RemapRange(ls.x, 0, byte.MaxValue, short.MinValue, short.MaxValue);
				// For Y the output ends are swapped, so 0 becomes short.MaxValue. This flips the
				// vertical axis back to the XInput direction.
				LeftThumbstickY = (short)Utils.RemapRange(ls.y, 0, byte.MaxValue, short.MaxValue, short.MinValue);
				RightThumbstickX = (short)Utils.RemapRange(rs.x, 0, byte.MaxValue, short.MinValue, short.MaxValue);
				RightThumbstickY = (short)Utils.RemapRange(rs.y, 0, byte.MaxValue, short.MaxValue, short.MinValue);

				// These locals start at 0 because passing them by ref requires definite
				// assignment.
				byte l2 = 0;
				byte r2 = 0;
				sceGamePad.GamePad.GetAnalogButtons(ref l2, ref r2);
				LeftTrigger = (ushort)Utils.RemapRange(l2, 0, 255, TriggerMin, TriggerMax);
				RightTrigger = (ushort)Utils.RemapRange(r2, 0, 255, TriggerMin, TriggerMax);
			}
			else if (gamePad is XboxGamePad)
			{
				var xboxGamePad = (XboxGamePad)gamePad;
				// The cast to ushort keeps only the low 16 bits of the button mask.
				Buttons = (ushort)xboxGamePad.GamePad.GetButtons();
				LORVIVIO.Interop.Microsoft.XInput.AnalogStick rs, ls;
				xboxGamePad.GamePad.GetAnalogSticks(out ls, out rs);
				LeftThumbstickX = ls.x;
				LeftThumbstickY = ls.y;
				RightThumbstickX = rs.x;
				RightThumbstickY = rs.y;

				byte l2 = 0;
				byte r2 = 0;
				xboxGamePad.GamePad.GetAnalogButtons(ref l2, ref r2);
				// The Xbox pad's triggers are also read as bytes, so both pad types go through the
				// same 0..255 to 0..1023 scaling.
				LeftTrigger = (ushort)Utils.RemapRange(l2, 0, 255, TriggerMin, TriggerMax);
				RightTrigger = (ushort)Utils.RemapRange(r2, 0, 255, TriggerMin, TriggerMax);
			}
		}
	}

}
