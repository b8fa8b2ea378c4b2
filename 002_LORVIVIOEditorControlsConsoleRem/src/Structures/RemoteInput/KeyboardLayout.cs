/*
 * Defines a fixed 16-byte record of keyboard data that the remote viewer reads, and turns a
 * virtual key into a character through Win32 calls. Each record made by GetKeyboard takes the next
 * value of a counter shared by all records, and ResetUpdateCount starts that numbering again from
 * zero.
 */
namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput
{
	using System.Runtime.InteropServices;
	using System.Text;

#pragma warning disable 1591, 169, 649
	// Layout the reads by the remote viewer to fetch keyboard data.
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public class KeyboardLayout
	{
		#region Fields
		private enum MapType : uint
		{
			MAPVK_VK_TO_VSC = 0x000,
			MAPVK_VSC_TO_VK = 0x001,
			MAPVK_VK_TO_CHAR = 0x002,
			MAPVK_VSC_TO_VK_EX = 0x003,
		};

		private static uint KeyboardRemoteUpdatesCount;
		#endregion Fields

		#region Constructors
		public KeyboardLayout()
		{
		}

		[DllImport("user32.dll")]
		private static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [System.Runtime.InteropServices.Out, MarshalAs(UnmanagedType.LPWStr)]  StringBuilder
			pwszBuff, int cchBuff, uint wFlags);

		[DllImport("user32.dll")]
		private static extern bool GetKeyboardState(byte[] lpKeyState);

		[DllImport("user32.dll")]
		private static extern uint MapVirtualKey(uint uCode, MapType uMapType);
		#endregion Constructors

		#region Properties
		[FieldOffset(0)]
		public uint RemoteUpdateCount;

		[FieldOffset(4)]
		public uint EventType;

		[FieldOffset(8)]
		public int Key;

		[FieldOffset(12)]
		public int Character;
		#endregion Properties

		#region Methods
		internal static void ResetUpdateCount()
		{
			KeyboardRemoteUpdatesCount = 0;
		}

		internal static KeyboardLayout GetKeyboard()
		{
			// Post-increment, so after a reset the first record carries 0 and the next 1.
			return new KeyboardLayout()
			{
				RemoteUpdateCount = KeyboardRemoteUpdatesCount++,
			};
		}

		internal static char GetCharFromVirtualKey(int virtualKey)
		{
			char ch = '\0';
			// GetKeyboardState fills one byte per virtual key, which needs 256 entries.
			byte[] keyboardState = new byte[256];
			KeyboardLayout.GetKeyboardState(keyboardState);
			// ToUnicode needs the hardware scan code as well as the virtual key, so it is looked
			// up first.
			uint scanCode = MapVirtualKey((uint)virtualKey, MapType.MAPVK_VK_TO_VSC);
			StringBuilder charBuffer = new StringBuilder(2);
			int result = ToUnicode((uint)virtualKey, scanCode, keyboardState, charBuffer, charBuffer.Capacity, 0);
			switch (result)
			{
				case 0:
					{
						// No translation
						break;
					}
				// A dead key only waits for the next key to combine with, so no character is
				// returned and ch stays '\0'.
				case -1:
					{
						// Dead key
						break;
					}
				case 1:
					{
						// One character copied to buffer
						ch = charBuffer[0];
						break;
					}
				// Results of 2 or more mean several characters were written; only the first is
				// kept.
				default:
					{
						// Several characters copied to buffer
						ch = charBuffer[0];
						break;
					}
			}

			return ch;
		}
		#endregion Methods
	}
#pragma warning restore 1591, 169, 649
}
