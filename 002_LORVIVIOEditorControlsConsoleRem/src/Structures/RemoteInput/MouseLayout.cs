/*
 * Defines a fixed 26-byte mouse record for the remote viewer, with the 2-byte Buttons field ending
 * exactly at that size. GetMouse stamps each record with the next value of a shared static
 * counter, and ResetUpdateCount restarts it at zero.
 */
namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput
{
	using System.Runtime.InteropServices;

#pragma warning disable 1591, 169, 649

	// Layout the reads by the remote viewer to fetch mouse data.
	[StructLayout(LayoutKind.Explicit, Size = 26)]
	public class MouseLayout
	{
		#region Fields
		private static uint MouseRemoteUpdateCount;
		#endregion Fields

		#region Properties
		[FieldOffset(0)]
		public uint RemoteUpdateCount;

		[FieldOffset(4)]
		public uint X;

		[FieldOffset(8)]
		public uint Y;

		[FieldOffset(12)]
		public int WheelDelta;

		[FieldOffset(16)]
		public uint ScreenWidth;

		[FieldOffset(20)]
		public uint ScreenHeight;

		[FieldOffset(24)]
		public ushort Buttons;
		#endregion Properties

		#region Methods
		internal static void ResetUpdateCount()
		{
			MouseRemoteUpdateCount = 0;
		}

		/// <summary>
		/// Post-increment: the first record after a reset carries 0.
		/// </summary>
		internal static MouseLayout GetMouse()
		{
			return new MouseLayout()
			{
				RemoteUpdateCount = MouseRemoteUpdateCount++,
			};
		}
		#endregion Methods
	}
}
