namespace LORVIVIO.Interop.SCE
{
	/// <summary>
	/// One analog stick, each axis 0 to 255 with 128 at rest.
	/// </summary>
	public class AnalogStick
	{
		public byte x;
		public byte y;
	}

	/// <summary>
	/// One finger on the touch pad.
	/// </summary>
	public class TouchData
	{
		public ushort x;
		public ushort y;
		public byte id;
	}

	/// <summary>
	/// The effect for one trigger; Effect is the TriggerEffectParam subclass that Mode names.
	/// </summary>
	public class TriggerEffectCommand
	{
		public TriggerEffectMode Mode;
		public TriggerEffectParam Effect;
	}
}
