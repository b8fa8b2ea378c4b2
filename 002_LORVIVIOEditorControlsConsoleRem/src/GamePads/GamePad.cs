namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.GamePads
{
	using System;
	using System.Windows;
	using System.Windows.Threading;
	using System.Collections.Generic;
	using System.ComponentModel;
	using LORVIVIO.Base.Extensions;
	using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures;
	using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteOutput;
	using LORVIVIO.Interop.Microsoft.XInput;
	using LORVIVIO.Interop.SCE;
	using Trigger = LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteOutput.Trigger;

	/// <summary>
	/// Shared base for device pads; IsEnabled changes and Reset clear motors, and subclasses read
	/// the device in Update.
	/// </summary>
	public abstract class GamePad : NotifyPropertyChangedBase, IGamePad
	{
		#region Fields
		private bool _isEnabled;
		private bool _hasPendingInput;
		private bool _hasPendingInputImmediate;
		#endregion Fields

		#region Properties
		public uint GamePadPortIndex { get; set; }

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				// Skipping same-value sets avoids resetting the device when nothing changed.
				if (_isEnabled == value)
				{
					return;
				}
				_isEnabled = value;
				// Reset is virtual, so subclasses also clear their own effects on every enable or
				// disable.
				this.Reset();
			}
		}

		public bool HasPendingInputThisUpdate
		{
			get { return _hasPendingInput; }
			private set { this.SetProperty(ref _hasPendingInput, value); }
		}

		/// <summary>
		/// Get the pending input flag without marshalling it onto the UI thread, which will only need to be done when there is a change in state
		/// of the "HasPendingInputThisUpdate".
		/// </summary>
		public bool HasPendingInputThisUpdateImmediate
		{
			get { return _hasPendingInputImmediate; }
		}

		public Guid VirtualID{ get; private set; }
		#endregion Properties

		#region Constructors
		public GamePad()
		{
			this.GamePadPortIndex = 0u;
			// With _isEnabled already false this set returns early, so no Reset runs during
			// construction.
			this.IsEnabled = false;
			this._hasPendingInput = false;
			this.VirtualID = Guid.NewGuid();
		}
		#endregion Constructors

		#region Methods
		public abstract bool IsConnected { get; }

		public abstract bool HasInputChangedThisUpdate { get; }

		public abstract bool Connect();

		/// <summary>
		/// Update the device state for gamepad state responses.
		/// </summary>
		/// <returns>if true the gamepadLayout was updated with input state.</returns>
		public abstract bool Update(IGamePadLayout gamePadLayout);

		/// <summary>
		/// Disconnect from the device
		/// </summary>
		public abstract bool Disconnect();

		/// <summary>
		/// Reset the device to the default properties.
		/// </summary>
		public virtual void Reset()
		{
			this.SetVibration(0, 0);
		}

		/// <summary>
		/// Set the motor levels on the gamepad.
		/// </summary>
		public abstract void SetVibration(ushort leftMotorSpeed, ushort rightMotorSpeed);

		/// <summary>
		/// Reduces the number of notifications that occur on the controls.
		/// </summary>
		protected void SetHasInput(bool hasInput)
		{
			// Notifies only on a change, so the UI thread sees one dispatch per transition rather
			// than one per poll.
			if (_hasPendingInputImmediate == hasInput) return;

			// Store the immediate version so it can be read quickly at any point
			this._hasPendingInputImmediate = hasInput;

			// Set the dependent threaded version
			DispatcherHelper.BeginInvokeOnUI(() => HasPendingInputThisUpdate = hasInput, DispatcherPriority.Normal);
		}
		#endregion Methods
	}

	/// <summary>
	/// PlayStation gamepad.
	/// </summary>
	public class SceGamePad : GamePad
	{
		#region Fields
		private readonly LORVIVIO.Interop.SCE.Pad _gamePad;
		#endregion Fields

		#region Properties
		public LORVIVIO.Interop.SCE.Pad GamePad
		{
			get { return this._gamePad; }
		}

		public LORVIVIO.Interop.SCE.ControllerType ControllerType
		{
			get { return _gamePad.GetControllerType(); }
		}
		public override bool IsConnected
		{
			get { return _gamePad.IsConnected(); }
		}

		public override bool HasInputChangedThisUpdate
		{
			get { return _gamePad.HasInputChanged(); }
		}
		#endregion Properties
		
		#region Constructors
		public SceGamePad(LORVIVIO.Interop.SCE.UserId id)
		{
			_gamePad = new LORVIVIO.Interop.SCE.Pad(id);
		}

		/// <summary>
		/// One pad object per UserId enum value, whether or not a device is present.
		/// </summary>
		public static List<IGamePad> GetGamePads()
		{
			List<IGamePad> gamepads = new List<IGamePad>();
			foreach (LORVIVIO.Interop.SCE.UserId userId in Enum.GetValues(typeof(LORVIVIO.Interop.SCE.UserId)))
			{
				gamepads.Add(new SceGamePad(userId));
			}
			return gamepads;
		}
		#endregion Constructors

		#region Methods
		public override bool Connect()
		{
			return this._gamePad.Connect();
		}

		/// <summary>
		/// Update the device state for gamepad state responses.
		/// </summary>
		/// <returns>if true the gamepadLayout was updated with input state.</returns>
		public override bool Update(IGamePadLayout gamePadLayout)
		{
			if (!_gamePad.Update())
			{
				SetHasInput(false);
				return false;
			}

			if (!this.IsConnected)
			{
				SetHasInput(false);
				return false;
			}

			// A connected pad with no input leaves the layout untouched and returns false.
			if (!_gamePad.HasAnyInput())
			{
				SetHasInput(false);
				return false;
			}

			// Mark us as having input and update the common interface.
			SetHasInput(true);

			gamePadLayout.UpdateFromGamePad(this);
			return true;
		}

		/// <summary>
		/// Disconnect from the gamepad, should be done during shutdown
		/// </summary>
		public override bool Disconnect()
		{
			return _gamePad.Disconnect();
		}

		/// <summary>
		/// Set the motor levels on the gamepad.
		/// </summary>
		public override void SetVibration(ushort leftMotorSpeed, ushort rightMotorSpeed)
		{
			// Divides 0..65535 down to 0..255; e.g. 65535/257 = 255 and 32768/257 = 127.
			_gamePad.SetVibration((byte)(leftMotorSpeed / 257), (byte)(rightMotorSpeed / 257));
		}

		/// <summary>
		/// Also turns off the light bar and both trigger effects, not only the motors.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			// Reset the light bar
			this.ResetLightBarColor();

			// Reset the gamepad trigger effects
			TriggerEffectV1 triggerEffect = new TriggerEffectV1();
			// Both bits set so the reset reaches both triggers.
			triggerEffect.TriggerMask = (byte)Trigger.Both;
			triggerEffect.LeftTrigger.Mode = (byte)Structures.RemoteOutput.TriggerEffectMode.Off;
			triggerEffect.RightTrigger.Mode = (byte)Structures.RemoteOutput.TriggerEffectMode.Off;
			this.SetTriggerEffects(triggerEffect);
		}

		/// <summary>
		/// Set the color of the controller light bar.
		/// </summary>
		public void SetLightBarColor(byte red, byte green, byte blue)
		{
			this._gamePad.SetLightBarColor(red, green, blue);
		}

		public void ResetLightBarColor()
		{
			this._gamePad.ResetLightBarColor();
		}

		public void SetTriggerEffects(TriggerEffectV1 triggerEffects)
		{
			// Check we are dealing with a DualSense, if not then return
			if (_gamePad.GetControllerType() != LORVIVIO.Interop.SCE.ControllerType.DualSense)
			{
				return;
			}

			TriggerEffectCommand leftTriggerEffect = this.ProcessTriggerEffect(triggerEffects, Trigger.Left, triggerEffects.LeftTrigger);
			TriggerEffectCommand rightTriggerEffect = this.ProcessTriggerEffect(triggerEffects, Trigger.Right, triggerEffects.RightTrigger);
			this._gamePad.SetTriggerEffects(leftTriggerEffect, rightTriggerEffect);
		}

		private TriggerEffectCommand ProcessTriggerEffect(
			TriggerEffectV1 triggerEffects, 
			Trigger trigger, 
			TriggerEffectCommandV1 data)
		{	
			// A trigger whose bit is clear in TriggerMask yields null and is passed as null to the
			// device.
			TriggerEffectCommand command = (triggerEffects.TriggerMask & (byte)trigger) != 0 ? new TriggerEffectCommand() : null;
			if (command == null)
			{
				return null;
			}
			
			// Check we are dealing with a trigger that needs updating
			Structures.RemoteOutput.TriggerEffectMode effectMode = (Structures.RemoteOutput.TriggerEffectMode)data.Mode;
			// The cast relies on both enums sharing numeric values; a mode value with no case
			// below still sets Mode but leaves Effect unset.
			command.Mode = (LORVIVIO.Interop.SCE.TriggerEffectMode)data.Mode; // Works as the same values as SCE
			switch (effectMode)
			{
				case Structures.RemoteOutput.TriggerEffectMode.Off:
					{
						command.Effect = new TriggerEffectOff();
						

						break;
					}
				case Structures.RemoteOutput.TriggerEffectMode.SCE_FEEDBACK:
					{
						TriggerEffectFeedback feedback = new TriggerEffectFeedback();
						feedback.Position = data.ModeData.Data0;
						feedback.Strength = data.ModeData.Data1;
						command.Effect = feedback;
						
						break;
					}
				case Structures.RemoteOutput.TriggerEffectMode.SCE_WEAPON:
					{
						// Build the new data structure
						TriggerEffectWeapon weapon = new TriggerEffectWeapon();
						weapon.StartPosition = data.ModeData.Data0;
						weapon.EndPosition = data.ModeData.Data1;
						weapon.Strength = data.ModeData.Data2;
						command.Effect = weapon;

						break;
					}
				case Structures.RemoteOutput.TriggerEffectMode.SCE_VIBRATION:
					{
						// Build the new data structure
						TriggerEffectVibration vibration = new TriggerEffectVibration();
						vibration.Position = data.ModeData.Data0;
						vibration.Amplitude = data.ModeData.Data1;
						vibration.Frequency = data.ModeData.Data2;
						command.Effect = vibration;

						break;
					}
				default:
					{
						break;
					}
			}

			return command;
		}
		#endregion Methods
	}

	/// <summary>
	/// Button maps and range scaling shared by the pad layouts.
	/// </summary>
	public static class Utils
	{
		public static uint ConvertXInputButtonsToSCEButtons(uint xinputButtons)
		{
			uint buttons = 0;
			// Zero in gives zero out without testing each bit.
			if (xinputButtons == 0)
			{
				return buttons;
			}

			buttons |= (uint)((xinputButtons & (uint)XboxButton.A) != 0 ? Buttons.Cross : 0);
			buttons |= (uint)((xinputButtons & (uint)XboxButton.B) != 0 ? Buttons.Circle : 0);
			buttons |= (uint)((xinputButtons & (uint)XboxButton.X) != 0 ? Buttons.Square : 0);
			buttons |= (uint)((xinputButtons & (uint)XboxButton.Y) != 0 ? Buttons.Triangle : 0);

			buttons |= (uint)((xinputButtons & (uint)XboxButton.Start) != 0 ? Buttons.Options : 0);
			// Back and Touchpad are paired in both directions, so the two conversions round-trip.
			buttons |= (uint)((xinputButtons & (uint)XboxButton.Back) != 0 ? Buttons.TouchPad : 0);

			buttons |= (uint)((xinputButtons & (uint)XboxButton.DpadUp) != 0 ? Buttons.DPad_Up : 0);
			buttons |= (uint)((xinputButtons & (uint)XboxButton.DpadDown) != 0 ? Buttons.DPad_Down : 0);
			buttons |= (uint)((xinputButtons & (uint)XboxButton.DpadLeft) != 0 ? Buttons.DPad_Left : 0);
			buttons |= (uint)((xinputButtons & (uint)XboxButton.DpadRight) != 0 ? Buttons.DPad_Right : 0);

			buttons |= (uint)((xinputButtons & (uint)XboxButton.LeftShoulder) != 0 ? Buttons.L1 : 0);
			buttons |= (uint)((xinputButtons & (uint)XboxButton.RightShoulder) != 0 ? Buttons.R1 : 0);

			buttons |= (uint)((xinputButtons & (uint)XboxButton.LeftThumb) != 0 ? Buttons.L3 : 0);
			buttons |= (uint)((xinputButtons & (uint)XboxButton.RightThumb) != 0 ? Buttons.R3 : 0);

			buttons |= (uint)((xinputButtons & (uint)XboxButton.Guide) != 0 ? Buttons.PS : 0);

			return buttons;
		}

		public static uint ConvertSCEButtonsToXInputButtons(uint sceButtons)
		{
			uint buttons = 0;
			if (sceButtons == 0)
			{
				return sceButtons;
			}

			buttons |= (uint)((sceButtons & (uint)Buttons.Cross) != 0 ? (uint)XboxButton.A : 0);
			buttons |= (uint)((sceButtons & (uint)Buttons.Circle) != 0 ? (uint)XboxButton.B : 0);
			buttons |= (uint)((sceButtons & (uint)Buttons.Square) != 0 ? (uint)XboxButton.X : 0);
			buttons |= (uint)((sceButtons & (uint)Buttons.Triangle) != 0 ? (uint)XboxButton.Y : 0);

			buttons |= (uint)((sceButtons & (uint)Buttons.Options) != 0 ? (uint)XboxButton.Start : 0);
			buttons |= (uint)((sceButtons & (uint)Buttons.TouchPad) != 0 ? (uint)XboxButton.Back : 0);

			buttons |= (uint)((sceButtons & (uint)Buttons.DPad_Up) != 0 ? (uint)XboxButton.DpadUp : 0);
			buttons |= (uint)((sceButtons & (uint)Buttons.DPad_Down) != 0 ? (uint)XboxButton.DpadDown : 0);
			buttons |= (uint)((sceButtons & (uint)Buttons.DPad_Left) != 0 ? (uint)XboxButton.DpadLeft : 0);
			buttons |= (uint)((sceButtons & (uint)Buttons.DPad_Right) != 0 ? (uint)XboxButton.DpadRight : 0);

			buttons |= (uint)((sceButtons & (uint)Buttons.L1) != 0 ? (uint)XboxButton.LeftShoulder : 0);
			buttons |= (uint)((sceButtons & (uint)Buttons.R1) != 0 ? (uint)XboxButton.RightShoulder : 0);

			buttons |= (uint)((sceButtons & (uint)Buttons.L3) != 0 ? (uint)XboxButton.LeftThumb : 0);
			buttons |= (uint)((sceButtons & (uint)Buttons.R3) != 0 ? (uint)XboxButton.RightThumb : 0);

			buttons |= (uint)((sceButtons & (uint)Buttons.PS) != 0 ? (uint)XboxButton.Guide : 0);

			return buttons;
		}

		/// <summary>
		/// Clamps val into the input range first, so out-of-range input pins to the ends; result is
		/// truncated toward zero, not rounded.
		/// </summary>
		public static int RemapRange(int val, int in_Min, int in_Max, int out_Min, int out_Max)
		{
			// Division by zero yields a float infinity or NaN when in_Min equals in_Max, so
			// callers pass distinct bounds.
			return out_Min + (int)(((float)(val.Clamp(in_Min, in_Max) - in_Min) / (float)(in_Max - in_Min)) * (out_Max - out_Min));
		}
	}

	/// <summary>
	/// Xbox gamepad.
	/// </summary>
	public class XboxGamePad : GamePad
	{
		#region Fields
		private readonly LORVIVIO.Interop.Microsoft.XInput.Pad _gamePad;
		#endregion Fields

		#region Properties
		public LORVIVIO.Interop.Microsoft.XInput.Pad GamePad
		{
			get { return this._gamePad; }
		}

		public override bool IsConnected
		{
			get { return _gamePad.IsConnected(); }
		}

		public override bool HasInputChangedThisUpdate
		{
			get { return _gamePad.HasInputChanged(); }
		}
		#endregion Properties

		#region Constructors
		public XboxGamePad(LORVIVIO.Interop.Microsoft.XInput.UserId id)
		{
			_gamePad = new LORVIVIO.Interop.Microsoft.XInput.Pad(id);
		}

		/// <summary>
		/// One pad object per UserId enum value, whether or not a controller is connected.
		/// </summary>
		public static List<IGamePad> GetGamePads()
		{
			List<IGamePad> gamepads = new List<IGamePad>();
			foreach (LORVIVIO.Interop.Microsoft.XInput.UserId userId in Enum.GetValues(typeof(LORVIVIO.Interop.Microsoft.XInput.UserId)))
			{
				gamepads.Add(new XboxGamePad(userId));
			}
			return gamepads;
		}
		#endregion Constructors

		#region Methods
		public override bool Connect()
		{
			return this._gamePad.Connect();
		}

		/// <summary>
		/// Update the device state for gamepad state responses.
		/// </summary>
		/// <returns>if true the gamepadLayout was updated with input state.</returns>
		public override bool Update(IGamePadLayout gamePadLayout)
		{
			if (!_gamePad.Update())
			{
				SetHasInput(false);
				return false;
			}

			if (!this.IsConnected)
			{
				SetHasInput(false);
				return false;
			}

			if (!_gamePad.HasAnyInput())
			{
				SetHasInput(false);
				return false;
			}

			// Mark us as having input and update the common interface.
			SetHasInput(true);

			gamePadLayout.UpdateFromGamePad(this);
			return true;
		}

		/// <summary>
		/// Disconnect from the xbox controller, should be done during shutdown
		/// </summary>
		public override bool Disconnect()
		{
			return this._gamePad.Disconnect();
		}

		/// <summary>
		/// Set the motor levels on the gamepad.
		/// </summary>
		public override void SetVibration(ushort leftMotorSpeed, ushort rightMotorSpeed)
		{
			// Motor speeds pass through unscaled, using the full 0..65535 range.
			_gamePad.SetVibration(leftMotorSpeed, rightMotorSpeed);
		}

		#endregion Methods
	}
}
