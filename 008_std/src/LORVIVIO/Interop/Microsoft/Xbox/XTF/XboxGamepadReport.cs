using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.Microsoft.Xbox.XTF
{
	/// <summary>
	/// One state of a virtual gamepad as the input client sends it: Buttons holds XboxGamepadButtons
	/// bits, the thumbsticks run over the whole short range and the triggers over 0 to 1023.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct XboxGamepadReport
	{
		// Fields
		public ushort Buttons;

		public ushort LeftTrigger;

		public ushort RightTrigger;

		public short LeftThumbstickX;

		public short LeftThumbstickY;

		public short RightThumbstickX;

		public short RightThumbstickY;
	}
}
