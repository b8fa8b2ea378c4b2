using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.GamePads;
using SDK = LORVIVIO.Interop.SCE;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures
{	
	/// <summary>
	/// Struct representing the layout of the touchpad in our Pad Layout struct shared between the PC and console.
	/// </summary>
	public class PlayStationGamePadTouchLayout
	{
		public ushort X { get; internal set; }
		public ushort Y { get; internal set; }
		public byte ID { get; internal set; }
		public bool HasInput { get; internal set; }
	}

	/// <summary>
	/// Struct representing the layout of the pad used byu our Pad Layout struct shared between the PC and console.
	/// </summary>
	/// <remarks> This version of the pad struct doesn't have Platform-specific Buttons,
	/// currently needed because there are differences between DualShock 4 and Xbox One controller buttons. </remarks>
	public class PlayStationGamePadLayout : IGamePadLayout
	{
		#region Public Members

		/// <summary> Did we receive valid input from the pad this update? </summary>
		public bool HasPendingInputThisUpdate { get; private set; }
		public bool HasInputChangedThisUpdate { get; set; }
		public bool IsEmptyLayout { get; set; }
		public uint PadIndex { get; set; }
		public uint Buttons { get; private set; }
		public byte LX { get; private set; }
		public byte LY { get; private set; }
		public byte RX { get; private set; }
		public byte RY { get; private set; }
		public byte L2 { get { return _l2; } }
		public byte R2 { get { return _r2; } }
		public sbyte LeftTriggerState { get; private set; }
		public sbyte RightTriggerState { get; private set; }
		public PlayStationGamePadTouchLayout[] TouchLayouts { get; private set; }
		
		#endregion

		#region Member Variables
		
		/// <summary> Save our triggers in our own byte variables instead of using those in the X/YInputEvent Structs - they get reset between remote updates due to obsolescence. </summary>
		byte _l2, _r2;

		#endregion

		#region Constructor

		/// <summary>
		/// Sticks start centred at 128 on the 0..255 scale, so a pad that has never reported reads
		/// as neutral rather than fully up and left.
		/// </summary>
		public PlayStationGamePadLayout()
		{
			const int _axisDefault = 128;
			LX = LY = RX = RY = _axisDefault; // init our analog sticks.
			// The array always holds exactly two touch slots. The update loop iterates over this
			// length, not over the touch data it receives.
			TouchLayouts = new PlayStationGamePadTouchLayout[2];
			for (int i = 0; i < TouchLayouts.Length; i++)
			{
				TouchLayouts[i] = new PlayStationGamePadTouchLayout();
			}
		}

		#endregion
		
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
				Buttons = sceGamePad.GamePad.GetButtons();
				SDK.AnalogStick rs, ls;
				sceGamePad.GamePad.GetAnalogSticks(out ls, out rs);

				LX = ls.x;
				LY = ls.y;
				RX = rs.x;
				RY = rs.y;

				// The triggers are read by ref straight into _l2 and _r2, so the L2 and R2 getters
				// always show the last value read.
				sceGamePad.GamePad.GetAnalogButtons(ref _l2, ref _r2);

				SDK.TouchData[] touchData;
				sceGamePad.GamePad.GetTouchData(out touchData);
				for (int i = 0; i < TouchLayouts.Length; i++)
				{
					PlayStationGamePadTouchLayout layout = TouchLayouts[i];
				
					// Slots beyond what the pad reported are only flagged as having no input.
					// Their X, Y and ID keep the previous values.
					if (i >= touchData.Length)
					{
						layout.HasInput = false;
						continue;
					}
				
					SDK.TouchData data = touchData[i];
					layout.X = data.x;
					layout.Y = data.y;
					layout.ID = data.id;
					layout.HasInput = true;
				}

				SDK.TriggerEffectState leftState, rightState;
				sceGamePad.GamePad.GetTriggerEffectStates(out leftState, out rightState);
				// The SDK trigger effect states are stored as signed bytes.
				LeftTriggerState = (sbyte)leftState;
				RightTriggerState = (sbyte)rightState;
			}
			else if (gamePad is XboxGamePad)
			{
				var xboxGamePad = (XboxGamePad)gamePad;
				// XInput button bits are converted into SCE bit positions, so Buttons always uses
				// the PlayStation layout.
				Buttons = Utils.ConvertXInputButtonsToSCEButtons(xboxGamePad.GamePad.GetButtons());
				LORVIVIO.Interop.Microsoft.XInput.AnalogStick rs, ls;
				xboxGamePad.GamePad.GetAnalogSticks(out ls, out rs);

				// The XInput signed range maps onto 0..255, so short.MinValue becomes 0 and
				// short.MaxValue becomes 255.
				LX = (byte)Utils.RemapRange(ls.x, short.MinValue, short.MaxValue, 0, 255);
				// The Y output range is given as 255 to 0, so the vertical axis flips direction.
				// short.MinValue becomes 255.
				LY = (byte)Utils.RemapRange(ls.y, short.MinValue, short.MaxValue, 255, 0);
				RX = (byte)Utils.RemapRange(rs.x, short.MinValue, short.MaxValue, 0, 255);
				RY = (byte)Utils.RemapRange(rs.y, short.MinValue, short.MaxValue, 255, 0);

				// This branch does not touch TouchLayouts or the trigger states, so they keep
				// whatever an SCE pad last wrote.
				xboxGamePad.GamePad.GetAnalogButtons(ref _l2, ref _r2);
			}
		}
	}

}
