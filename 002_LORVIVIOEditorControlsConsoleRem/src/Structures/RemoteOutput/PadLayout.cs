using System.Runtime.InteropServices;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteOutput
{
	//given its size and the way it is being copied currently, this structure should have pack of 8 (is 'the largest' natural datatype used in there)
	/// <summary>
	/// Struct representing the layout of the data sent to the Remote Application to activate LocalInputReceivedEvents.
	/// </summary>
	/// <remarks>
	/// I am unable to use a layout struct to handle the initialization of move rotation data - the math operation
	/// on the output floats that needs to be done is not possible from inside an explicit layout struct.
	///
	/// The resulting byte 2d arrays from those functions however can be put into this struct and copied to Memory.
	/// </remarks>
	[StructLayout(LayoutKind.Explicit, Size = 14)]
	public class PadLayoutBase
	{		
		/// <summary>
		/// Gets pad index in high 2 bits of variable
		/// </summary>
		/// <returns></returns>
		public uint GetPadIndex()
		{
			// The top two bits give a pad index of 0..3. For example, 0xC0000005 gives 3.
			return PadIndexAndRemoteUpdateCount >> 30;
		}

		/// <summary>
		/// Get remote update count in low 30 bits of variable
		/// </summary>
		/// <returns></returns>
		public uint GetRemoteUpdateCount()
		{
			// The mask is 0x3FFFFFFF and keeps the low 30 bits. For example, 0xC0000005 gives 5.
			return PadIndexAndRemoteUpdateCount & ((1 << 30) - 1);
		}

		/// <summary>
		/// PadIndex and RemoteUpdateCount
		/// <para>n-bit - Pad Index, 1 = Slave Headset, 0 = Master Headset</para>
		/// <para>0XXXXXXX XXXXXXXX XXXXXXXX XXXXXXXX - PadIndex 0 | Headset 0</para>
		/// <para>10XXXXXX XXXXXXXX XXXXXXXX XXXXXXXX - PadIndex 2 | Headset 1</para>
		/// <para>01XXXXXX XXXXXXXX XXXXXXXX XXXXXXXX - PadIndex 1 | Headset 0</para>
		/// <para>11XXXXXX XXXXXXXX XXXXXXXX XXXXXXXX - PadIndex 3 | Headset 1</para>
		/// <para>XX000000 XXXXXXXX XXXXXXXX XXXXXXXX - Remote Update Update Count</para>
		/// </summary>
		[FieldOffset(0)]
		public uint PadIndexAndRemoteUpdateCount;

		/// <summary>
		/// Vibration starts at byte 4 and has to fit in bytes 4 to 7, because Lightbar begins at
		/// byte 8.
		/// </summary>
		[FieldOffset(4)]
		[MarshalAs(UnmanagedType.Struct)]
		public VibrationLayout Vibration;

		/// <summary>
		/// Lightbar runs from byte 8 up to the declared size of 14, so it has six bytes.
		/// </summary>
		[FieldOffset(8)]
		public SceLightbarLayout Lightbar;
	}
	
	/// <summary>
	/// Struct representing the layout of the data sent to the Remote Application to activate LocalInputReceivedEvents.
	/// </summary>
	/// <remarks>
	/// I am unable to use a layout struct to handle the initialization of move rotation data - the math operation
	/// on the output floats that needs to be done is not possible from inside an explicit layout struct.
	///
	/// The resulting byte 2d arrays from those functions however can be put into this struct and copied to Memory.
	/// </remarks>
	[StructLayout(LayoutKind.Explicit)]
	public class PadLayout : PadLayoutBase
	{
		/// <summary> Version - UPDATING THIS REQUIRES UPDATING THE EXPECTED OUTPUT VERSION ON REMOTE APP SIDE IN REMOTE_APP.RAGEBUILDER WITH AN UPDATED REMOTE_APP! </summary>
		public static ushort VERSION = 1; // update our version value
	}
	
	/// <summary>
	/// V1 Struct representing the layout of the data sent to the Remote Application to activate LocalInputReceivedEvents. Should be compatible with old (V0) and new (V1) versions of the remote_app, due to header info.
	/// </summary>
	/// <remarks>
	/// I am unable to use a layout struct to handle the initialization of move rotation data - the math operation
	/// on the output floats that needs to be done is not possible from inside an explicit layout struct.
	///
	/// The resulting byte 2d arrays from those functions however can be put into this struct and copied to Memory.
	/// </remarks>
	[StructLayout(LayoutKind.Sequential, Size = 11)]
	public class PadLayoutV1 : PadLayoutBase
	{
		/// <summary>
		/// Follows the fields declared in the base class.
		/// </summary>
		[MarshalAs(UnmanagedType.Struct)]
		public TriggerEffectV1 TriggerEffects;

		/// <summary> Version - UPDATING THIS REQUIRES UPDATING THE EXPECTED OUTPUT VERSION ON REMOTE APP SIDE IN REMOTE_APP.RAGEBUILDER WITH AN UPDATED REMOTE_APP! </summary>
		public static ushort VERSION = 2; // update our version value
	}
}
