namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput
{
	using System.Runtime.InteropServices;
	using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.GamePads;

	/// <summary>
	/// Declared size covers only the fields added here, laid out right after the base part.
	/// Sequential, as Mono would lay explicit offsets of a derived class over the base's fields.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	public class PadLayoutV1 : PadLayoutBase
	{
		#region Properties
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 2)]
		public SceTouchLayout[] Touches = new SceTouchLayout[2];
		#endregion Properties

		#region Methods
		/// <summary>
		/// Only PlayStation input carries touches; other pads leave both slots at their defaults.
		/// </summary>
		protected static void SetupPadV1Layout(IGamePadLayout gamePadLayout, PadLayoutV1 remotePadLayout)
		{
			PlayStationGamePadLayout playStationInput = gamePadLayout as PlayStationGamePadLayout;
			if (playStationInput != null)
			{
				for (int touchIndex = 0; touchIndex < remotePadLayout.Touches.Length; touchIndex++)
				{
					// Assumes TouchLayouts holds at least as many entries as Touches, which is
					// two.
					PlayStationGamePadTouchLayout touchLayout = playStationInput.TouchLayouts[touchIndex];
					// Inactive or null touches are skipped, so their slot keeps default values
					// rather than being cleared.
					if (touchLayout != null && touchLayout.HasInput)
					{
						remotePadLayout.Touches[touchIndex].HasData = touchLayout.HasInput;
						remotePadLayout.Touches[touchIndex].X = touchLayout.X;
						remotePadLayout.Touches[touchIndex].Y = touchLayout.Y;
						remotePadLayout.Touches[touchIndex].ID = touchLayout.ID;
					}
				}
			}
		}
		#endregion Methods
	}
}
