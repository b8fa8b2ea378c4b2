using System.Runtime.InteropServices;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteOutput
{
	//given its size and the way it is being copied currently, this structure should have pack of 8 (is 'the largest' natural datatype used in there)
	/// <summary>
	/// Struct representing the layout of the header of the data sent to the console/Remote Application to activate LocalInputReceivedEvents.
	/// Explicit offsets pin each field in the 8-byte header, independent of alignment.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 8)]
	public class HeaderLayoutBase
	{
		[FieldOffset(0)]
		public ushort Version;
		[FieldOffset(2)]
		public ushort HeaderSize;
		[FieldOffset(4)]
		public byte Type;
		/// <summary>
		/// TypeDataSize sits at odd offset 5 and spans bytes 5 and 6, which leaves byte 7 for
		/// Reserved.
		/// </summary>
		[FieldOffset(5)]
		public ushort TypeDataSize;
		[FieldOffset(7)]
		public byte Reserved;
	}
	
	
	/// <summary>
	/// Struct representing the layout of the header of the data sent to the console/Remote Application to activate LocalInputReceivedEvents.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 8)]
	public class HeaderLayout : HeaderLayoutBase
	{

	}
}
