// Stand-in for the native SCE pad library's data types (the pad library's header), written from
// what LORVIVIO.Interop.SCE.Pad reads and sends; only those members are here.
using System.Runtime.InteropServices;

namespace LORVIVIO.Interop.SCE
{
	[StructLayout(LayoutKind.Sequential)]
	public struct ScePadAnalogStick
	{
		public byte x;
		public byte y;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct ScePadTouch
	{
		public ushort x;
		public ushort y;
		public byte id;
	}

	/// <summary>
	/// One read of a pad: buttons, sticks, L2/R2, up to two touches, trigger effect states.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct ScePadData
	{
		public uint buttons;
		public ScePadAnalogStick leftStick;
		public ScePadAnalogStick rightStick;
		public byte l2;
		public byte r2;
		public byte touchNum;
		public ScePadTouch touch0;
		public ScePadTouch touch1;
		public fixed sbyte triggerEffectState[2];
		public byte connected;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct ScePadVibrationParam
	{
		public byte largeMotor;
		public byte smallMotor;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct ScePadLightBarParam
	{
		public byte r;
		public byte g;
		public byte b;
	}

	/// <summary>
	/// The effect for one trigger; mode 0 off, 1 feedback, 2 weapon, 3 vibration.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ScePadTriggerEffectCommand
	{
		public int mode;
		public byte position;
		public byte startPosition;
		public byte endPosition;
		public byte strength;
		public byte amplitude;
		public byte frequency;
	}

	/// <summary>
	/// triggerMask bit 0x01 selects L2 (command0), 0x02 selects R2 (command1).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ScePadTriggerEffectParam
	{
		public byte triggerMask;
		public ScePadTriggerEffectCommand command0;
		public ScePadTriggerEffectCommand command1;
	}

	/// <summary>
	/// The members of the native PadData class behind Pad.m_data: the open handle (negative when
	/// none is open) and the last two reads.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct NativePadData
	{
		public int handle;
		public ScePadData current;
		public ScePadData previous;
	}
}
