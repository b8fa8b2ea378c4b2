// Stand-in for a PlayStation pad (DualShock 4 or DualSense) plugged into the host, as the native
// SCE pad library sees it: one per user id. Programs plug it in and press and move it; it keeps
// what the library sends to it (vibration, light bar, trigger effects).
using System.Collections.Generic;

namespace LORVIVIO.Interop.SCE
{
	public class ScePadDevice
	{
		private static readonly Dictionary<int, ScePadDevice> s_devices = new Dictionary<int, ScePadDevice>();

		/// <summary>Plugs a pad in for the user id, replacing the one there.</summary>
		public static ScePadDevice PlugIn(int userId, ControllerType type)
		{
			lock (s_devices)
			{
				ScePadDevice device = new ScePadDevice { ControllerType = type };
				s_devices[userId] = device;
				return device;
			}
		}

		public static void Unplug(int userId)
		{
			lock (s_devices)
			{
				s_devices.Remove(userId);
			}
		}

		/// <summary>The pad plugged in for the user id, or null.</summary>
		public static ScePadDevice Find(int userId)
		{
			lock (s_devices)
			{
				ScePadDevice device;
				return s_devices.TryGetValue(userId, out device) ? device : null;
			}
		}

		public ControllerType ControllerType { get; set; }

		/// <summary>Held buttons, Buttons values ORed.</summary>
		public uint Buttons { get; set; }

		public byte LeftX { get; set; } = 128;
		public byte LeftY { get; set; } = 128;
		public byte RightX { get; set; } = 128;
		public byte RightY { get; set; } = 128;
		public byte L2 { get; set; }
		public byte R2 { get; set; }

		/// <summary>Fingers on the touch pad; the pad reports the first two.</summary>
		public ScePadTouch[] Touches { get; set; } = new ScePadTouch[0];

		public ScePadVibrationParam Vibration { get; internal set; }

		/// <summary>The colour set last, or null when reset.</summary>
		public ScePadLightBarParam? LightBar { get; internal set; }

		public ScePadTriggerEffectCommand LeftTriggerEffect { get; internal set; }
		public ScePadTriggerEffectCommand RightTriggerEffect { get; internal set; }

		internal unsafe void Read(ScePadData* data)
		{
			data->buttons = Buttons;
			data->leftStick.x = LeftX;
			data->leftStick.y = LeftY;
			data->rightStick.x = RightX;
			data->rightStick.y = RightY;
			data->l2 = L2;
			data->r2 = R2;
			ScePadTouch[] touches = Touches;
			data->touchNum = (byte)(touches.Length < 2 ? touches.Length : 2);
			data->touch0 = touches.Length > 0 ? touches[0] : default(ScePadTouch);
			data->touch1 = touches.Length > 1 ? touches[1] : default(ScePadTouch);
			data->triggerEffectState[0] = (sbyte)TriggerState(LeftTriggerEffect.mode, L2);
			data->triggerEffectState[1] = (sbyte)TriggerState(RightTriggerEffect.mode, R2);
			data->connected = 1;
		}

		/// <summary>Standby while the trigger rests, active (pulling) while it is pressed.</summary>
		private static TriggerEffectState TriggerState(int mode, byte value)
		{
			switch ((TriggerEffectMode)mode)
			{
				case TriggerEffectMode.Feedback:
					return value > 0 ? TriggerEffectState.FeedbackActive : TriggerEffectState.FeedbackStandy;
				case TriggerEffectMode.Weapon:
					return value > 0 ? TriggerEffectState.WeaponPulling : TriggerEffectState.WeaponStandby;
				case TriggerEffectMode.Vibration:
					return value > 0 ? TriggerEffectState.VibrationActive : TriggerEffectState.VibrationStandby;
				default:
					return TriggerEffectState.Off;
			}
		}
	}
}
