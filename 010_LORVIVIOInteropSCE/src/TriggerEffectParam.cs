/*
 * Describes trigger effects: each mode has a parameter class of byte settings, and
 * TriggerEffectState lists standby and active states per mode, plus Intercepted at -1.
 */
namespace LORVIVIO.Interop.SCE
{
	/// <summary>
	/// The parameters of one trigger effect; the subclass matches the TriggerEffectMode.
	/// </summary>
	public abstract class TriggerEffectParam
	{
	}

	public class TriggerEffectOff :
	TriggerEffectParam
	{
	}

	public class TriggerEffectFeedback :
	TriggerEffectParam
	{
		public byte Position;
		public byte Strength;
	}

	public class TriggerEffectWeapon :
	TriggerEffectParam
	{
		/// <summary>
		/// Both bounds and Strength are raw bytes from 0 to 255, and nothing here makes the start
		/// come before the end.
		/// </summary>
		public byte StartPosition;
		public byte EndPosition;
		public byte Strength;
	}

	public class TriggerEffectVibration :
	TriggerEffectParam
	{
		public byte Position;
		public byte Amplitude;
		public byte Frequency;
	}

	public enum TriggerEffectMode
	{
		Off = 0,

		Feedback = 1,

		Weapon = 2,

		Vibration = 3
	}

	public enum TriggerEffectState
	{
		Intercepted = -1,

		Off = 0,

		FeedbackStandy = 1,

		FeedbackActive = 2,

		WeaponStandby = 3,

		WeaponPulling = 4,

		WeaponFired = 5,

		VibrationStandby = 6,

		VibrationActive = 7
	}
}
