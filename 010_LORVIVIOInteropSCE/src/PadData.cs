/*
 * Enums for button bits, user slots and controller kinds, plus an opaque 280-byte native pad
 * block.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace LORVIVIO.Interop.SCE
{
	/// <summary>
	/// Each button is a single bit, so held buttons combine by OR; for example, Cross with Circle
	/// gives 0x6000.
	/// </summary>
	public enum Buttons
	{
		None = 0,
		Share = 1,
		L3 = 2,
		R3 = 4,
		Options = 8,
		DPad_Up = 0x10,
		DPad_Right = 0x20,
		DPad_Down = 0x40,
		DPad_Left = 0x80,
		L2 = 0x100,
		R2 = 0x200,
		L1 = 0x400,
		R1 = 0x800,
		Triangle = 0x1000,
		Circle = 0x2000,
		Cross = 0x4000,
		Square = 0x8000,
		PS = 0x10000,
		TouchPad = 0x100000,
		UniversalMute = 0x200000
	}

	public enum UserId
	{
		User1 = 1,

		User2 = 2,

		User3 = 3,

		User4 = 4
	}

	public enum ControllerType
	{
		NotConnected = 0,

		DualShock4 = 1,

		DualSense = 2
	}

	/// <summary>
	/// Size fixes the struct at 280 bytes, though only 8 bytes are declared.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 280)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct PadData
	{
		private long opaque;
	}
}
