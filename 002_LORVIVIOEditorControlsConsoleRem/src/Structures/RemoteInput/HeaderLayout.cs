using System.Runtime.InteropServices;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput
{
	//given its size and the way it is being copied currently, this structure should have pack of 8 (is 'the largest' natural datatype used in there)
	/// <summary>
	/// Struct representing the layout of the header of the data sent to the PC/ConsoleRemoteViewer from the Remote Application to activate LocalInputReceivedEvents.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 8)]
	public class HeaderLayout
	{
		//added support for version 3 on the way, while maintaining backwards-compatibility with version 2
		// UPDATING THIS REQUIRES UPDATING THE EXPECTED OUTPUT VERSION ON REMOTE APP SIDE IN REMOTE_APP.RAGEBUILDER WITH AN UPDATED REMOTE_APP!
		// VALID VERSIONS ARE 3, 4, 5. NOT 0,1,2,6,7. DON'T SET THESE TO 6 OR 7.
		public static ushort VERSION = 3;
		
		[FieldOffset(0)]
		public ushort Version;
		[FieldOffset(2)]
		public ushort HeaderSize;
		[FieldOffset(4)]
		public byte Type;
		[FieldOffset(5)]
		public ushort TypeDataSize;
		[FieldOffset(7)]
		public byte Reserved;

		/// <summary>
		/// A static VERSION is not part of the instance layout and never appears in the 8 bytes.
		/// Version is copied into the header here.
		/// </summary>
		public static HeaderLayout GetHeader(InputType type, int size)
		{
			// HeaderSize 8 matches the declared struct size. The casts wrap silently, so a size of
			// 70000 is stored as 4464.
			return new HeaderLayout
			{
				Version = VERSION,
				HeaderSize = 8,
				Type = (byte)type,
				TypeDataSize = (ushort)size,
				Reserved = 0,
			};
		}
	}
}
