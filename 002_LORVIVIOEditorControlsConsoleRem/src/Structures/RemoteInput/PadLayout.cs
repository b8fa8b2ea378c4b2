/*
 * Builds the newest pad record by running the base, V1 and V2 setup steps in turn on one object.
 * Layouts that are not PlayStation leave the touches and TriggerInfo at their defaults.
 */
namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput
{
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential, Size = 2)]
	public class PadLayout : PadLayoutV1
	{
		#region Properties
		[MarshalAs(UnmanagedType.Struct)]
		public TriggerEffectInfoV1 TriggerInfo;
		#endregion Properties

		#region Methods
		internal static PadLayout GetPad(IGamePadLayout gamePadLayout)
		{
			PadLayout padLayout = new PadLayout();
			// Runs first: it advances the per-pad update count and throws NotSupportedException
			// for layouts that are neither Xbox nor PlayStation.
			PadLayoutBase.SetupPadLayout(gamePadLayout, padLayout);
			PadLayoutV1.SetupPadV1Layout(gamePadLayout, padLayout);
			PadLayout.SetupPadV2Layout(gamePadLayout, padLayout);

			return padLayout;
		}

		protected static void SetupPadV2Layout(IGamePadLayout gamePadLayout, PadLayout remotePadLayout)
		{
			PlayStationGamePadLayout playStationInput = gamePadLayout as PlayStationGamePadLayout;
			if (playStationInput != null)
			{
				remotePadLayout.TriggerInfo.LeftTriggerState = playStationInput.LeftTriggerState;
				remotePadLayout.TriggerInfo.RightTriggerState = playStationInput.RightTriggerState;
			}
		}
		#endregion Methods
	}
}
